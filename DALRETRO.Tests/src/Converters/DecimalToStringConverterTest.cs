/*
 * Unit tests for DecimalToStringConverter that check the string it returns for a decimal amount:
 * thousands grouped by a space, two digits after a comma, and the currency word "тенге" appended.
 * The constructor first makes sure default.udl was deployed next to the test binaries. Each test
 * initialization then connects to the database and logs in as the test user, but skips both once a
 * session manager exists. The converter is passed CultureInfo.InvariantCulture, yet the expected
 * strings still use a space separator and a decimal comma.
 */
using DALRETRO.Converters;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Data.Common;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace DALRETRO.Tests.Converters
{
    [TestClass]
    [DeploymentItem("default.udl")]
    public class DecimalToStringConverterTest : BaseTest
    {
        /// <summary>
        /// MSTest creates a new instance for each test method, so this check runs before every
        /// test, and a missing file fails that test with FileNotFoundException.
        /// </summary>
        public DecimalToStringConverterTest()
        {
            CheckUdlExist();
        }

        [TestInitialize]
        public async Task TestInitializeAsync()
        {
            await CreateSession();
        }

        /// <summary>
        /// The null check on SessionManager decides whether to connect at all; when a session
        /// manager is already set, the call does nothing.
        /// </summary>
        static async Task CreateSession()
        {
            // Если сессия не создана, то создаём...
            if (AppServices.Context.SessionManager == null)
            {
                // Создаём подключения к БД
                Exception error;
                if (!AppServices.Context.Connect(Guid.Parse("{970D4E40-1571-436B-9FBF-6785BCBCA6F9}"), out error))
                    throw new Exception(string.Format("Can't connect to DB!!"));

                // Обязательная авторизация
                await LoginByTestUser();
            }
        }

        /// <summary>
        /// Путь к файлу подключения к базе
        /// </summary>
        public static string FileUdl
        {
            get
            {
                // Resolves against the app domain's base directory, which is where the
                // DeploymentItem attribute places default.udl.
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "default.udl");
            }
        }

        /// <summary>
        /// Проверка существования UDL файла
        /// </summary>
        public void CheckUdlExist()
        {
            if (!File.Exists(FileUdl))
            {
                throw new FileNotFoundException(string.Format("Не удалось найти файл подключения к базе: {0}", FileUdl));
            }
        }

        /// <summary>
        /// Catalogs are loaded first, with or without sync as the context reports, and only then
        /// does the fixed Test account log in; a failed login throws.
        /// </summary>
        static async Task LoginByTestUser()
        {
            // Инициализация сессии
            await AppServices.Context.SessionManager.LoadCatalogs(AppServices.Context.IsCatSyncEnabled());

            if (!AppServices.Context.Login("Test", "test"))
                throw new Exception("Cant login by test user!!");
        }

        #region Описание тестов
        [TestMethod]
        public void DecimalToStringConverter_NumberGroupSeparatorTest()
        {
            // For example, 1024.57 is expected as "1 024,57 тенге", with a space grouping the
            // thousands and a comma before the decimals.
            var convertToDecimal = ((string)new DecimalToStringConverter().Convert(1024.57m, typeof(decimal), null, CultureInfo.InvariantCulture));
            var currency = "тенге";
            Assert.AreEqual($"1 024,57 {currency}", convertToDecimal, "Кто так форматирует строку?!");

        }

        [TestMethod]
        public void DecimalToStringConverter_NumbersAfterPoint()
        {
            var currency = "тенге";
            var converter = new DecimalToStringConverter();
            var v1 = (string)converter.Convert(1.01m, typeof(decimal), null, CultureInfo.InvariantCulture);
            Assert.AreEqual($"1,01 {currency}", v1, "Кто так форматирует строку?!");
            // A whole value still keeps two fractional digits: 1.00 is expected as "1,00 тенге".
            var v2 = (string)converter.Convert(1.00m, typeof(decimal), null, CultureInfo.InvariantCulture);
            Assert.AreEqual($"1,00 {currency}", v2, "Кто так форматирует строку?!");
        }

        [TestMethod]
        public void DecimalToStringConverter_ZeroTest()
        {
            var currency = "тенге";
            // Zero is also expected with both decimal places, as "0,00 тенге", rather than a bare
            // "0".
            var convertToDecimal = ((string)new DecimalToStringConverter().Convert(Decimal.Zero, typeof(decimal), null, CultureInfo.InvariantCulture));
            Assert.AreEqual($"0,00 {currency}", convertToDecimal, "Кто так форматирует строку?!");

        }


        #endregion
    }
}
