/*
 * Opens one SQL Server connection, wraps it in a PetaPoco Database, and hands that Database to the
 * repositories it creates on first use and then caches. Dispose releases the Database, closes the
 * connection if it is still open, and clears both references.
 */
using System;
using System.Data.SqlClient;
using GoodsInfo.Repository;
using PetaPoco;

namespace GoodsInfo.Data
{
    public class SessionManager : IDisposable
    {
        public string ConnectionString { get; private set; }

        public SessionManager(string connection)
        {
            ConnectionString = connection;
            // The connection is opened here, so an unreachable server or a bad connection string
            // throws from the constructor.
            Connection = new SqlConnection(connection);
            Connection.Open();
            Database = new Database(Connection);
        }

        public Database Database;
        public SqlConnection Connection;


        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        protected void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            Database.Dispose();
            Database = null;
            if(Connection != null && Connection.State != System.Data.ConnectionState.Closed)
                Connection.Close();
            Connection = null;
        }


        #endregion

        private RateRepository _rateRepository;

        public RateRepository RateRepository
        {
            // Created on first access; later calls return the same instance, bound to this
            // session's Database.
            get { return _rateRepository ?? (_rateRepository = new RateRepository(Database)); }
        }

        private TnvedRepository _tnvedRepository;

        public TnvedRepository TnvedRepository
        {
            get { return _tnvedRepository ?? (_tnvedRepository = new TnvedRepository(Database)); }
        }

        private MnrRepository _mnrRepository;

        public MnrRepository MnrRepository
        {
            get { 
                return _mnrRepository ?? (_mnrRepository = new MnrRepository(Database)); }
        }


    }
}
