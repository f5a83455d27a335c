using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using DALRETRO.Common;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Authorize;
using DALRETRO.Domain.Models.Authorize.Rights;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Info;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// Фасад приложения: подключение к базе, пользователь, права и лицензия, блокировки,
    /// настройки, пути, версия и операции над документами.
    /// </summary>
    public static partial class Context
    {
        /// <summary>
        /// Имя файла подключения к базе, лежит рядом с программой
        /// </summary>
        public const string UdlFileName = "default.udl";

        #region ===== Сессия =====

        /// <summary>
        /// Сессия работы с базой данных
        /// </summary>
        public static SessionManager SessionManager { get; internal set; }

        /// <summary>
        /// Текущий пользователь (null до входа)
        /// </summary>
        public static User CurrentUser => SessionManager?.UserManager.CurrentUser;

        /// <summary>
        /// Подключение к базе по файлу default.udl рядом с программой.
        /// </summary>
        /// <param name="languageId">Язык справочников</param>
        /// <param name="exception">Ошибка подключения</param>
        /// <returns>true, если соединение открыто</returns>
        public static bool Connect(Guid languageId, out Exception exception)
        {
            exception = null;
            var session = new SessionManager(languageId);
            try
            {
                // Nothing in the program reads SessionManager.CryptoService; the session gets none.
                if (!session.Connect(Path.Combine(GetPath(), UdlFileName), null))
                {
                    session.Disconnect();
                    return false;
                }
            }
            catch (Exception ex)
            {
                exception = ex;
                // Disconnect also stops the ping thread of every session; without a connection
                // there is nothing to close.
                if (session.Connection != null)
                    session.Disconnect();
                return false;
            }

            SessionManager = session;
            gridLayoutManager = null;
            rights = null;
            return true;
        }

        /// <summary>
        /// Вход пользователя. Неизвестное имя или заблокированный пользователь дают исключение.
        /// </summary>
        public static bool Login(string userName, string password)
        {
            if (SessionManager == null || !SessionManager.IsConnected)
                throw new Exception("Нет подключения к базе данных");

            rights = null;
            return SessionManager.UserManager.Login(userName, password);
        }

        /// <summary>
        /// Выход пользователя (сессия закрывается, соединение остаётся)
        /// </summary>
        public static void Logout()
        {
            SessionManager?.UserManager.Logout();
        }

        /// <summary>
        /// Закрыть соединение с базой (сессия пользователя закрывается там же)
        /// </summary>
        public static void Disconnect()
        {
            SessionManager?.Disconnect();
        }

        /// <summary>
        /// Сервер базы данных
        /// </summary>
        public static string Server => SessionManager?.Server ?? "";

        /// <summary>
        /// База данных
        /// </summary>
        public static string Database => SessionManager?.Database ?? "";

        private static GridLayoutManager gridLayoutManager;

        /// <summary>
        /// Раскладки таблиц текущего пользователя
        /// </summary>
        public static GridLayoutManager GridLayoutManager => gridLayoutManager ??= new GridLayoutManager();

        #endregion

        #region ===== Права и лицензия =====

        /// <summary>
        /// Разрешено ли пользователю действие <paramref name="oper"/> над <paramref name="item"/>.
        /// Без лицензии программы не разрешено ничего; администратору разрешено всё;
        /// иначе действие должно быть дано одной из ролей пользователя.
        /// </summary>
        public static bool AllowLic(LicItem item, LicOper oper)
        {
            if (!LicContext.LicenseData.IsAllowDALRETRO)
                return false;

            var user = CurrentUser;
            if (user == null)
                return false;

            if (user.IsAdmin())
                return true;

            return GetUserRights(user).Contains(item + "." + oper);
        }

        private static Guid rightsUserId;
        private static HashSet<string> rights;

        /// <summary>
        /// Действия, данные ролям пользователя, в виде "Класс.Действие"; читаются один раз на пользователя
        /// </summary>
        private static HashSet<string> GetUserRights(User user)
        {
            if (rights != null && rightsUserId == user.ID)
                return rights;

            var roleIds = (user.RoleLinks ?? new List<RoleLink>()).Select(r => r.RoleID).ToList();
            using (var unitOfWork = SessionManager.UnitOfWork())
            {
                var actionIds = unitOfWork.GenericRepository<ActionLink>().GetAll(l => roleIds.Contains(l.RoleID)).Select(l => l.ActionID).ToList();
                var actions = unitOfWork.GenericRepository<DALRETRO.Domain.Models.Authorize.Rights.Action>().GetAll(a => actionIds.Contains(a.ID)).ToList();
                var classIds = actions.Select(a => a.ClassID).Distinct().ToList();
                var classes = unitOfWork.GenericRepository<Class>().GetAll(c => classIds.Contains(c.ID)).ToDictionary(c => c.ID, c => c.Name);

                rights = new HashSet<string>(actions.Where(a => classes.ContainsKey(a.ClassID)).Select(a => classes[a.ClassID] + "." + a.Name));
                rightsUserId = user.ID;
                return rights;
            }
        }

        /// <summary>
        /// Доступна ли возможность программы по лицензии
        /// </summary>
        public static bool AllowFeature(Feature feature)
        {
            switch (feature)
            {
                case Feature.STZ:
                    return LicContext.LicenseData.IsAllowSTZ;
                default:
                    return LicContext.LicenseData.IsAllowDALRETRO;
            }
        }

        /// <summary>
        /// Разрешено ли текущему пользователю редактировать справочники
        /// </summary>
        public static bool IsAllowEditSpr => CurrentUser != null && (CurrentUser.IsAdmin() || CurrentUser.IsAllowEditSpr);

        /// <summary>
        /// Ключ выдан для Киргизии. Данные лицензии не несут страны, поэтому ключ считается казахстанским.
        /// </summary>
        public static bool IsKeyKirgiz => false;

        /// <summary>
        /// Установлен ли модуль декларирования (файл программы в каталоге DSectorTS рядом с программой)
        /// </summary>
        public static bool DSectorTSInstalled()
        {
            return File.Exists(GetDSectorTSFileName());
        }

        /// <summary>
        /// Установлен ли модуль расчёта себестоимости
        /// </summary>
        /// <param name="checkLicense">Проверять ещё и лицензию модуля</param>
        public static bool CostCalcInstalled(bool checkLicense)
        {
            if (!File.Exists(GetCostCalcFileName()))
                return false;

            return !checkLicense || LicContext.LicenseData.IsAllowCC;
        }

        /// <summary>
        /// Нужно ли обновить программу запуска перед запуском модуля себестоимости: программы
        /// запуска нет в каталоге Диспетчера программ или она старше 2.0.21.
        /// </summary>
        public static bool NeedUpdateLauncherForRunCostCalc()
        {
            if (!GetLauncherPath(out string path))
                return true;
            var launcher = Path.Combine(path, LauncherFileName);
            if (!File.Exists(launcher))
                return true;

            var launcherVersion = AssemblyName.GetAssemblyName(launcher).Version;
            return launcherVersion < new Version(2, 0, 21);
        }

        /// <summary>
        /// The native key is tried first, then the Wow6432Node one. A path counts only when it is
        /// non-empty and the directory exists.
        /// </summary>
        public static bool GetLauncherPath(out string path)
        {
            path = null;
            var pathKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Sector\Utils\Updater", writable: false);
            if (pathKey is object)
                path = (string)pathKey.GetValue("InstallDir", null);
            if (string.IsNullOrEmpty(path))
            {
                pathKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Sector\Utils\Updater", writable: false);
                if (pathKey is object)
                    path = (string)pathKey.GetValue("InstallDir", null);
            }
            return !string.IsNullOrEmpty(path) && Directory.Exists(path);
        }

        /// <summary>
        /// Состояние пробного периода сведений о ТН ВЭД: "0" не начинался, "1" идёт, "2" закончился
        /// </summary>
        public static string GetTryDemoStatus()
        {
            return DbProperties.GetValue(TryDemoStatusProperty) ?? "0";
        }

        public static void SetTryDemoStatus(string status)
        {
            DbProperties.SetValue(TryDemoStatusProperty, status);
        }

        private const string TryDemoStatusProperty = "TryDemoTnvedInfo";
        private const string LauncherFileName = "Launcher.exe";

        #endregion

        #region ===== Блокировки =====

        /// <summary>
        /// Заблокирован ли документ другой сессией
        /// </summary>
        public static bool CheckIsLockingDocumet(DocHeader header, out string message, out string userName)
        {
            return SessionManager.LockDocumentManager.CheckIsLockingDocumet(header, out message, out userName);
        }

        /// <summary>
        /// Заблокировать документ текущей сессией
        /// </summary>
        public static bool LockDocument(DocHeader header)
        {
            return SessionManager.LockDocumentManager.LockDocument(header);
        }

        /// <summary>
        /// Снять блокировку текущей сессии
        /// </summary>
        public static bool UnlockDocument(DocHeader header)
        {
            if (header == null)
                return false;

            return SessionManager.LockDocumentManager.UnlockDocument(header);
        }

        #endregion

        #region ===== Программа, версия, пути =====

        /// <summary>
        /// Название программы
        /// </summary>
        public const string AppName = "DALRETRO";

        private static Assembly GetAssembly()
        {
            return Assembly.GetEntryAssembly() ?? typeof(Context).Assembly;
        }

        /// <summary>
        /// Версия программы
        /// </summary>
        public static string GetVersion()
        {
            return GetAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Версия справочников: версия структуры образа и номер синхронизации из имени файла образа
        /// </summary>
        public static int GetDatabaseVersion()
        {
            var path = SessionManager?.CatalogsImageFullPath;
            if (string.IsNullOrEmpty(path))
                return 0;

            return new Cat.Desktop.SDK.Services.CatalogImageInfo(path).SyncVersion;
        }

        /// <summary>
        /// Сборка отладочная или рабочая
        /// </summary>
        public static BuildType GetBuildType()
        {
#if DEBUG
            return BuildType.Debug;
#else
            return BuildType.Release;
#endif
        }

        /// <summary>
        /// Работает ли программа со справочниками из образа SQLite (синхронизация справочников)
        /// </summary>
        public static bool IsCatSyncEnabled()
        {
            return LicContext.LicenseData.IsAllowCatSync;
        }

        /// <summary>
        /// Версия структуры образа справочников SQLite: образа сессии, а пока он не выбран — та,
        /// что записана в базе (свойство SqliteDbStructVer); 0, если неизвестна
        /// </summary>
        public static int GetSqliteDbStructVersion()
        {
            if (SessionManager == null)
                return 0;

            if (SessionManager.CatalogsImageStructVersion > 0)
                return SessionManager.CatalogsImageStructVersion;

            int version;
            return SessionManager.IsConnected && int.TryParse(DbProperties.GetValue(SqliteDbStructVersionProperty), out version) ? version : 0;
        }

        private const string SqliteDbStructVersionProperty = "SqliteDbStructVer";

        /// <summary>
        /// Каталог программы
        /// </summary>
        public static string GetPath()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            return dir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? dir : dir + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Каталог данных программы пользователя
        /// </summary>
        public static string GetAppDataPath()
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppName);
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Каталог образов справочников
        /// </summary>
        public static string GetCatalogsPath()
        {
            var dir = Path.Combine(GetAppDataPath(), "Catalogs");
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Каталог резервных копий программы перед обновлением
        /// </summary>
        public static string GetBackupDirectory()
        {
            var dir = Path.Combine(GetAppDataPath(), "Backup");
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static string GetDSectorTSFileName() => Path.Combine(GetPath(), "DSectorTS", "DSectorTS.exe");

        private static string GetCostCalcFileName() => Path.Combine(GetPath(), "CostCalc", "CostCalc.exe");

        private static string updatesHistoryUrl;

        /// <summary>
        /// Адрес истории обновлений: настройка "UpdateApiHistoryUrl" конфигурации программы, иначе сервер обновлений
        /// </summary>
        public static string UpdatesHistoryUrl
        {
            get { return updatesHistoryUrl ?? (updatesHistoryUrl = System.Configuration.ConfigurationManager.AppSettings["UpdateApiHistoryUrl"] ?? Urls.UpdateApiHistoryUrl); }
            set { updatesHistoryUrl = value; }
        }

        /// <summary>
        /// Отметка о версии, для которой история обновлений уже показана
        /// </summary>
        private static string GetUpdatesHistoryShownFileName() => Path.Combine(GetAppDataPath(), "UpdatesHistory.version");

        /// <summary>
        /// История обновлений (HTML) с сервера обновлений
        /// </summary>
        public static Task<string> GetUpdatesHistoryHTML()
        {
            return Task.Run(() =>
            {
                string html;
                using (var client = new System.Net.WebClient { Encoding = Encoding.UTF8 })
                    html = client.DownloadString(UpdatesHistoryUrl);
                File.WriteAllText(GetUpdatesHistoryShownFileName(), GetVersion());
                return html;
            });
        }

        /// <summary>
        /// Показать ли историю обновлений: для этой версии она ещё не показывалась
        /// </summary>
        public static bool IsNeedShowUpdatesHistory()
        {
            var file = GetUpdatesHistoryShownFileName();
            return !File.Exists(file) || File.ReadAllText(file).Trim() != GetVersion();
        }

        /// <summary>
        /// Сообщения исключения и всех вложенных, по одному в строке
        /// </summary>
        public static string JoinExceptionMessage(Exception exception)
        {
            var messages = new List<string>();
            for (var ex = exception; ex != null; ex = ex.InnerException)
            {
                if (!messages.Contains(ex.Message))
                    messages.Add(ex.Message);
            }

            return string.Join(Environment.NewLine, messages);
        }

        #endregion
    }
}
