namespace DALRETRO.Domain.UserField
{
    #region

    using DALRETRO.Core;
    using DALRETRO.Domain.Enum;
    using DALRETRO.Domain.Models.Settings;
    using DALRETRO.Domain.Models.Vsklad;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Reflection.Emit;
    using System.Threading;
    using System.Xml.Linq;

    #endregion

    /// <summary>
    /// The user columns of goods lines (Settings.UserFieldSettings): builds a runtime type with one
    /// property per column that raises PropertyChanged from every setter, and converts its
    /// instances to and from XML. InitType runs once per session before any line is created.
    /// </summary>
    public static class UserFieldsHelper
    {
        private static Type userFieldsType;
        private static bool isInitialized;
        /// <summary>
        /// Public backing fields of the generated type, named "_" plus the column name; CopyData,
        /// GetXmlObject and LoadObjectFromXml work on these, not on the properties.
        /// </summary>
        private static FieldInfo[] fields;
        private static ConfigurationManager configurationManager;

        /// <summary>
        /// Динамический тип данных для хранения пользовательских колонок
        /// </summary>
        public static Type UserFieldsType { get { return userFieldsType; } }

        /// <summary>
        /// инициализирован ли тип данных
        /// </summary>
        public static bool IsInitialized { get { return isInitialized; } }

        /// <summary>
        /// Настройки пользовательских колонок
        /// </summary>
        public static ConfigurationManager ConfigurationManager { get { return configurationManager; } }

        private static List<UserFieldSettings> Settings
        {
            get { return configurationManager == null ? new List<UserFieldSettings>() : configurationManager.Settings; }
        }

        /// <summary>
        /// Создание типа данных
        /// </summary>
        public static void InitType(ConfigurationManager manager)
        {
            configurationManager = manager;
            userFieldsType = CreateType(Settings);
            fields = userFieldsType.GetFields(BindingFlags.Instance | BindingFlags.Public);
            isInitialized = true;
        }

        /// <summary>
        /// Создать объект
        /// </summary>
        public static object CreateObject()
        {
            if (!isInitialized)
            {
                throw new Exception("Тип данных не создан.");
            }

            object item = Activator.CreateInstance(userFieldsType);
            var notify = item as INotifyPropertyChanged;
            if (notify != null)
                notify.PropertyChanged += propChanged_PropertyChanged;
            return item;
        }

