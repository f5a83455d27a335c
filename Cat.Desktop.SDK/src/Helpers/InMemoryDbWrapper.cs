/*
 * Opens a private in-memory SQLite database and attaches the main database file to the same
 * connection under a random alias. Scratch tables in memory can then be read and joined with
 * tables of the main file through one connection. Every Execute and Query call goes through Dapper
 * on that connection and joins the current transaction when one is open. Dispose detaches the file
 * and closes the connection, which drops everything held in memory.
 */
using Dapper;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;

namespace Cat.Desktop.SDK.Helpers
{
    public sealed class InMemoryDbWrapper : IDisposable
    {
        private readonly SqliteConnection _inMemoryConnection;
        private readonly string _mainDbAlias;

        private DbTransaction _transaction;

        public InMemoryDbWrapper(string mainDbConnectionString)
        {
            // Format N gives 32 hex digits, so the alias is a plain identifier, and two wrappers
            // attached to the same file never share a name.
            _mainDbAlias = $"mainDb_{Guid.NewGuid():N}";

            _inMemoryConnection = new SqliteConnection("Data Source=:memory:");
            _inMemoryConnection.Open();
            AttachMainDatabase(mainDbConnectionString);
        }

        private void AttachMainDatabase(string mainDbConnectionString)
        {
            var mainDatabasePath = new SqliteConnectionStringBuilder(mainDbConnectionString).DataSource;
            // The file path can be bound as a parameter, but the schema name cannot, so the alias
            // is spliced into the text.
            _ = _inMemoryConnection.Execute(sql: $"ATTACH DATABASE @mainDatabasePath AS {_mainDbAlias};", param: new { mainDatabasePath });
        }

        public void BeginTransaction()
        {
            // Microsoft.Data.Sqlite rejects commands on a connection with a pending transaction
            // unless the command carries that transaction, so every call below passes
            // _transaction.
            _transaction = _inMemoryConnection.BeginTransaction();
        }

        public void CommitTransaction()
        {
            _transaction?.Commit();
            _transaction = null;
        }

        public void RollbackTransaction()
        {
            _transaction?.Rollback();
            _transaction = null;
        }

        public void ExecuteInMemory(string sql, object param = null)
        {
            _ = _inMemoryConnection.Execute(sql: sql, param: param, transaction: _transaction);
        }

        public async Task<int> ExecuteInMemoryAsync(string sql, object param = null)
        {
            return await _inMemoryConnection.ExecuteAsync(sql: sql, param: param, transaction: _transaction);
        }

        public IEnumerable<T> QueryInMemory<T>(string sql, object param = null)
        {
            return _inMemoryConnection.Query<T>(sql: sql, param: param, transaction: _transaction);
        }

        public IEnumerable<T> QueryMainDb<T>(string sql, object param = null)
        {
            // Callers write the literal token, e.g. SELECT * FROM {mainDbAlias}.Rates, and it
            // becomes SELECT * FROM mainDb_ followed by the hex digits, then .Rates.
            sql = sql.Replace("{mainDbAlias}", _mainDbAlias);
            return _inMemoryConnection.Query<T>(sql: sql, param: param, transaction: _transaction);
        }

        /// <summary>
        /// splitOn names the column where Dapper starts building the next object in each row, and
        /// it defaults to Id.
        /// </summary>
        public IEnumerable<TReturn> QueryMainDb<TFirst, TSecond, TReturn>(string sql, Func<TFirst, TSecond, TReturn> map, object parameters = null, string splitOn = "Id")
        {
            sql = sql.Replace("{mainDbAlias}", _mainDbAlias);
            return _inMemoryConnection.Query<TFirst, TSecond, TReturn>(sql: sql, map, param: parameters, transaction: _transaction, splitOn: splitOn);
        }

        public IEnumerable<TReturn> QueryMainDb<TFirst, TSecond, TThird, TFourth, TReturn>(string sql, Func<TFirst, TSecond, TThird, TFourth, TReturn> map, object parameters = null, string splitOn = "Id")
        {
            sql = sql.Replace("{mainDbAlias}", _mainDbAlias);
            return _inMemoryConnection.Query<TFirst, TSecond, TThird, TFourth, TReturn>(sql: sql, map, param: parameters, transaction: _transaction, splitOn: splitOn);
        }

        public void Dispose()
        {
            // Disposing an uncommitted transaction rolls it back first, because SQLite will not
            // detach a database while a transaction is open.
            _transaction?.Dispose();
            _ = _inMemoryConnection.Execute($"DETACH DATABASE {_mainDbAlias};");
            _inMemoryConnection.Dispose();
        }
    }
}
