using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DALRETRO.AppServices.RatesServices;
using DALRETRO.Domain.Enum;
using System.Data.SqlClient;

namespace DALRETRO.Tests.Rates
{
	using Microsoft.VisualStudio.TestTools.UnitTesting;

	/// <summary>
	/// Every check uses fixed IDs from the insert script, so the script and these GUIDs have to
	/// change together.
	/// </summary>
	[TestClass]
	public class RatesTest: BaseDbTest
	{

		/// <summary>
		///  Вставка данных по таможенным платежам
		/// </summary>
		private void InserTestRatesData()
		{
			string sql;
			// The script is an embedded resource, so its name must match the default namespace
			// plus folder and file name; if it is not found the stream is null and the
			// StreamReader constructor throws.
			using (var stream = this.GetType().Assembly.GetManifestResourceStream("DALRETRO.Tests.Rates.InsertRatesData.sql"))
			{
				using (StreamReader reader = new StreamReader(stream))
				{
					sql = reader.ReadToEnd();
				}
			}
			// The whole script runs as one batch on the session's open connection, so it must be
			// valid as a single batch with no client-side separators.
			using (SqlCommand cmd = Session.Connection.CreateCommand())
			{
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = sql;
				cmd.ExecuteNonQuery();
			}
		}


		/// <summary>
		/// Удаление данных по таможенным платежам
		/// </summary>
		private void ClearTestRatesData()
		{
			string sql;
			// Same loading pattern as the insert; the script must remove every row the insert
			// script adds, or later runs will see duplicate sample data.
			using (var stream = this.GetType().Assembly.GetManifestResourceStream("DALRETRO.Tests.Rates.ClearRatesData.sql"))
			{
				using (StreamReader reader = new StreamReader(stream))
				{
					sql = reader.ReadToEnd();
				}
			}
			using (SqlCommand cmd = Session.Connection.CreateCommand())
			{
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = sql;
				cmd.ExecuteNonQuery();
			}
		}



