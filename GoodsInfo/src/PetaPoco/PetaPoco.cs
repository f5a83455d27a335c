using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection.Emit;
using System.Threading;

namespace PetaPoco
{
    /// <summary>
    /// The full PetaPoco database contract: queries, changes to POCOs, raw execution and
    /// transaction access.
    /// </summary>
    public interface IDatabase : IDisposable, IQuery, IAlterPoco, IExecute, ITransactionAccessor
    {
        /// <summary>
        /// Set or Get the default Mapper
        /// </summary>
        IMapper DefaultMapper { get; }

        /// <summary>
        /// Set or Get the last SQL statement that was executed
        /// </summary>
        string LastSQL { get; }

        /// <summary>
        /// Set or Get the last parameters that were passed
        /// </summary>
        object[] LastArgs { get; }

        /// <summary>
        /// Set or Get the last command that was executed
        /// </summary>
        string LastCommand { get; }
        /// <summary>
        /// Get or Set if SELECT * should be automatically added.
        /// </summary>
        bool EnableAutoSelect { get; set; }
        /// <summary>
        /// Get or Set if named parameters should be supported.
        /// </summary>
        bool EnableNamedParams { get; set; }
        /// <summary>
        /// Command Timeout in seconds for all commands on this database.
        /// </summary>
        int CommandTimeout { get; set; }
        /// <summary>
        /// Command timeout in seconds for the next command only. Will be overwritten back to 
        /// the default after each command.
        /// </summary>
        int OneTimeCommandTimeout { get; set; }

        /// <summary>
        /// Access the current provider
        /// </summary>
        IProvider Provider { get; }
        /// <summary>
        /// Access the current connection string
        /// </summary>
        string ConnectionString { get; }

        /// <summary>
        /// Set or Get the IsolationLevel of the database
        /// </summary>
        IsolationLevel? IsolationLevel { get; set; }

        /// <summary>
        /// Access the current Transaction object.
        /// </summary>
        ITransaction GetTransaction();

        /// <summary>
        /// Starts or continues a transaction.
        /// </summary>
        void BeginTransaction();

        /// <summary>
        /// Marks the current transaction as not ready to commit.
        /// </summary>
        /// <remarks>All nested transactions <b>must</b> complete for the 
        /// entire transaction to complete.  If any nested transaction calls 
        /// AbortTransaction() then the whole transaction fails.</remarks>
        void AbortTransaction();

        /// <summary>
        /// Marks the current transaction as OK to commit.
        /// </summary>
        /// <remarks>All nested transactions <b>must</b> be complete for the 
        /// entire transaction to complete.  If any nested transaction calls 
        /// AbortTransaction() then the whole transaction fails.</remarks>
        void CompleteTransaction();

    }

    /// <summary>
    /// Stores and reads named configuration values.
    /// </summary>
    public interface IBuildConfigurationSettings
    {
        void SetSetting(string key, object value);
        /// <summary>
        /// TryGetSetting calls setSetting only when the key is found; otherwise it calls onFail, if
        /// one was given.
        /// </summary>
        void TryGetSetting<T>(string key, Action<T> setSetting, Action onFail = null);
    }

    /// <summary>
    /// Insert, update, delete and save operations that work from POCO objects or from explicit
    /// table and key names.
    /// </summary>
    public interface IAlterPoco
    {
        /// <summary>
        /// Performs an SQL Insert
        /// </summary>
        /// <param name="tableName">The name of the table to insert into</param>
        /// <param name="poco">The POCO object that specifies the column values to be inserted</param>
        object Insert(string tableName, object poco);

        /// <summary>
        /// Performs an SQL Insert
        /// </summary>
        /// <param name="tableName">The name of the table to insert into</param>
        /// <param name="primaryKeyName">The name of the primary key column of the table</param>
        /// <param name="poco">The POCO object that specifies the column values to be inserted</param>
        object Insert(string tableName, string primaryKeyName, object poco);

        /// <summary>
        /// Performs an SQL Insert
        /// </summary>
        /// <param name="tableName">The name of the table to insert into</param>
        /// <param name="primaryKeyName">The name of the primary key column of the table</param>
        /// <param name="poco">The POCO object that specifies the column values to be inserted</param>
        object Insert(string tableName, string primaryKeyName, bool autoIncrement, object poco);

