/*
 * Fetches the measure rows for a code through the GetMeras procedure, one MnrDb per result row.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using GoodsInfo.Extention;
using GoodsInfo.ProductInfo;
using GoodsInfo.Repository.Model;
using PetaPoco;

namespace GoodsInfo.Repository
{
    public class MnrRepository : Data.Repository
    {
        public MnrRepository(Database db)
            : base(db)
        {
            
        }

        public List<MnrDb> GetData(string tnved, int dir, DateTime date, Guid countryWorkID, string regimeCode)
        {
                // The date is passed as @1 and dir as @2, which differs from the method's
                // parameter order.
                const string vars = "EXECUTE [GoodsInfo].[GetMeras] @0, @1, @2, @3,@4";
                return Db.Fetch<MnrDb>(vars, tnved, date, dir, countryWorkID,regimeCode);
        }
    }
}