		/// <summary>
		/// тест проверяет отбор данных Bind из ТАРС платежей (ставок)
		/// рассматриваем только характерные случаи, ТАРС может менять исходные данные !!!
		/// Чек-лист из документации:
		/// ...По запросу от ГТМ в ТАРС платежей видам отбора, том числе по заданным дате (с учетом действия и архива) и количеству сведений
		///	...Пояснение: Последнее описание отбора количества сведений - это требование ТО "выводить все записи, удовлетворяющие условиям отбора (статусу, виду плтатежа, периоду действия, стране и т.п.) + 1 (одну) ближайшую по дате к периоду действия запись (или несколько записей, если ближайшее действие приходится на несколько записей (допускается в виде исключения)".
		///	...Как правило, при запросе "на дату", количество возвращаемых записей - в пределах 5.
		///	...Возможные случаи возврата количества записей по запросу с параметрами:
		///		...Возвращается 1 (одна) запись (соответствующая дате, указанной в запросе);
		///		...Возвращаются 2 записи (соответствующие дате, указанной в запросе):
		///			..."дата с" одна из записей равна дате, указанной в запросе, вторая - меньше даты, указанной в запросе, т.е. действовала до указанной даты;
		///			..."дата по" одна из записей равна дате, указанной в запросе, вторая - больше даты, указанной в запросе, т.е. начала действовать после указанной даты.
		///		...Количество записей больше 1 (как правило, не более 5):
		///			..."дата с" - все записи действовали до даты, указанной в запросе, последняя закончила действовать перед указанной датой (между окончанием действия записи и датой, указанной в запросе, обычно промежуток 1-2 дня);
		///			..."дата по" - все записи начали действовать после даты, указанной в запросе, первая начала действовать после указанной датой (между датой, указанной в запросе и началом действия записи, обычно промежуток 1-2 дня).
		///	...возвращаются 2 записи (соответствующие дате, указанной в запросе)
		///	..."дата с" - одна из записей равна дате, указанной в запросе, вторая - меньше даты, указанной в запросе, т.е. действовала до указанной даты
		///	..."дата по" - одна из записей равна дате, указанной в запросе, вторая - больше даты, указанной в запросе, т.е. начала действовать после указанной даты
		///	...Количество записей больше 1 (как правило, не более 5):
		///	..."дата с" - все записи действовали до даты, указанной в запросе, последняя закончила действовать перед указанной датой (между окончанием действия записи и датой, указанной в запросе, обычно промежуток 1-2 дня)
		///	..."дата по" - все записи началивали после даты, указанной в запросе, первая начала действовать после указанной датой (между датой, указанной в запросе и началом действия записи, обычно промежуток 1-2 дня)
		/// 
		/// 4.12.20 антитеррор проект начал использовать данный тест, теперь менять исходные данные нельзя, даже если ТАРС меняет логику
	   /// </summary>
		[TestMethod]		
		public void RatesBigTest()
		{
			// Clearing first removes leftovers from an earlier run that stopped before its final
			// cleanup, so the insert script does not meet rows that already exist.
			ClearTestRatesData();
			InserTestRatesData();
			RatesContext ratesContext = new RatesContext(Session);
			// A date past the sample periods must still return the current, non-archived record
			// for this code.
			List<RateInfo> rates = ratesContext.GetRates(RateType.ImpTax, "9999900000", null, new DateTime(2050, 12, 31));
			//если дата больше ост. дат !!!
			if (!rates.Any(r => r.ID.Equals(Guid.Parse("5000C38B-C9C4-46C3-A484-F64E89E1A2C5"))))
				Assert.Fail("Не выбрана запись из не архивной таблицы.");
			DateTime thisDate = new DateTime(2050, 12, 31);
			rates = ratesContext.GetRates(RateType.ImpTax, "9999900000", null, thisDate);
			if (!rates.Any(r => r.ID.Equals(Guid.Parse("5000C38B-C9C4-46C3-A484-F64E89E1A2C5"))))
				Assert.Fail("Не выбрана импортная пошлина.");
			rates = ratesContext.GetRates(RateType.ImpExise, "9999900000", null, thisDate);
			if (!rates.Any(r => r.ID.Equals(Guid.Parse("60531DD8-6476-4B99-A2AD-29BB5A2B0757"))))
				Assert.Fail("Не выбран импортный акциз.");
			rates = ratesContext.GetRates(RateType.ExpTax, "9999900000", null, thisDate);
			if (!rates.Any(r => r.ID.Equals(Guid.Parse("8A4E18EA-BFAC-4DC6-8D1F-06B9B861466A"))))
				Assert.Fail("Не выбрана экспортная пошлина.");
			rates = ratesContext.GetRates(RateType.ExpExcise, "9999900000", null, thisDate);
			if (!rates.Any(r => r.ID.Equals(Guid.Parse("8F4503CD-78D8-416B-8153-AFA3C9A09204"))))
				Assert.Fail("Не выбран акциз для товаропроизводителей.");
			rates = ratesContext.GetRates(RateType.ImpTaxSafe, "9999900000", null, thisDate);
			if (!rates.Any(r => r.ID.Equals(Guid.Parse("2DFEBCE2-B45C-4935-9421-E12CBFAE2B3C"))))
				Assert.Fail("Не выбрана защитная пошлина.");
			rates = ratesContext.GetRates(RateType.Antideping, "9999900000", null, thisDate);
			if (!rates.Any(r => r.ID.Equals(Guid.Parse("B5F427A7-FBDE-4013-A21F-D045208E7746"))))
				Assert.Fail("Не выбрана антидемпинговая пошлина.");
			rates = ratesContext.GetRates(RateType.Special, "9999900000", null, thisDate);
			if (!rates.Any(r => r.ID.Equals(Guid.Parse("0ED23263-669D-4425-9392-664F41191FB0"))))
				Assert.Fail("Не выбрана специальная пошлина.");
			// Code 9999900001 has a rate whose period starts the next day, so a query one day
			// before must not return it.
			rates = ratesContext.GetRates(RateType.ImpTax, "9999900001", null, new DateTime(2050, 12, 31));
			if (rates.Any(r => r.ID.Equals(Guid.Parse("36740E2A-7D3F-46E8-B438-0A5610E73D04"))))
				Assert.Fail("Время действия ставки еще не наступило, записей не должно быть");
			// The start day itself is inclusive: a query on 2051-01-01 must return the record.
			rates = ratesContext.GetRates(RateType.ImpTax, "9999900001", null, new DateTime(2051, 1, 1));
			if (!rates.Any(r => r.ID.Equals(Guid.Parse("36740E2A-7D3F-46E8-B438-0A5610E73D04"))))
				Assert.Fail("Ставка начала действовать с этого дня, должна быть одна запись");
			// The end day is inclusive as well: a query on 2051-12-31 must still return the
			// record.
			rates = ratesContext.GetRates(RateType.ImpTax, "9999900001", null, new DateTime(2051, 12, 31));
			if (!rates.Any(r => r.ID.Equals(Guid.Parse("36740E2A-7D3F-46E8-B438-0A5610E73D04"))))
				Assert.Fail("Ставка действует по сегодняйший день включительно, должна быть одна запись");
			// A query twenty years past the others checks that the record for 9999900000 has no
			// end date that cuts it off.
			rates = ratesContext.GetRates(RateType.ImpTax, "9999900000", null, new DateTime(2071, 12, 31));
			if (!rates.Any(r => r.ID.Equals(Guid.Parse("5000C38B-C9C4-46C3-A484-F64E89E1A2C5"))))
				Assert.Fail("Ставка действует по сегодняйший день включительно, должна быть одна запись");
			//страны по дате указания действия ставки страны
			Guid chinaCountry = Guid.Parse("1CF9EA42-37FB-468A-A1AE-10D83498B0FA");
			// This country ID differs from the one above yet is expected to match the same
			// anti-dumping rate, so country matching must accept it on the requested date as well.
			Guid chinaCountryPastDate = Guid.Parse("058E93F7-1B3F-48B9-9B1B-2590923A3325");
			Guid kazakhstanCountry = Guid.Parse("CB260BDC-9CC0-46CC-87B6-756EC8FC43F9");			
			// Passing null for the country must skip country filtering entirely rather than match
			// only rows with no country.
			rates = ratesContext.GetRates(RateType.Antideping, "9999900000", null, thisDate);
			if (!rates.Any(r => r.ID.Equals(Guid.Parse("B5F427A7-FBDE-4013-A21F-D045208E7746"))))
				Assert.Fail("если входящий параметр \"страна\" не указан, то страна не обрабатывается, должна быть одна запись (антидемпинговая пошлина)");
			rates = ratesContext.GetRates(RateType.Antideping, "9999900000", chinaCountry, thisDate);
			if (!rates.Any(r => r.ID.Equals(Guid.Parse("B5F427A7-FBDE-4013-A21F-D045208E7746"))))
				Assert.Fail("интидемпинговая ставка действует для китая, должна быть одна запись");
			rates = ratesContext.GetRates(RateType.Antideping, "9999900000", chinaCountryPastDate, thisDate);
			if (!rates.Any(r => r.ID.Equals(Guid.Parse("B5F427A7-FBDE-4013-A21F-D045208E7746"))))
				Assert.Fail("интидемпинговая ставка действует для китая, должна быть одна запись");
			// A country the rate is not set for must exclude the rate, even though the code, type
			// and date all match.
			rates = ratesContext.GetRates(RateType.Antideping, "9999900000", kazakhstanCountry, thisDate);
			if (rates.Any(r => r.ID.Equals(Guid.Parse("B5F427A7-FBDE-4013-A21F-D045208E7746"))))
				Assert.Fail("интидемпинговая ставка не действует для Казахстана, не должно быть записей");
			rates = ratesContext.GetRates(RateType.Special, "9999900000", null, thisDate);
			if (!rates.Any(r => r.ID.Equals(Guid.Parse("0ED23263-669D-4425-9392-664F41191FB0"))))
				Assert.Fail("если входящий параметр \"страна\" не указан, то страна не обрабатывается, должна быть одна запись (специальная пошлина)");
			rates = ratesContext.GetRates(RateType.Special, "9999900000", chinaCountry, thisDate);
			if (!rates.Any(r => r.ID.Equals(Guid.Parse("0ED23263-669D-4425-9392-664F41191FB0"))))
				Assert.Fail("специальная ставка действует для китая, должна быть одна запись");
			rates = ratesContext.GetRates(RateType.Special, "9999900000", kazakhstanCountry, thisDate);
			if (rates.Any(r => r.ID.Equals(Guid.Parse("0ED23263-669D-4425-9392-664F41191FB0"))))
				Assert.Fail("специальная ставка не действует для Казахстана, не должно быть записей");
			//коды тнп
			//по виду 1 и от меньшего к большему
			rates = ratesContext.GetRates(RateType.ImpTax, "9915180000", null, thisDate);
			// Both the general record and the exception for this code must come back, and nothing
			// else; a count other than 2 means exceptions were dropped or extra records slipped
			// in.
			if (rates.Count != 2 || !rates.Any(r => r.ID.Equals(Guid.Parse("25C08117-9B54-448B-BC3B-19DA46A97CA1"))) || !rates.Any(r => r.ID.Equals(Guid.Parse("82DA9690-201C-4C9B-AE13-40995F2D7937"))))
				Assert.Fail("не правльно обработаны исключения, должны быть две записи");
			// Cleanup runs only when every check above has passed; any Assert.Fail throws and
			// leaves the sample rows in place until the next run clears them at the start.
			ClearTestRatesData();
		}
	}
}
