/*
 * Holds the current license state for display and feature checks, and announces changes through
 * INotifyPropertyChanged. The setters of WorkplaceType, Workplace, LicenseType, BeginDate and
 * StopDate raise the event only when the value actually changes. Options raises it on every
 * assignment, and the remaining properties raise nothing. LicenseTypeStr, DisplayStopDate,
 * DaysLeft and DaysLeftStr are computed, and the LicenseType and StopDate setters announce them by
 * name. The feature flags are plain values that LicContext fills on each reload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Sector.Account;

namespace DALRETRO.Info;

    public class LicenseData : INotifyPropertyChanged
    {
        public string BIN { get; set; }

        public IProfile Profile { get; set; }

        public uint ID { get; set; }
        private WorkplaceType workplaceType;
        public WorkplaceType WorkplaceType 
        { get { return workplaceType; } set
            {
                if (workplaceType == value)
                {
                    return;
                }

                workplaceType = value;
                OnPropertyChanged();
            }
        }
        private int workplace;
        public int Workplace
        {
            get { return workplace; } 
            set
            {
                if (workplace == value)
                {
                    return;
                }
                workplace = value;
                OnPropertyChanged();
            }
        }
        private List<OptionInfo> options;
        public List<OptionInfo> Options
        {
            get { return options; }
            set
            {
                options = value;
                OnPropertyChanged();
            }
        }
        private LicenseType licenseType;
        public LicenseType LicenseType
        {
            get { return licenseType; }
            set
            {
                if (licenseType == value)
                {
                    return;
                }

                licenseType = value;
                OnPropertyChanged();
                OnPropertyChanged("LicenseTypeStr");
            }
        }
        public bool IsLicenseTypeNone => licenseType == LicenseType.None;
        public string LicenseTypeStr
        {
            get
            {
                // The date is checked before the type: a stop date of today or earlier shows the
                // no-license text, so a paid license that ended yesterday reads as none. Enum
                // values not listed return an empty string.
                if (StopDate.Date <= DateTime.Today)
                {
                    return "Нет лицензии";
                }
                switch (licenseType)
                {
                    case LicenseType.None:
                        return "Нет лицензии";
                    case LicenseType.Paid:
                        return "Платная";
                    case LicenseType.Free:
                        return "Бесплатная";
                    case LicenseType.Demo:
                        return "Демо";
                    case LicenseType.Advance:
                        return "Авансовая";
                    default:
                        return "";
                }
            }
        }

        private DateTime beginDate;
        public DateTime BeginDate
        {
            get { return beginDate; }
            set
            {
                if (beginDate == value)
                {
                    return;
                }
                beginDate = value;
                OnPropertyChanged();
            }
        }
        private DateTime stopDate;
        public DateTime StopDate
        { get { return stopDate; } set
            {
                if (stopDate == value)
                {
                    return;
                }

                stopDate = value;
                OnPropertyChanged();
                OnPropertyChanged("DisplayStopDate");
                OnPropertyChanged("DaysLeft");
                OnPropertyChanged("DaysLeftStr");
            }
        }

        public DateTime DisplayStopDate
        {
            get
            {
                // An advance license shows its begin date instead of its stop date; only the date
                // part is kept.
                if (licenseType == LicenseType.Advance)
                {
                    return beginDate.Date;
                }
                return stopDate.Date;

            }
        }

        /// <summary>
        /// Counts whole days from today: a display date ten days ahead gives 10, today gives 0, and
        /// a past date gives a negative number.
        /// </summary>
        public int DaysLeft => (DisplayStopDate - DateTime.Today).Days;

        public string DaysLeftStr
        {
            get
            {
                var days = DaysLeft;
                // Zero or a negative count shows a fixed text. Otherwise the number is followed by
                // the matching Russian word form, so 21 takes the first form.
                if (days <= 0) return "нет";
                var day = GetDeclension(days, "день", "дня", "дней");
                return $"{days} {day}";
            }
        }

        /// <summary>
        /// Chooses the Russian noun form. The number is reduced modulo 100, and 11 to 19 take the
        /// plural. Otherwise the last digit decides: 1 takes the nominative, 2 to 4 the genitive,
        /// anything else the plural. Examples: 112 reduces to 12 and gives the plural, and 34 gives
        /// the genitive.
        /// </summary>
        private static string GetDeclension(int number, string nominativ, string genetiv, string plural)
        {
            number = number % 100;
            if (number >= 11 && number <= 19)
            {
                return plural;
            }
            var i = number % 10;
            switch (i)
            {
                case 1:
                    return nominativ;
                case 2:
                case 3:
                case 4:
                    return genetiv;
                default:
                    return plural;
            }
        }


        /// <summary>
        /// Plain properties with no notifications. After a reload, listeners learn of new values
        /// only through LicContext.LicenseDataChanged.
        /// </summary>
        public bool IsAllowDALRETRO { get; set; }
        public bool IsAllowSTS { get; set; }
        public bool IsAllowTWEB { get; set; }
        public bool IsAllowSS { get; set; }
        public bool IsAllowCC { get; set; }
        public bool IsAllowCatSync { get; set; }
        public bool IsAllowCloud { get; set; }
        public bool IsAllowCloudNetworkEnsure { get; set; }
        public bool IsAllowSTZ { get; set; }
        public bool IsAllowEditSTZ { get; set; }

        public bool IsDemoCC { get; set; }

        #region Справочники таможни на учете/хранении товаров

        /// <summary>
        /// Доступ к справочнику таможни на учете/хранении товаров
        /// </summary>
        public bool IsAllowCustomsStore => true;

        #endregion

        #region Справочники ДТ-Экспресс

        /// <summary>
        /// Доступ к справочникам ДТ-экспресс, кроме ГДТ (IsAllowSTS)
        /// </summary>
        public bool IsAllowExpressDT => IsAllowSTS;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the name of the calling setter; computed properties are passed
        /// by name explicitly.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new(propertyName));
        }
    }
