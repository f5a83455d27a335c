/*
 * Queries on the code tree: an existence check through a scalar database function, the name of an
 * Is10 row on a date, and the whole tree valid on a date.
 */
using System.Collections.Generic;
using GoodsInfo.Domain;
using System;

namespace GoodsInfo.Repository
{
    public class TnvedRepository : Data.Repository
    {
        public TnvedRepository(PetaPoco.Database database)
            : base(database)
        {
        }

        public bool CheckTnved10Exist(string code, DateTime currentdate)
        {
            return Db.ExecuteScalar<bool>("SELECT [dbo].[CheckTnved10Exist] (@0,@1)", code, currentdate);
        }

        public string GetNameByCode(string code, DateTime currentdate)
        {
            // Flooring the float-cast date drops its time of day, and a null EndDate is replaced
            // by the given date plus one day, so open-ended rows match.
            var sql= @"select  Name from TnvedTree tt where tt.Code = @0 and tt.Is10 = 1and Cast(Floor(cast(@1 as float)) as DateTime) between tt.StartDate and IsNull(tt.EndDate, @1+1)";
            return Db.ExecuteScalar<string>(sql, code, currentdate);
        }

        public List<TnvedTree> GetTnvedTree(DateTime date)
        {
            // Keeps rows valid on the date, where a null EndDate means open-ended; the left join
            // keeps codes without a unit and leaves their UnitCode and UnitName null.
            const string sql =
   @"select t.[ID], t.[Code], t.[TreeName], t.[Name], t.[StartDate], t.[EndDate], t.[Is10], t.[Parent], t.[ViewOrder], u.[Code] as UnitCode, u.[Name] as UnitName  from tnvedtree t left outer join Units u on (t.EdIzm=u.ID) where @0 >= StartDate and (@0 <= t.EndDate or t.EndDate is null) order by t.Code";
            var res = Db.Fetch<TnvedTree>(sql, date);
            return res;
        }
    }
}