        /// <summary>
        /// Performs an SQL Insert of a POCO object
        /// </summary>
        /// <param name="poco">The POCO object that specifies the column values to be inserted</param>
        object Insert(object poco);

        /// <summary>
        /// Performs an SQL Update
        /// </summary>
        /// <param name="tableName">The name of the table to be updated</param>
        /// <param name="primaryKeyName">The name of the primary key</param>
        /// <param name="poco">The POCO object that specifies the column values to be updates</param>
        /// <param name="primaryKeyValue">The primary key value of the row to be updated</param>
        int Update(string tableName, string primaryKeyName, object poco, object primaryKeyValue);

        /// <summary>
        /// Performs an SQL Update
        /// </summary>
        /// <param name="tableName">The name of the table to be updated</param>
        /// <param name="primaryKeyName">The name of the primary key</param>
        /// <param name="poco">The POCO object that specifies the column values to be updates</param>
        /// <param name="primaryKeyValue">The primary key value of the row to be updated</param>
        /// <param name="columns">The names of the columns to be updated</param>
        int Update(string tableName, string primaryKeyName, object poco, object primaryKeyValue, IEnumerable<string> columns);

        /// <summary>
        /// Performs an SQL Update
        /// </summary>
        /// <param name="tableName">The name of the table to be updated</param>
        /// <param name="primaryKeyName">The name of the primary key</param>
        /// <param name="poco">The POCO object that specifies the column values to be updates</param>
        int Update(string tableName, string primaryKeyName, object poco);

        /// <summary>
        /// Performs an SQL Update
        /// </summary>
        /// <param name="tableName">The name of the table to be updated</param>
        /// <param name="primaryKeyName">The name of the primary key</param>
        /// <param name="poco">The POCO object that specifies the column values to be updates</param>
        /// <param name="columns">The names of the columns to be updated</param>
        int Update(string tableName, string primaryKeyName, object poco, IEnumerable<string> columns);

        /// <summary>
        /// Performs an SQL Update of a POCO object
        /// </summary>
        /// <param name="poco">The POCO object that specifies the column values to be updated. Must have a property
        /// marked with the [PrimaryKey] attribute.</param>
        /// <param name="columns">The names of the columns to be updated</param>
        int Update(object poco, IEnumerable<string> columns);

        /// <summary>
        /// Performs an SQL Update of a POCO object
        /// </summary>
        /// <param name="poco">The POCO object that specifies the column values to be updated. Must have a property
        /// marked with the [PrimaryKey] attribute.</param>
        int Update(object poco);

        /// <summary>
        /// Performs an SQL Update of a POCO object
        /// </summary>
        /// <param name="poco">The POCO object that specifies the columns and primary key value to update</param>
        /// <param name="primaryKeyValue">The value for the poco's primary key to use for the update.</param>
        int Update(object poco, object primaryKeyValue);

        /// <summary>
        /// Performs an SQL Update of a POCO object
        /// </summary>
        /// <param name="poco">The POCO object that specifies the column values to be updated. Must have a property
        /// marked with the [PrimaryKey] attribute.</param>
        /// <param name="primaryKeyValue">The value for the poco's primary key to use for the update.</param>
        /// <param name="columns">The names of the columns to be updated</param>
        int Update(object poco, object primaryKeyValue, IEnumerable<string> columns);

        /// <summary>
        /// Updates rows in the database
        /// </summary>
        /// <param name="sql">An SQL update statement</param>
        /// <param name="args">Arguments for any parameter placeholders in the sql statement.</param>
        /// <returns>The result of the command (often the number of rows affected).</returns>
        int Update<T>(string sql, params object[] args);

        /// <summary>
        /// Updates rows in the database using a supplied Sql builder
        /// </summary>
        /// <param name="sql">An SQL builder that specifies the SQL update statement and arguments to use</param>
        /// <returns>The result of the command (often the number of rows affected).</returns>
        int Update<T>(Sql sql);

