using Cat.Desktop.SDK.Dtos;
using Cat.Desktop.SDK.Entities;
using Cat.Desktop.SDK.Enums;
using Cat.Desktop.SDK.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cat.Desktop.SDK.Entities
{
	/// <summary>
	/// Read-only view of one rate row; the fields ending in 2 form an optional second tax
	/// component, so all are nullable.
	/// </summary>
	public interface IRate
	{
		Guid Id { get; }
		string GroupeCode { get; }
		string Comment { get; }
		/// <summary>
		/// Ad valorem, specific and base amounts are decimal to keep money and percentages exact.
		/// </summary>
		decimal TaxAdvalor { get; }
		decimal TaxSpecific { get; }
		decimal TaxBase { get; }
		Guid? TaxUnitId { get; }
		Guid? TaxCurrencyId { get; }
		short TaxSign { get; }
		short HasException { get; }
		/// <summary>
		/// A null begin or end date leaves that side of the validity period unset.
		/// </summary>
		DateTime? EndDate { get; }
		DateTime? BeginDate { get; }
		short? TaxEmpty { get; }
		short? RateId { get; }
		string RateDetail { get; }
		Guid PPId { get; }
		Guid? IdPPBegins { get; }
		Guid? IdPPEnds { get; }
		Boolean Arh_sign { get; }
		bool Ignore_Sign { get; }
		decimal? TaxAdvalor2 { get; }
		decimal? TaxSpecific2 { get; }
		decimal? TaxBase2 { get; }
		Guid? TaxUnitId2 { get; }
		Guid? TaxCurrencyId2 { get; }
		short? TaxSign2 { get; }
		short TaxesCalc { get; }
		bool VTO_sign { get; }
		string Pref { get; }
		string Description { get; }
		bool Ett_sign { get; }
		int RTX_COD { get; }
		string AddCode { get; }
		int RateClass { get; }
		string PaymentCode { get; }
		string CData { get; }
		string ReducedNdsDocCodes { get; }
	}

	/// <summary>
	/// Links a rate to a country by id, one pair per row.
	/// </summary>
	public interface IRatesCountryIN
	{
		Guid RateID { get; }
		Guid CountryID { get; }
	}
}

namespace Cat.Desktop.SDK.Services
{
	public interface IRatesService
	{
		/// <summary>
		/// Проверяет наличие рекомендаций и ограничений РОП
		/// </summary>
		/// <param name="tnvedList">Список кодов ТНВЭД для проверки</param>
		/// <returns>Результат проверки РОП</returns>
		Task<bool> HasRop(List<string> tnvedList);

		/// <summary>
		/// Preferency defaults to an empty string and vtoSign to false, so callers without those
		/// filters can omit them.
		/// </summary>
		List<Rate> GetRates(RateType rateType, string tnved, DateTime date, Guid countryId, bool vtoSign = false, string preferency = "");

		/// <summary>
		/// Takes requests keyed by string and fills the RateRequestResult values in that
		/// dictionary.
		/// </summary>
		void LoadRates(Dictionary<string, RateRequestResult> requests, bool vtoSign);

		/// <summary>
		/// Получение ставок ТДР на указанные параметры. 
		/// </summary>
		/// <param name="date">Семейство тарифных правил на указанную дату</param>
		List<TradeRemedyRateDto> GetTradeRemedyRates(DateTime date, Guid programCountryId);

		/// <summary>
		/// Each code maps to a list of begin and end date pairs.
		/// </summary>
		Dictionary<string, List<Tuple<DateTime, DateTime>>> GetVtoRates();

		List<RateSborDto> GetSborRates(IRateSborDtoFactory factory);

		decimal GetSborOnDate(DateTime date);

		/// <summary>
		/// Rates are grouped by the request key's correlation id and the rate type, so one key with
		/// several rate types forms separate groups.
		/// </summary>
		Dictionary<(Guid correlationId, short? rateId), List<Rate>> GetRatesByTnved(RateByTnvedRequest request);
		List<RateByTnvedQueryResult> GetRatesProducts(RateByTnvedRequest request);

		List<IGovermentResolutions> GetGovernmentResolutions(Guid countryId);
		List<IRatesCountryIN> GetRatesCountryIn();
		/// <summary>
		/// Unlike GetRates, the country id here is nullable.
		/// </summary>
		List<IRate> GetRatesByTnvedAndType(RateType rateType, string tnved, DateTime date, Guid? countryId);

		bool IsSupportVto(
			RateType rateType,
			string tnved,
			DateTime date,
			Guid countryId);

		/// <summary>
		/// GetNDSRates without a date is an overload that takes no date filter.
		/// </summary>
		List<Rate> GetImpRates(DateTime date);
		List<IRate> GetNDSRates(DateTime date);
		List<IRate> GetNDSRates();
	}
}
