/*
 * Lookups against the commodity code catalog: its version, whether a code exists and its name on a
 * date, and the code tree for a date. Each call opens and disposes its own SessionManager.
 */
namespace GoodsInfo
{
    using System;
    using System.Collections.Generic;
    using GoodsInfo.Data;
    using GoodsInfo.Domain;
    using GoodsInfo.Repository.Model;

    public class TnvedService
    {
        private string connection;

        public TnvedService(string connectionStr)
        {
            this.connection = connectionStr;
        }

        public int GetDBVersion()
        {
            // Calls the database scalar function GetCatalogsVersion with no arguments, and
            // ExecuteScalar<int> reads its single value as an int.
            string query = "select [dbo].[GetCatalogsVersion] ()";
            using (SessionManager session = new SessionManager(this.connection))
            {
                return session.Database.ExecuteScalar<int>(query,new object[0]);
            }
        }

        public bool IsCodeExist(string code, DateTime currentdate)
        {
            using (SessionManager session = new SessionManager(this.connection))
            {
                return session.TnvedRepository.CheckTnved10Exist(code, currentdate);
            }
        }

        public string GetNameByCode(string code, DateTime currentdate)
        {
            using (SessionManager session = new SessionManager(this.connection))
            {
                return session.TnvedRepository.GetNameByCode(code, currentdate);
            }
        }

        /// <summary>
        /// Returns the repository's tree for the given date unchanged.
        /// </summary>
        public List<TnvedTree> GetTnvedTree(DateTime date)
        {
            using (SessionManager manager = new SessionManager(this.connection))
            {
                return manager.TnvedRepository.GetTnvedTree(date);
            }
        }
    }
}
