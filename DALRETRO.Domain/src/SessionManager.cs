/*
 * Manages one database session: it builds a SQL Server connection from the static connection
 * string or from a UDL file, compiles two Entity Framework models (one from the main mappings, one
 * from the catalog mappings), opens the connection and starts a background thread that queries the
 * server once a minute while the connection stays open. After Connect, callers load catalogs with
 * LoadCatalogs and then LoadCatalogsDeferred, and can attach outside services through
 * CreateCatServices. Units of work, the catalog repository and the user, lock and settings
 * managers are all created by passing this instance to them. Disconnect, also run by Dispose, logs
 * the user out and closes the connection.
 */
using Cat.Desktop.SDK.Services;
using DALRETRO.Core;
using DALRETRO.Domain.Mapping;
using DALRETRO.Domain.Models.Authorize;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Models.MNR;
using DALRETRO.Domain.Models.Rates;
using DALRETRO.Domain.Models.Reports;
using DALRETRO.Domain.Models.Settings;
using DALRETRO.Domain.Repository;
using DALRETRO.Domain.Repository.Internal;
using DALRETRO.Domain.Settings;
using DALRETRO.Domain.UserField;
using Sector.Registry;
using System;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace DALRETRO.Domain
{
    /// <summary>
    /// Per-session state lives in instance members, while ConnectionString, IsCloudDb,
    /// CurrenLanguage and the ping exit flag are static and so shared by every instance in the
    /// process.
    /// </summary>
    public class SessionManager : IDisposable
    {
        /// <summary>
        /// Language handed to the catalogs when LoadCatalogs runs; fixed for the life of the
        /// instance.
        /// </summary>
        readonly Guid languageId;
        /// <summary>
        /// Set by Connect and set back to null by Disconnect; IsConnected, Server and Database all
        /// check it for null before use.
        /// </summary>
        public SqlConnection Connection;
        /// <summary>
        /// Compiled model of the main tables, rebuilt on each Connect from the mappings in
        /// CreateModel.
        /// </summary>
        public DbCompiledModel Model;        
        /// <summary>
        /// Compiled separately from Model in Connect, from the mappings in CreateCatalogModel.
        /// </summary>
        public DbCompiledModel CatalogModel;
        UserSettingsManager userSettingsManager;
        DALRETRO.Domain.Internal.UserManager userManager;
        ILockDocumentManager lockDocumentManager;
        /// <summary>
        /// Stop signal for the ping loop. Being static, one value serves the ping threads of all
        /// instances: Connect clears it and any Disconnect sets it.
        /// </summary>
        static bool isExitPingThread = false;
        #region ===== Свойства =====
        /// <summary>
        /// Сервис шифрования
        /// </summary>
        public ICryptoService CryptoService { get; private set; }

        /// <summary>
        /// Строка подключения
        /// </summary>
        public static string ConnectionString { get; set; }

        /// <summary>
        /// Является ли база облачной
        /// </summary>
        public static bool IsCloudDb { get; set; }

        /// <summary>
        /// Версия структуры файла справочников
        /// </summary>
        public int CatalogsImageStructVersion { get; set; }

        /// <summary>
        /// Полный путь к файлу справочников
        /// </summary>
        public string CatalogsImageFullPath { get; set; }

        /// <summary>
        /// Строка подключения к файлу справочников
        /// </summary>
        public string CatalogsConnectionString
        {
            // Example: with CatalogsImageFullPath set to D:\cat.img the result is Data
            // Source=D:\cat.img; Pooling=False; Mode=ReadOnly, so the catalogs file is opened
            // read-only and without pooling.
            get { return "Data Source=" + this.CatalogsImageFullPath + "; Pooling=False; Mode=ReadOnly"; }
        }

        /// <summary>
        /// Обновляются ли справочники
        /// </summary>
        public bool IsCatalogsUpdating { get; set; }

        /// <summary>
        /// Сервис, проверяющий ограничения МНН
        /// </summary>
        public IRatesService RatesService { get; set; }

        /// <summary>
        /// Сервис, проверяющий ограничения ПП719
        /// </summary>
        public IMNRService MNRService { get; set; }

        /// <summary>
        /// Сервис, работающий с деревом кодов
        /// </summary>
        public ITreeService TreeService { get; set; }

        /// <summary>
        /// Фасад для работы со справочниками из CAT
        /// </summary>
        public ICatalogsFacade CatalogsFacade { get; set; }

        /// <summary>
        /// Менеджер настроек пользователя
        /// </summary>
        public UserSettingsManager UserSettingsManager 
        {
            get
            {
                // Created on first access and then reused, so every caller of this property gets
                // the same manager bound to this session.
                if (this.userSettingsManager == null)
                    this.userSettingsManager = new UserSettingsManager(this);
                return this.userSettingsManager;
            }
        }

        /// <summary>
        /// Справочники приложения
        /// </summary>
        public StaticCatalogs Catalogs { get; protected set; }

        /// <summary>
        /// Менеджер конфигурации пользовательских полей
        /// </summary>
        public DALRETRO.Domain.UserField.ConfigurationManager UserFieldConfigurationManager { get; protected set; }
        #endregion

        #region ===== Catalogs Repository =====
        public IProductCatalogRepository ProductCatalogRepository()
        {
            // Each call returns a new repository over a new unit of work; that unit is created
            // with true, whereas UnitOfWork() passes false.
            return new ProductCatalogRepository(new Internal.UnitOfWork(this, true));
        }
        #endregion

        #region ===== Конструктор =====

        public SessionManager(Guid languageId)
        {
            // Only the language is stored; no connection exists until Connect is called.
            this.languageId = languageId;
        }
        #endregion

        #region ===== Подключения/ Отключения =====

        /// <summary>
        /// Закрытие соединения
        /// </summary>
        public void Dispose()
        {
            // Dispose and Disconnect do the same work, so disposing after an explicit Disconnect
            // only sets the ping flag again.
            Disconnect();
        }

        /// <summary>
        /// Подключиться к БД
        /// </summary>
        /// <param name="fileUdl">UDL-Файл для подключения по конфигурационному файлу</param>
        /// <param name="cryptoService">Сервис шифрования</param>
        /// <returns></returns>
        public bool Connect(string fileUdl, ICryptoService cryptoService = null)
        {
            // Stored before anything else; it may be null, since the parameter defaults to null.
            CryptoService = cryptoService;
            // CreateConnection returns null when the UDL file yields no connection string; the
            // connection object is only created here, not opened.
            Connection = CreateConnection(fileUdl);

            #region ***Контекст БД***
            //Создать модели БД
            DbModelBuilder dbModelBuilder = new DbModelBuilder(DbModelBuilderVersion.V5_0_Net4);
            CreateModel(dbModelBuilder);
            // The provider info fixes the model to SqlClient with the 2008 manifest token, so the
            // model is built without contacting the server and the connection need not be open
            // yet.
            Model = dbModelBuilder.Build(new DbProviderInfo("System.Data.SqlClient", "2008")).Compile();
            #endregion

            #region ***Контекст справочников***
            DbModelBuilder dbCatalogModelBuilder = new DbModelBuilder(DbModelBuilderVersion.V5_0_Net4);
            CreateCatalogModel(dbCatalogModelBuilder);
            // Built the same way as Model but from the catalog mappings, giving a second,
            // independent compiled model.
            CatalogModel = dbCatalogModelBuilder.Build(new DbProviderInfo("System.Data.SqlClient", "2008")).Compile();
            #endregion
            
            // The connection opens only after both models compile, so a mapping error stops
            // Connect before any server session is made.
            Connection.Open();

            if (IsConnected)
            {
                // The flag is cleared before the thread starts; otherwise a flag left set by an
                // earlier Disconnect would make the new loop exit at once.
                isExitPingThread = false;
                // Таймер, поддерживающий соединение с сервером после его отключения.
                Thread th = new Thread(PingConnection) { Priority = ThreadPriority.Lowest, IsBackground = true };
                // A background thread at the lowest priority does not keep the process alive, and
                // it ends on its own once the flag is set or the connection is null or closed.
                th.Start();                
            }            

            // Runs whether or not the connection opened, using the connection string held by the
            // connection object.
            Configuration.ConfigureContainer(this.Connection.ConnectionString);

            return IsConnected;
        }


        /// <summary>
        /// Загрузить все справочники
        /// </summary>
        /// <returns></returns>
        public async Task LoadCatalogs(bool useCatCompatibility)
        {
            // When not connected nothing is loaded and Catalogs keeps its previous value, which is
            // null if loading never ran.
            if (this.IsConnected)
            {
                // A new StaticCatalogs replaces any earlier one on every call.
                Catalogs = new StaticCatalogs(this);

                await Catalogs.LoadCatalogs(this.languageId, useCatCompatibility);
                // The user field configuration is created only after the catalogs finish loading,
                // and UserFieldsHelper is initialized from it right after.
                this.UserFieldConfigurationManager = new UserField.ConfigurationManager(this);
                UserFieldsHelper.InitType(UserFieldConfigurationManager);
            }
        }
        /// <summary>
        /// Сервисы котировок, справочников ЦАТ и т.п.
        /// </summary>
        /// <param name="ratesService"></param>
        /// <param name="mnrService"></param>
        /// <param name="treeService"></param>
        /// <param name="catalogsFacade"></param>
        public void CreateCatServices(IRatesService ratesService, IMNRService mnrService,
            ITreeService treeService, ICatalogsFacade catalogsFacade)
        {
            // Only stores the references; nothing in this class calls these services.
            this.RatesService = ratesService;
            this.MNRService = mnrService;
            this.TreeService = treeService;
            this.CatalogsFacade = catalogsFacade;
        }

        /// <summary>
        /// Загрузить отложенные справочники
        /// </summary>
        /// <returns></returns>
        public async Task LoadCatalogsDeferred()
        {            
            // Catalogs must already have been set by LoadCatalogs; this method makes no check of
            // its own.
            await Catalogs.LoadCatalogsDeferred();
        }

        /// <summary>
        /// Закрыть соединение с БД
        /// </summary>
        public void Disconnect()
        {
            // The ping flag is set first, even when there is no connection, so a running ping loop
            // stops within about a second.
            isExitPingThread = true;
            if (Connection != null)
            {
                if (userManager != null)
                {
                    // Logout runs before the connection is closed, while Connection is still open.
                    userManager.Logout();
                    userManager = null;
                }

                Connection.Close();
                Connection.Dispose();
                Connection = null;
                userManager = null;
                // Clearing the static CurrenLanguage affects every instance, since the property is
                // shared.
                CurrenLanguage = null;
            }
        }

        /// <summary>
        /// Подключение к БД открыто
        /// </summary>
        public bool IsConnected
        {
            // True only for an existing connection in the Open state; a closed or broken
            // connection reads as not connected.
            get { return Connection != null && (Connection.State == ConnectionState.Open); }
        }

        /// <summary>
        /// Серверная машина
        /// </summary>
        public string Server
        {
            get
            {
                // Server and Database return an empty string rather than null when there is no
                // connection.
                if (Connection != null)
                {
                    return Connection.DataSource;
                }
                return "";
            }
        }

        /// <summary>
        /// База данных
        /// </summary>
        public string Database
        {
            get
            {
                if (Connection != null)
                {
                    return Connection.Database;
                }
                return "";
            }
        }

        /// <summary>
        /// Текущий язык
        /// </summary>
        public static Language CurrenLanguage { get; set; }

        #endregion

        #region ===== Менеджер пользователей =====

        /// <summary>
        /// Ссылка на менеджер пользователей
        /// </summary>
        public IUserManager UserManager
        {
            get
            {
                // Created on first access; Disconnect sets the field back to null, so the first
                // access after a disconnect builds a new manager.
                if ( userManager == null )
                    userManager = new DALRETRO.Domain.Internal.UserManager(this);
                return userManager; 
            }
        }

        /// <summary>
        /// Ссылка на менеджер блокировок
        /// </summary>
        public ILockDocumentManager LockDocumentManager
        {
            get
            {
                // Unlike the user manager, this one is not reset by Disconnect and is kept across
                // reconnects.
                if (lockDocumentManager == null)
                    lockDocumentManager = new DALRETRO.Domain.Internal.LockDocumentManager(this);
                return lockDocumentManager;
            }
        }
        #endregion

        #region ===== Создание юнитов =====
        public IUnitOfWork UnitOfWork()
        {
            // Each call returns a new unit of work over this session, created with false, unlike
            // the unit behind ProductCatalogRepository.
            return new DALRETRO.Domain.Internal.UnitOfWork(this, false);
        }        
        #endregion

        #region ===== Методы приватные =====

        /// <summary>
        /// Создание соединения с БД
        /// </summary>
        public static SqlConnection CreateConnection(string fileUdl, bool pooling = true, int conntectiontimeoutInSec = 300)
        {
            // When the static ConnectionString is set it seeds the builder and the UDL file is
            // ignored; otherwise the builder starts empty and is filled from the file.
            SqlConnectionStringBuilder builder = string.IsNullOrEmpty(ConnectionString) ? new SqlConnectionStringBuilder() : new SqlConnectionStringBuilder(ConnectionString);
            builder.ApplicationName = string.Format("Sector-DALRETRO");
            // The application name, the timeout (300 seconds by default) and multiple active
            // result sets are applied on both paths, so they override any values in
            // ConnectionString.
            builder.ConnectTimeout = conntectiontimeoutInSec;
            builder.MultipleActiveResultSets = true;
            // Pooling is only ever turned off here; with true the builder keeps its default or the
            // value from ConnectionString.
            if (!pooling)
                builder.Pooling = false;
            if (string.IsNullOrEmpty(ConnectionString))
            {
                // A missing UDL file throws FileNotFoundException with the path in the message.
                if (!File.Exists(fileUdl))
                    throw new System.IO.FileNotFoundException(String.Format("Не удалось найти файл подключения к базе: {0}", fileUdl));
                string connectString = "";
                using (StreamReader s = File.OpenText(fileUdl))
                {
                    // Up to three lines are read and the last one read is kept; a UDL file
                    // normally carries its connection string on the third line, after a header and
                    // a comment line, and a shorter file leaves its last line.
                    for (int i = 0; i < 3; i++)
                    {
                        if (!s.EndOfStream)
                            connectString = s.ReadLine();
                    }
                }

                // An empty result returns null instead of throwing.
                if (String.IsNullOrEmpty(connectString))
                    return null;

                // Example: Provider=SQLOLEDB.1;Integrated Security=SSPI;Initial Catalog=Stock;Data
                // Source=SRV sets IntegratedSecurity to true, InitialCatalog to Stock and
                // DataSource to SRV, while Provider falls to the default case and is ignored.
                string[] values = connectString.Split(';');
                string[][] dvalues = values.Select(p => p.Split('=')).ToArray();
                foreach (string[] item in dvalues)
                {
                    // Keys are compared exactly, so a key with a leading space or a different case
                    // is skipped.
                    switch (item[0])
                    {
                        case "Password":
                            builder.Password = item[1];
                            break;
                        case "User ID":
                            builder.UserID = item[1];
                            break;
                        case "Initial Catalog":
                            builder.InitialCatalog = item[1];
                            break;
                        case "Data Source":
                            builder.DataSource = item[1];
                            break;
                        case "Integrated Security":
                            // Only the value SSPI turns integrated security on; any other value
                            // sets it to false.
                            builder.IntegratedSecurity = item[1] == "SSPI";
                            break;
                        case "Persist Security Info":
                            // bool.Parse accepts True or False in any case and throws on other
                            // text, which fails the whole call.
                            bool v = bool.Parse(item[1]);
                            builder.PersistSecurityInfo = v;
                            break;
                        default:
                            break;
                    }
                }
            }
            return new SqlConnection(builder.ToString());
        }


        /// <summary>
        /// Метод, поддерживающий соединение с сервером со стороны клиента.
        /// </summary>
        private void PingConnection()
        {
            while (!isExitPingThread)
            {
                // Any exception in one cycle, such as a timeout or a lost connection, is swallowed
                // and the loop goes on to the next minute.
                try
                {
                    // The wait is sixty one-second sleeps instead of one long sleep, so the exit
                    // flag is checked each second and Disconnect stops the thread within about a
                    // second.
                    for (int i = 60000; i > 0; i -= 1000)
                    {
                        if (isExitPingThread)
                            return;
                        // Ждем секунду.
                        Thread.Sleep(1000);
                    }

                    // A null or closed connection ends the loop and the thread, even if the flag
                    // was never set.
                    if (Connection == null || Connection.State == ConnectionState.Closed)
                        break;

                    using (SqlCommand cmd = Connection.CreateCommand())
                    {
                        cmd.CommandTimeout = 300;
                        cmd.CommandType = CommandType.Text;
                        // The query returns the server process id of this session; the value is
                        // not used, only the round trip to the server matters.
                        cmd.CommandText = "select @@spid";

                        using (SqlDataReader r = cmd.ExecuteReader())
                        {
                            //ждем пока сервер нам что-то ответит
                            r.Read();
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Создание модели БД
        /// </summary>
        /// <param name="modelBuilder"></param>
        private static void CreateModel(DbModelBuilder modelBuilder)
        {
            // Each map added here becomes part of Model; an entity type missing from this list is
            // not part of Model.
            modelBuilder.Configurations.Add(new DocHeaderMap());
            modelBuilder.Configurations.Add(new FormatDtMap());
            modelBuilder.Configurations.Add(new GoodsTSMap());
            modelBuilder.Configurations.Add(new NomenclatureMap());
            modelBuilder.Configurations.Add(new PurchaseInvoiceMap());
            modelBuilder.Configurations.Add(new PurchaseInvoicePTMap());
            modelBuilder.Configurations.Add(new ExpenseInvoiceMap());
            modelBuilder.Configurations.Add(new FSReceiptMap());
            modelBuilder.Configurations.Add(new FSExpenseMap());
            modelBuilder.Configurations.Add(new CSReceiptMap());
            modelBuilder.Configurations.Add(new SpecificationMap());
            modelBuilder.Configurations.Add(new GridLayoutMap());
            modelBuilder.Configurations.Add(new SchemaNameMap());
            modelBuilder.Configurations.Add(new AccessMap());
            modelBuilder.Configurations.Add(new ActionLinkMap());
            modelBuilder.Configurations.Add(new ActionMap());
            modelBuilder.Configurations.Add(new ClassMap());
            modelBuilder.Configurations.Add(new LockDocumentMap());
            modelBuilder.Configurations.Add(new RoleLinkMap());
            modelBuilder.Configurations.Add(new RoleMap());
            modelBuilder.Configurations.Add(new SessionMap());
            modelBuilder.Configurations.Add(new UserMap());
            modelBuilder.Configurations.Add(new ProductMap());
            modelBuilder.Configurations.Add(new UserFieldSettingsMap());
            modelBuilder.Configurations.Add(new ExpressDTMap());
            modelBuilder.Configurations.Add(new GovermentResolutionsMap());
            modelBuilder.Configurations.Add(new RatesMap());
            modelBuilder.Configurations.Add(new RatesCountryINMap());
            modelBuilder.Configurations.Add(new MNRNormActMap());
            modelBuilder.Configurations.Add(new MNRDocumentMap());
            modelBuilder.Configurations.Add(new MNRDocsTnvedCodeMap());
            modelBuilder.Configurations.Add(new MNRTempProductMap());
            modelBuilder.Configurations.Add(new RateTempProductMap());
            modelBuilder.Configurations.Add(new UserSettingsMap());
            modelBuilder.Configurations.Add(new ReportTemplateMap());
            modelBuilder.Configurations.Add(new ReportParameterMap());

        }

        /// <summary>
        /// Создать модели для контекста справочников
        /// </summary>
        /// <param name="modelBuilder"></param>
        private static void CreateCatalogModel(DbModelBuilder modelBuilder)
        {
            // These mappings are kept apart from CreateModel and go only into CatalogModel.
            modelBuilder.Configurations.Add(new TempProductMap());
            modelBuilder.Configurations.Add(new ProductCatalogMap());
            modelBuilder.Configurations.Add(new SupplierMap());
            modelBuilder.Configurations.Add(new ManufacturerMap());
            modelBuilder.Configurations.Add(new ManufacturerNameMap());
            modelBuilder.Configurations.Add(new ManufacturerSynonymMap());
            modelBuilder.Configurations.Add(new DocumentCodeMap());
            modelBuilder.Configurations.Add(new DocumentCodeValueMap());
            modelBuilder.Configurations.Add(new DocumentsMap());
            modelBuilder.Configurations.Add(new ProductDocumentsMap());
            modelBuilder.Configurations.Add(new TempDocumentMap());
            modelBuilder.Configurations.Add(new TempProductIdsMap());
            modelBuilder.Configurations.Add(new NDSRateMap());
            modelBuilder.Configurations.Add(new FreeStoreMap());
            modelBuilder.Configurations.Add(new EnsTruIdentifierMap());
        }
        #endregion

        #region ===== Статические методы =====
        /// <summary>
        /// Проверка доступности удалённого хоста SQL Server
        /// </summary>
        /// <param name="dataSource">Строка вида 10.0.0.11 или 10.0.0.11\SQLEXPRESS</param>
        /// <param name="timeoutMs">Таймаут в мс</param>
        /// <returns></returns>
        public static bool IsRemoteSqlServerAccessible(string dataSource, int timeoutMs)
        {
            // Example: SRV\SQLEXPRESS gives host SRV; the instance name is dropped and the port
            // stays 1433 whatever the instance.
            string host = dataSource;
            int port = 1433;
            if (!string.IsNullOrEmpty(host) && host.IndexOf('\\') >= 0)
                host = host.Substring(0, host.IndexOf('\\'));
            
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    var result = client.BeginConnect(host, port, null, null);
                    // Waiting on the handle bounds the attempt by timeoutMs; if the wait runs out,
                    // false is returned without calling EndConnect.
                    bool success = result.AsyncWaitHandle.WaitOne(timeoutMs);
                    if (!success)
                    {
                        return false;
                    }
                    // EndConnect throws when the connection was refused or failed, and the catch
                    // turns that into false, as it also does for a null or invalid host passed to
                    // BeginConnect.
                    client.EndConnect(result);
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
        #endregion
    }
}
