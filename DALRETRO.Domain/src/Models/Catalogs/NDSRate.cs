/*
 * Rate record for a TnvedCode with start and end dates. Each setter skips equal values and
 * otherwise raises PropertyChanged, and Assign copies another record through those setters.
 */
using DALRETRO.Core;
using System;

namespace DALRETRO.Domain.Models.Catalogs
{
	public class NDSRate : EntityBase
	{
		public string TnvedCode
		{
			get { return tnvedCode; }
			set
			{
				if (tnvedCode == value) return;
				tnvedCode = value;
				OnPropertyChanged("TnvedCode");
			}
		}

		public decimal Rate
		{
			get { return rate; }
			set
			{
				if (rate == value) return;
				// The equality check compares the raw value, but the stored value goes through
				// Normalize from DALRETRO.Core.
				rate = value.Normalize();
				OnPropertyChanged("Rate");
			}
		}

		public DateTime StartDate
		{
			get { return startDate; }
			set
			{
				if (startDate == value) return;
				startDate = value;
				OnPropertyChanged("StartDate");
			}
		}

		public DateTime EndDate
		{
			get { return endDate; }
			set
			{
				if (endDate == value) return;
				endDate = value;
				OnPropertyChanged("EndDate");
			}
		}

		private string tnvedCode;
		private decimal rate;
		private DateTime startDate;
		private DateTime endDate;

		/// <summary>
		/// The ID is copied directly and everything else goes through the setters. As a result,
		/// only the differing values raise notices, and the copied Rate passes through Normalize
		/// again.
		/// </summary>
		public void Assign(NDSRate ndsRate)
		{
			ID = ndsRate.ID;
			TnvedCode = ndsRate.TnvedCode;
			Rate = ndsRate.Rate;
			StartDate = ndsRate.StartDate;
			EndDate = ndsRate.EndDate;
		}

	}
}
