/*
 * Rate queries over the shared Database: country rows for each rate, customs fees, the payment
 * rate and the rates themselves, the last three through stored procedures with positional
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using GoodsInfo.Extention;
using GoodsInfo.ProductInfo;
using GoodsInfo.Repository.Model;
using PetaPoco;

namespace GoodsInfo.Repository
{
    public class RateRepository : Data.Repository
    {
        public RateRepository(Database db) : base(db)
        {
        }

        public List<RatesCountryIn> GetCountries(IEnumerable<Guid> ids)
        {
            // object_id gives NULL when the catalog table is absent, so the catalog-based query
            // runs only where that table exists; otherwise the plain Country table is used.
            var exists = Db.ExecuteScalar<int?>("SELECT object_id('[Catalogs].[Countries]')");
            string query;
            if (exists.HasValue)
            {
                query = 
"SELECT [RateID] ,c.Alpha3 as CodeLat, cv.Name, cv.DisplayName as FullName FROM [RatesCountryIN] ri left outer join [Catalogs].[Countries] c on c.ID = ri.CountryID left outer join [Catalogs].[CountryValues] cv on cv.OwnerID = c.ID and cv.LanguageID = '970D4E40-1571-436B-9FBF-6785BCBCA6F9' where RateID in ({0})";
            }
            else
            {
                query = 
"SELECT [RateID] ,c.CodeLat, c.Name, c.FullName FROM [RatesCountryIN] ri left outer join [Country] c on c.ID = ri.CountryID where RateID in ({0})";
            }

            // Each ID becomes a quoted literal inside IN (...); for example, two IDs give
            // 'id1','id2'. RatesContext calls this only with at least one ID.
            query = string.Format(query, string.Join(",", ids.Select(e => string.Format("'{0}'", e))));
            var res = Db.Fetch<RatesCountryIn>(query);
            return res;
        }

        public List<CustomsFeeDb> CustomsFee(DateTime dateTime, bool isShowHistory)
        {
            return
                Db.Fetch<CustomsFeeDb>("EXECUTE [GoodsInfo].[GetCustomsFee] @0, @1", dateTime, isShowHistory);
        }


        public NdsRateDb NdsRate(string tnved, DateTime dateTime, Guid countryWorkID)
        {
            // PetaPoco's Single throws unless the procedure returns exactly one row.
            return
                Db.Single<NdsRateDb>("EXECUTE [GoodsInfo].[GetNds] @0, @1, @2", tnved, dateTime, countryWorkID);
        }

        public List<RateInfoDb> GetRates(string tnved, DateTime dateTime, bool isShowHistory, Guid? countryID, Guid countryWorkID)
        {
            return Db.Fetch<RateInfoDb>("EXECUTE [GoodsInfo].[GetRates]	@0, @1, @2, @3, @4", tnved, dateTime, isShowHistory, countryID, countryWorkID);
        }

    }
}
