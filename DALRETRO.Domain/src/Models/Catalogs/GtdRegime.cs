/*
 * Customs regime catalog entry identified by Code, Direction and DirectCode, with flags and prefix
 * codes for each payment kind and a Name localized through GtdRegimeValues. The Direction byte
 * drives DirectionType, IsRelocationRequest, DirectCodeDisplay, ToString and ContainsRateByType.
 */
using DALRETRO.Domain.Enum;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace DALRETRO.Domain.Models.Catalogs
{
	public class GtdRegime : EntityBase
	{
		private GtdRegimeValue langValue;
		
		
		/// <summary>
		/// New instances start visible, while every other flag keeps its default of false.
		/// </summary>
		public GtdRegime()
		{
			IsVisible = true;
		}
		
		public byte Code { get; set; }
		
		public byte Direction { get; set; }
		
		public string DirectCode { get; set; }
		
		public int ViewOrder { get; set; }
		
		public string SborPrefCode { get; set; }
		
		public string DutyPrefCode { get; set; }
		
		public string ExcisePrefCode { get; set; }
		
		public string NdsPrefCode { get; set; }
		
		public bool Sbor { get; set; }
		
		public bool Duty { get; set; }
		
		public bool Excise { get; set; }
		
		public bool Nds { get; set; }
		
		public bool SafeDuty { get; set; }
		
		public bool AntiDump { get; set; }
		
		public bool Spec { get; set; }
		
		public bool SborSecondLine { get; set; }
		
		public bool DutySecondLine { get; set; }
		
		public bool ExciseSecondLine { get; set; }
		
		public bool NdsSecondLine { get; set; }
		
		public bool IsVisible { get; set; }


		public string Name
		{
			get
			{
				if (langValue == null)
					langValue = GtdRegimeValues.FirstOrDefault(value => value.LanguageId == SessionManager.CurrenLanguage.ID && value.OwnerId == ID);
				return langValue != null ? langValue.Name : string.Empty;
			}
		}

		/// <summary>
		/// Empty when Direction is 5, otherwise the stored DirectCode.
		/// </summary>
		public string DirectCodeDisplay
		{
			get { return IsRelocationRequest ? "" : DirectCode; }
		}
		
		public ICollection<GtdRegimeValue> GtdRegimeValues { get; set; }
		

		[NotMapped]
		public GtdDirectionEnum DirectionType
		{
			// Plain cast of the stored byte. A value with no named member still casts and then
			// matches neither branch of ContainsRateByType.
			get { return (GtdDirectionEnum)this.Direction; }
		}

		[NotMapped]
		public bool IsTransitRegimes
		{
			// Exact, case-sensitive match on the two codes shown; any other DirectCode, including
			// null, is not transit.
			get { return DirectCode == "ТТ" || DirectCode == "МДП"; }
		}

		[NotMapped]
		public bool IsRelocationRequest
		{
			get { return this.Direction == 5; }
		}

		/// <summary>
		/// The Direction 5 check comes first, so such a regime shows its Name even with a transit
		/// DirectCode. Otherwise DirectCode "ИМ" with Code 40 gives "ИМ-40", and transit regimes
		/// show DirectCode alone.
		/// </summary>
		public override string ToString()
		{
			if (IsRelocationRequest)
				return Name;
			if (!IsTransitRegimes)
				return string.Format("{0}-{1}", this.DirectCode, this.Code);
			return DirectCode;
		}

		/// <summary>
		/// Decided by DirectionType alone, without the Sbor, Duty, Excise or Nds flags. Import
		/// accepts five rate types and Export two, and any other direction returns false.
		/// </summary>
		public bool ContainsRateByType(RateType rateType)
		{
			if (DirectionType == GtdDirectionEnum.Import)
			{
				if (rateType == RateType.Antideping || rateType == RateType.Special)
					return true;
				if (rateType == RateType.ImpTax || rateType == RateType.ImpTaxSafe)
					return true;
				if (rateType == RateType.ImpExise) return true;
			}

			if (DirectionType == GtdDirectionEnum.Export)
			{
				if (rateType == RateType.ExpExcise || rateType == RateType.ExpTax)
					return true;
			}
			return false;
		}
	}
	
	public class GtdRegimeValue : EntityBase
	{
		public Guid OwnerId { get; set; }
		public Guid LanguageId { get; set; }
		public string Name { get; set; }

		public GtdRegime GtdRegime { get; set; }
		public Language Language { get; set; }
	}
}