        private static void propChanged_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName))
            {
                return;
            }

            PropertyInfo pi = sender.GetType().GetProperty(e.PropertyName);
            // Only decimal columns are rounded, to the column's number of decimals.
            if (pi != null && pi.PropertyType == typeof(decimal?))
            {
                decimal? value = (decimal?)pi.GetValue(sender, null);
                UserFieldSettings userField = Settings.FirstOrDefault(f => f.FieldName == e.PropertyName);
                if (value != null && userField != null)
                {
                    decimal? val = value.Value.RoundNormalize(userField.MaxDecimalCount);
                    // Setting the rounded value raises PropertyChanged again; the second pass
                    // finds nothing left to round.
                    if (val != value)
                    {
                        pi.SetValue(sender, val, null);
                    }
                }
            }
        }

        /// <summary>
        /// Установить данные
        /// </summary>
        public static void SetData(object obj, string propertyName, object value)
        {
            PropertyInfo pi = userFieldsType.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);
            if (pi == null)
            {
                throw new Exception(string.Format("Не найдено свойство \"{0}\".", propertyName));
            }

            pi.SetValue(obj, value, null);
        }

        /// <summary>
        /// Получить данные; with returnNullAsZero an empty numeric column gives 0.
        /// </summary>
        public static object GetData(object obj, string propertyName, bool returnNullAsZero)
        {
            PropertyInfo pi = userFieldsType.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);
            if (pi == null)
            {
                return null;
            }

            object value = pi.GetValue(obj, null);
            if (value == null && returnNullAsZero)
            {
                if (pi.PropertyType == typeof(decimal?))
                    return 0m;
                if (pi.PropertyType == typeof(double?))
                    return 0d;
                if (pi.PropertyType == typeof(int?))
                    return 0;
            }

            return value;
        }

        /// <summary>
        /// Снять отметки об ошибках расчета с объектов перед новым расчетом. Ошибки формул
        /// собирает ProductCalculator.Errors, сами объекты пользовательских полей отметок не
        /// хранят, поэтому снимать на них нечего.
        /// </summary>
        public static void ClearAllErrors(List<object> objects)
        {
        }

        /// <summary>
        /// True when both objects hold the same value in the column.
        /// </summary>
        public static bool IsEqualUserField(object first, object second, string propertyName)
        {
            return Equals(GetData(first, propertyName, false), GetData(second, propertyName, false));
        }

        /// <summary>
        /// Скопировать значения из объекта
        /// </summary>
        public static void CopyData(object sourceObj, object targetObj)
        {
            // Copies raw fields, so the target raises no PropertyChanged and no rounding takes
            // place.
            foreach (FieldInfo fi in fields)
            {
                object val = fi.GetValue(sourceObj);
                fi.SetValue(targetObj, val);
            }
        }

        /// <summary>
        /// Получить XML(как строку) по объекту.
        /// </summary>
        public static string GetXmlObject(object obj)
        {
            XDocument doc = new XDocument();
            XElement root = new XElement("Root");
            root.Add(new XAttribute("Version", 1));
            doc.Add(root);

            foreach (FieldInfo fi in fields)
            {
                string value = Converter.ConvertToString(fi.GetValue(obj));
                // Field "_Weight" is written as element <Weight>.
                root.Add(new XElement(fi.Name.Substring(1), value));
            }

            return doc.ToString();
        }

        /// <summary>
        /// Загрузка объекта из строки
        /// </summary>
        public static void LoadObjectFromXml(object obj, string xml)
        {
            // An empty or null string leaves every field at its current value.
            if (string.IsNullOrEmpty(xml))
            {
                return;
            }

            XDocument doc = XDocument.Parse(xml);
            foreach (var elem in doc.Root.Elements())
            {
                // Elements of columns that no longer exist are skipped.
                FieldInfo fi = fields.FirstOrDefault(a => a.Name == "_" + elem.Name.LocalName);
                if (fi == null)
                    continue;

                object val = Converter.ConvertFromString(elem.Value, fi.FieldType);
                if (val is decimal)
                {
                    UserFieldSettings userField = Settings.FirstOrDefault(f => f.FieldName == elem.Name.LocalName);
                    if (userField != null)
                        val = ((decimal)val).RoundNormalize(userField.MaxDecimalCount);
                }

                fi.SetValue(obj, val);
            }
        }

        #region динамическое создание типа

        private static Type CreateType(List<UserFieldSettings> userFieldsSettings)
        {
            AssemblyName assemblyName = new AssemblyName("tmpAssembly");
            // Run-only access means the assembly lives only in memory for this AppDomain and can
            // never be saved.
            TypeBuilder tb = Thread.GetDomain().DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run).DefineDynamicModule("tmpModule").DefineType("UserFieldType", TypeAttributes.Public);

            //добавление событие и метода для оповещения об изменении свойства
            tb.AddInterfaceImplementation(typeof(INotifyPropertyChanged));
            // Backing delegate for the event; the add, remove and raise methods below all read and
            // write it.
            FieldBuilder propChangedField = tb.DefineField("PropertyChanged", typeof(PropertyChangedEventHandler), FieldAttributes.Private);
            EventBuilder eventBuilder = tb.DefineEvent("PropertyChanged", EventAttributes.None, typeof(PropertyChangedEventHandler));
            eventBuilder.SetAddOnMethod(VskladUserFieldsHelper.CreateAddRemoveMethod(tb, propChangedField, true));
            eventBuilder.SetRemoveOnMethod(VskladUserFieldsHelper.CreateAddRemoveMethod(tb, propChangedField, false));

            // Has to be defined before the properties, because every setter emits a call to it.
            MethodBuilder raisePropMethod = VskladUserFieldsHelper.CreateRaisePropertyChanged(tb, propChangedField);

            foreach (UserFieldSettings fieldSettings in userFieldsSettings)
            {
                Type fieldType;
                switch (fieldSettings.FieldType)
                {
                    case UserColumnType.Bool:
                        fieldType = typeof(bool);
                        break;
                    case UserColumnType.DateTime:
                        fieldType = typeof(DateTime?);
                        break;
                    case UserColumnType.Decimal:
                        fieldType = typeof(decimal?);
                        break;
                    case UserColumnType.Double:
                        fieldType = typeof(double?);
                        break;
                    case UserColumnType.Int:
                        fieldType = typeof(int?);
                        break;
                    case UserColumnType.String:
                        fieldType = typeof(string);
                        break;
                    default:
                        throw new Exception("Невозможно определить тип");
                }

                VskladUserFieldsHelper.WrapProperty(tb, fieldSettings.FieldName, fieldType, raisePropMethod);
            }

            return tb.CreateType();
        }

        #endregion
    }
}
