/*
 * Keeps one shared LicenseData current from the account library's keys. Init sets up the proxy and
 * service addresses, UpdateLicense and ActivatePaymentLicense choose a key, and ReloadLicenseData
 * copies that key's profile into the shared object and raises LicenseDataChanged.
 * ReloadLicenseData resets the fields, connects, takes dates and license type from the profile and
 * its options, then sets each feature flag from a role check combined with the stop date.
 * StartLicenseTimer re-checks the key that LicenseData describes every five minutes and reloads
 * only when the expiry the service reports differs. Proxy settings are reloaded from storage
 * before most network steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DALRETRO.Infrastructure.Logger;
using ProxySettingsProvider;
using Sector.Account;
using Sector.Account.Clients;
using Sector.Account.Clients.Commands;
using Sector.Account.Models.Ticket;
namespace DALRETRO.Info;

public static class LicContext
    {
        #region Public methods
        
        /// <summary>
        /// Run this before other members use the service. The addresses are copied from Urls here,
        /// so a later Urls.SetBuildType does not change what the client library was given.
        /// </summary>
        public static void Init()
        {
            SetProxySectorClient();
            SectorClientBase.SetUris(Urls.LicensesApiUrl, Urls.LoginApiUrl);

            Key.CheckEvidence(typeof(LicContext));
        }

        /// <summary>
        /// Creates a new settings object and loads the saved settings on every call, so a changed
        /// proxy is used by the next network step without a restart.
        /// </summary>
        private static void SetProxySectorClient()
        {
            var proxySettingsManager = new ProxySettings();
            proxySettingsManager.LoadSettings();
            SectorClientBase.SetProxy(proxySettingsManager.GetProxy());
        }

        #endregion
        
        #region Public

        /// <summary>
        /// Always returns the same instance, created once with the class. Its properties change in
        /// place, so bindings to it stay valid across reloads.
        /// </summary>
        public static LicenseData LicenseData => licenseData;

        /// <summary>
        /// Raised at the end of each ReloadLicenseData that completes, including one whose
        /// connection failed. The sender and arguments are null, so handlers should read
        /// LicenseData instead.
        /// </summary>
        public static event EventHandler LicenseDataChanged;

        
        /// <summary>
        /// Returns null when no virtual key is listed; when there are several, only the first one
        /// is used.
        /// </summary>
        public static Key GetVirtualKey()
        {
            return Key.GetAll().FirstOrDefault(a => a.WorkplaceType == WorkplaceType.Virtual);
        }


        /// <summary>
        /// Requires a virtual key: with none, virtKey is null and the Activate call throws. If
        /// Activate throws, the reload is skipped and LicenseData keeps its previous contents.
        /// </summary>
        public static void ActivatePaymentLicense(string number)
        {
            SetProxySectorClient();
            var virtKey = GetVirtualKey();
            virtKey.Activate(number);
            ReloadLicenseData(virtKey);
        }

        /// <summary>
        /// The hardware key wins. The virtual key is tried only when there is no hardware key or
        /// the hardware key does not allow DALRETRO.
        /// </summary>
        public static void UpdateLicense()
        {
            SetProxySectorClient();
            var keys = Key.GetAll();
            if ((keys != null) && !keys.Any(a => a.WorkplaceType == WorkplaceType.HardwareKey))
            {
                // When the first list holds no hardware key, the list is fetched once more after
                // 200 ms, and that second list is used for every later step.
                Thread.Sleep(200);
                keys = Key.GetAll();
            }
            var hardKey = keys.FirstOrDefault(a => a.WorkplaceType == WorkplaceType.HardwareKey);

            if (hardKey != null)
            {
                try
                {
                    // A failed refresh is only logged. The finally block still loads whatever
                    // profile the key gives, so LicenseData describes the hardware key after this
                    // block.
                    hardKey.Refresh();
                }
                catch (Exception ex)
                {
                    FileLogger.GetLogger().LogException(ex, "");
                }
                finally
                {
                    ReloadLicenseData(hardKey);
                }
            }
            // licenseData now holds the hardware key's result, so IsAllowDALRETRO here refers to that
            // key.
            if (hardKey == null || !licenseData.IsAllowDALRETRO)
            {
                // Tried when there is no hardware key or the hardware key's result does not allow
                // DALRETRO. Its reload overwrites the hardware key's data with the virtual key's.
                var virtKey = keys.FirstOrDefault(a => a.WorkplaceType == WorkplaceType.Virtual);
                if (virtKey != null)
                {
                    try
                    {
                        virtKey.Refresh();
                    }
                    catch (Exception ex)
                    {
                        FileLogger.GetLogger().LogException(ex, "");
                    }
                    finally
                    {
                        ReloadLicenseData(virtKey);
                    }
                }
            }

            // When the virtual key also gave no usable license, the hardware key is loaded again,
            // so LicenseData describes it rather than the virtual key. Example: a hardware key
            // without DALRETRO plus an expired virtual key ends with the hardware key's data. The
            // same reload runs when the hardware key lacks DALRETRO and no virtual key exists.
            if (!licenseData.IsAllowDALRETRO && (licenseData.LicenseType == LicenseType.None) && (hardKey != null))
            {
                ReloadLicenseData(hardKey);
            }
        }
        
        /// <summary>
        /// UpdateLicense, ReloadLicenseData and the timer callback all read and write this one
        /// object. The timer fires on thread-pool threads, so updates can arrive off the UI thread.
        /// </summary>
        private static readonly LicenseData licenseData = new();
        /// <summary>
        /// The static field keeps the timer referenced so it goes on firing. It stays null until
        /// StartLicenseTimer runs.
        /// </summary>
        private static Timer _timer;


        /// <summary>
        /// Once the timer exists, further calls do nothing. The first check runs immediately and
        /// then every five minutes.
        /// </summary>
        public static void StartLicenseTimer()
        {
            if (_timer == null)
            {
                _timer = new Timer(CheckLicense, null, TimeSpan.Zero, TimeSpan.FromMinutes(5));
            }
        }

        /// <summary>
        /// Finds the key LicenseData was last loaded from: a virtual key by type alone, any other
        /// key by type and key id. When no key matches, nothing happens.
        /// </summary>
        private static void CheckLicense(Object state)
        {
            // Every exception from listing, refreshing or connecting is swallowed here, so a
            // failed check never escapes the timer callback and the next tick simply tries again.
            try
            {
                SetProxySectorClient();
                var keys = Sector.Account.Key.GetAll();
                Key key = null;
                if (licenseData.WorkplaceType == WorkplaceType.Virtual)
                {
                    key = keys.FirstOrDefault(k => k.WorkplaceType == WorkplaceType.Virtual);
                }
                else
                {
                    key = keys.FirstOrDefault(k => k.WorkplaceType == licenseData.WorkplaceType && k.KeyId == licenseData.ID);
                }

                if (key != null)
                {
                    // The stop date is read before the refresh, so it can be compared with the
                    // expiry the key reports afterwards.
                    var date = licenseData.StopDate;
                    try
                    {
                        // If the refresh throws, the finally block still connects and compares,
                        // and the exception then goes on to the outer catch.
                        key.Refresh();
                    }
                    finally
                    {
                        var profile = key.Connect();
                        // licenseData.StopDate can differ from the profile's expiry (a promo end
                        // date, or MinValue without DALRETRO), and any difference triggers a reload.
                        if (profile.ExpireDate != date)
                        {
                            ReloadLicenseData(key);
                        }
                    }
                }
            }
            catch
            {
                //тихонько игнорируем 
            }
        }

        /// <summary>
        /// Returns true when there is nothing to ensure: no active profile, or no cloud permission.
        /// Otherwise the service is asked about the workplace as a decimal string, for example 42
        /// becomes "42". Error or WorkplaceNotFound returns false and any other state returns true.
        /// Any exception is written to the console and returns false.
        /// </summary>
        public static bool EnsureCloudDbNetworkAccessible()
        {
            try
            {
                if  (LicenseData == null || LicenseData.Profile.ProfileState == TicketState.None || !LicenseData.IsAllowCloud)
                {
                    return true;
                }

                var state = Uitls.EnsureCloudDbNewtworkAccessible(LicenseData.Workplace.ToString());
                if (state is CloudDbNetworkAccessibleState.Error or CloudDbNetworkAccessibleState.WorkplaceNotFound)
                {
                    return false;
                }
                
            }
            catch (Exception ex)
            {
                Console.WriteLine("Ошибка выдачи доступа на облачную БД: " + ex.Message);
                return false;
            }

            return true;
        }

        
        
        /// <summary>
        /// The fields are cleared first. If Connect fails, the object is left holding only the
        /// key's type and id, and the Workplace check at the end then turns the type into None as
        /// well.
        /// </summary>
        public static void ReloadLicenseData(Key key)
        {
            licenseData.ID = 0;
            licenseData.Workplace = 0;
            licenseData.LicenseType = LicenseType.None;
            licenseData.WorkplaceType = WorkplaceType.None;
            licenseData.StopDate = DateTime.MinValue;
            licenseData.Options = new List<OptionInfo>();

            licenseData.WorkplaceType = key.WorkplaceType;
            licenseData.ID = key.KeyId;
            SetProxySectorClient();
            IProfile profile = null;
            try
            {
                // Connection errors are swallowed: profile stays null, and the whole block that
                // derives dates and flags is skipped.
                profile = key.Connect();
                licenseData.Profile = profile;
            }
            catch (Exception)
            {
            }
            if (profile != null && (profile.ProfileState != TicketState.None))
            {
                int number;
                // The workplace number arrives as text and is trimmed before parsing, so " 0042 "
                // gives 42, while empty or non-numeric text such as "A12" gives 0.
                if (string.IsNullOrEmpty(profile.Workplace.Number) || !int.TryParse(profile.Workplace.Number.Trim(), out number))
                {
                    number = 0;
                }
                licenseData.Workplace = number;
                licenseData.LicenseType = profile.LicenseType;
                licenseData.BeginDate = profile.BeginDate;
                licenseData.StopDate = profile.ExpireDate;
                licenseData.BIN = profile.BIN;
                

                if (profile.Options != null)
                {
                    foreach (var option in profile.Options)
                    {
                        var info = new OptionInfo
                        {
                            PacketId = option.PacketId,
                            PacketName = option.PacketName,
                            BeginDate = option.BeginDate,
                            EndDate = option.EndDate,
                            AdvanceDate = option.AdvanceDate


                        };
                        // A promo option that is still running replaces the profile's dates and
                        // makes the license a demo; an expired promo is ignored. Promo options are
                        // never added to Options, and when several promos are running the last one
                        // wins.
                        if (info.IsPromoExpertVed)
                        {
                            if (info.EndDate > DateTime.Today)
                            {
                                licenseData.BeginDate = info.BeginDate;
                                licenseData.StopDate = info.EndDate;
                                licenseData.LicenseType = LicenseType.Demo;
                            }
                        }
                        else
                        {
                            licenseData.Options.Add(info);
                        }
                    }
                }

                // The stop date must be later than the start of today: a stop date of today at
                // midnight gives false, and any later moment gives true.
                var allow = licenseData.StopDate > DateTime.Today;

               
                try
                {
                    // Each check demands a role and throws when the role is missing, so each flag
                    // is true only when the role is held and the date allows it. The check runs
                    // first on every line, so & and && behave the same here.
                    licenseData.IsAllowDALRETRO= CheckDALRETRO() & allow;
                }
                catch
                {
                    licenseData.IsAllowDALRETRO = false;
                }
                try
                {
                    licenseData.IsAllowSTS= CheckSTS() & allow;
                }
                catch
                {
                    licenseData.IsAllowSTS = false;
                }
                try
                {
                    licenseData.IsAllowTWEB= CheckTWEB() & allow;
                }
                catch
                {
                    licenseData.IsAllowTWEB = false;
                }
                try
                {
                    licenseData.IsAllowSS= CheckSS() & allow;
                }
                catch
                {
                    licenseData.IsAllowSS = false;
                }
                try
                {
                    licenseData.IsAllowCC = CheckCC() && allow;
                }
                catch
                {
                    licenseData.IsAllowCC = false;
                }
                try
                {
                    licenseData.IsAllowCatSync = CheckCatSync() & allow;
                }
                catch
                {
                    licenseData.IsAllowCatSync = false;
                }
                try
                {
                    licenseData.IsAllowCloud = CheckCloud() & allow;
                }
                catch
                {
                    licenseData.IsAllowCloud = false;
                }

                try
                {
                    licenseData.IsAllowCloudNetworkEnsure = CheckCloudNetworkEnsure() & allow;
                }
                catch
                {
                    licenseData.IsAllowCloudNetworkEnsure = false;
                }

                // Without DALRETRO the license counts as none, whatever the other flags say; those
                // flags are kept.
                if (!licenseData.IsAllowDALRETRO)
                {
                    licenseData.LicenseType = LicenseType.None;
                    licenseData.WorkplaceType = WorkplaceType.None;
                    licenseData.StopDate = DateTime.MinValue;
                }

                try
                {
                    // STZ and its edit right are set after the reset and without the date test.
                    // They depend only on the roles and keep their value even when DALRETRO is
                    // expired or missing.
                    licenseData.IsAllowSTZ = CheckSTZ();
                }
                catch
                {
                    licenseData.IsAllowSTZ = false;
                }
                try
                {
                    licenseData.IsAllowEditSTZ = CheckEditSTZ();
                }
                catch
                {
                    licenseData.IsAllowEditSTZ = false;
                }

                // Reached only when DALRETRO is already allowed, because LicenseType was reset
                // otherwise. A demo also grants CC, TWEB, SS and STS, but not cloud, catalog sync
                // or STZ.
                if (licenseData.LicenseType == LicenseType.Demo & allow)
                {
                    licenseData.IsAllowDALRETRO = true;
                    licenseData.IsAllowCC = true;
                    licenseData.IsAllowTWEB = true;
                    licenseData.IsAllowSS = true;
                    licenseData.IsAllowSTS = true;
                }
            }

            // Also reached when no active profile was obtained, since Workplace was reset to 0. A
            // workplace number that failed to parse has the same effect.
            if (licenseData.Workplace == 0)
            {
                licenseData.WorkplaceType = WorkplaceType.None;
            }

            LicenseDataChanged?.Invoke(null, null);
        }

        /// <summary>
        /// Each Check method follows the same pattern with a different role name.
        /// PrincipalPermission.Demand throws when the current principal lacks the role, the method
        /// returns true otherwise, and the caller turns the exception into false.
        /// </summary>
        private static bool CheckDALRETRO()
        {
            new System.Security.Permissions.PrincipalPermission(null, "DALRETRO").Demand();
            return true;
        }

        private static bool CheckSTS()
        {
            new System.Security.Permissions.PrincipalPermission(null, "STS").Demand();
            return true;
        }

        private static bool CheckTWEB()
        {
            new System.Security.Permissions.PrincipalPermission(null, "TWEB").Demand();
            return true;
        }
        private static bool CheckSS()
        {
            new System.Security.Permissions.PrincipalPermission(null, "SS").Demand();
            return true;
        }
        private static bool CheckCC()
        {
            new System.Security.Permissions.PrincipalPermission(null, "CC").Demand();
            return true;
        }
        private static bool CheckCatSync()
        {
            new System.Security.Permissions.PrincipalPermission(null, "CSNC").Demand();
            return true;
        }

        private static bool CheckCloud()
        {
            new System.Security.Permissions.PrincipalPermission(null, "CLD").Demand();
            return true;
        }
        private static bool CheckCloudNetworkEnsure()
        {
            new System.Security.Permissions.PrincipalPermission(null, "CLDNT").Demand();
            return true;
        }
        
        private static bool CheckSTZ()
        {
            new System.Security.Permissions.PrincipalPermission(null, "STZ").Demand();
            return true;
        }

        private static bool CheckEditSTZ()
        {
            new System.Security.Permissions.PrincipalPermission(null, "ESTZ").Demand();
            return true;
        }
        #endregion
    }
