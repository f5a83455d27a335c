/*
 * Keeps one static data context built over a caller-supplied SqlConnection. The context stays null
 * until InitializeApplication runs, so callers must invoke it first.
 */
using System.Data.SqlClient;
using CurrencyLibrary.Model;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Markup;
using CurrencyLibrary.Core;

namespace CurrencyLibrary.Core
{
    public static class Database
    {
        public static DataModelDataContext context;

        public static void InitializeApplication(SqlConnection connection)
        {
            // Each call replaces any earlier context.
            context = new DataModelDataContext(connection);
        }
    }
}
