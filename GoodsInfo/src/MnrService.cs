using System;
using System.Collections.Generic;
using GoodsInfo.Data;
using GoodsInfo.Repository.Model;

namespace GoodsInfo
{
    /// <summary>
    /// Thin wrapper over MnrRepository. Each call opens its own SessionManager on the stored
    /// connection string and disposes it before returning.
    /// </summary>
    public class MnrService
    {
        private string conn;

        public MnrService(string conn)
        {
            this.conn = conn;
        }

        public List<MnrDb> GetMeras(string tnved, int dir, DateTime date, Guid countryWorkID, string regimeCode)
        {
            using (SessionManager session = new SessionManager(conn))
            {
                return session.MnrRepository.GetData(tnved, dir, date, countryWorkID, regimeCode);
            }
        }
    }
}