        /// <summary>
        /// Performs an SQL Delete
        /// </summary>
        /// <param name="tableName">The name of the table to delete from</param>
        /// <param name="primaryKeyName">The name of the primary key column of the table</param>
        /// <param name="poco">A POCO object that has the primary key set</param>
        int Delete(string tableName, string primaryKeyName, object poco);

        /// <summary>
        /// Performs an SQL Delete
        /// </summary>
        /// <param name="tableName">The name of the table to delete from</param>
        /// <param name="primaryKeyName">The name of the primary key column of the table</param>
        /// <param name="poco">A POCO object that contains the column values to delete</param>
        /// <param name="primaryKeyValue">The value of the primary key column for the row to be deleted</param>
        int Delete(string tableName, string primaryKeyName, object poco, object primaryKeyValue);

        /// <summary>
        /// Performs an SQL Delete of a POCO object
        /// </summary>
        /// <param name="poco">The POCO object that specifies the table name and primary key value of the row to be deleted</param>
        int Delete(object poco);

        /// <summary>
        /// Deletes a row from the database table that the specified POCO is mapped to
        /// </summary>
        /// <param name="pocoOrPrimaryKey">A Poco object or the value of the primary key of the row to be deleted</param>
        int Delete<T>(object pocoOrPrimaryKey);

        /// <summary>
        /// Deletes rows from the database 
        /// </summary>
        /// <param name="sql">An SQL delete statement (eg: 'DELETE FROM Products WHERE CategoryId=@0')</param>
        /// <param name="args">Arguments to any embedded parameters in the sql statement</param>
        int Delete<T>(string sql, params object[] args);

        /// <summary>
        /// Deletes rows from the database using an SQL builder object
        /// </summary>
        /// <param name="sql">An SQL builder with the SQL delete statement and associated args</param>
        int Delete<T>(Sql sql);

        /// <summary>
        /// Checks if a POCO represents a new row
        /// </summary>
        /// <param name="primaryKeyName">The name of the primary key column of the database table the POCO is mapped to</param>
        /// <param name="poco">A POCO object</param>
        bool IsNew(string primaryKeyName, object poco);

        /// <summary>
        /// Checks if a POCO represents a new row 
        /// </summary>
        /// <param name="poco">A POCO object that must have a property be marked with [PrimaryKey]</param>
        bool IsNew(object poco);

        /// <summary>
        /// Saves a POCO row to the database
        /// </summary>
        /// <param name="tableName">The name of the table the POCO is to be saved to</param>
        /// <param name="primaryKeyName">The name of the primary key column of the table</param>
        /// <param name="poco">A POCO object that must have its primary key property set</param>
        void Save(string tableName, string primaryKeyName, object poco);
        /// <summary>
        /// Saves a POCO row to the database
        /// </summary>
        /// <param name="poco">A POCO object that must have a property a property marked with the [PrimaryKey] attribute</param>
        void Save(object poco);
    }

    /// <summary>
    /// Commands that return a row count or a single scalar instead of mapped objects.
    /// </summary>
    public interface IExecute
    {
        /// <summary>
        /// Executes a non-query SQL statement
        /// </summary>
        /// <param name="sql">The SQL statement obtained from one of the Sql.Builder methods</param>
        /// <returns>The number of rows affected</returns>
        int Execute(string sql, params object[] args);
        /// <summary>
        /// Executes a non-query SQL statement
        /// </summary>
        /// <param name="sql">The SQL statement obtained from one of the Sql.Builder methods</param>
        /// <returns>The number of rows affected</returns>
        int Execute(Sql sql);

        /// <summary>
        /// Executes a query and return the first column of the first row.
        /// </summary>
        /// <typeparam name="T">The return type</typeparam>
        /// <param name="sql">The SQL select statement to execute</param>
        T ExecuteScalar<T>(string sql, params object[] args);

        /// <summary>
        /// Executes a query and return the first column of the first row.
        /// </summary>
        /// <typeparam name="T">The return type</typeparam>
        /// <param name="sql">The SQL builder with the SQL select statement to execute</param>
        T ExecuteScalar<T>(Sql sql);

    }
}
