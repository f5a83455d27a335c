/*
 * Builds an unopened SqlConnection from a text file holding a connection line. It reads that line,
 * splits it into key=value pairs and copies the recognized keys into a builder that also sets the
 * application name, a 300-second connect timeout and multiple active result sets. GetConnectionStr
 * resolves the file name against the application base directory and returns only the resulting
 * string.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;

namespace GoodsInfo.Helpers
{
    public static class ConnectionHelper
    {
          public static string GetConnectionStr(string udlfilename, string applicationName)
          {
            return CreateConnection(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, udlfilename), applicationName).ConnectionString;
        }

        public static SqlConnection CreateConnection(string fileUdl, string applicationName)
        {
            if (!File.Exists(fileUdl))
                throw new FileNotFoundException(
                    string.Format("Не удалось найти файл подключения к базе: {0}", fileUdl));
            var connectionStr = "";
            using (StreamReader sr = File.OpenText(fileUdl))
            {
                // Reads up to three lines and keeps the last one read, so a file of three or more
                // lines yields its third line and a shorter file yields its last.
                for (int i = 0; i < 3; i++)
                {
                    if (!sr.EndOfStream)
                        connectionStr = sr.ReadLine();
                }
            }
            var connectionStringBuilder = new SqlConnectionStringBuilder
            {
                ApplicationName = applicationName,
                ConnectTimeout = 300,
                MultipleActiveResultSets = true
            };
            // An empty line, or a file with no lines, gives null instead of a connection.
            if (String.IsNullOrEmpty(connectionStr))
                return null; 

            // Keys outside the cases below are ignored, and each value is the text after the first
            // '=' up to the next one. Example: "Data Source=srv;Initial Catalog=db" sets
            // DataSource to srv and InitialCatalog to db.
            foreach (var e in connectionStr.Split(';').Select(p => p.Split('=')))
            {
                switch (e[0])
                {
                    case "Password":
                        connectionStringBuilder.Password = e[1];
                        break;
                    case "User ID":
                        connectionStringBuilder.UserID = e[1];
                        break;
                    case "Initial Catalog":
                        connectionStringBuilder.InitialCatalog = e[1];
                        break;
                    case "Data Source":
                        connectionStringBuilder.DataSource = e[1];
                        break;
                    case "Integrated Security":
                        // Only the exact value SSPI turns integrated security on.
                        connectionStringBuilder.IntegratedSecurity = e[1] == "SSPI";
                        break;
                    case "Persist Security Info":
                        // bool.Parse accepts True or False in any case and throws on any other
                        // value.
                        var persist = bool.Parse(e[1]);
                        connectionStringBuilder.PersistSecurityInfo = persist;
                        break;
                }
            }

            var cnn = new SqlConnection(connectionStringBuilder.ToString());
            return cnn;
        }
    }
}
