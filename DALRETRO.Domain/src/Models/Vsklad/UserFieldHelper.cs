/*
 * Builds at runtime a class whose properties match a list of user column descriptions, then
 * creates, reads, writes, copies and converts its instances to XML through reflection. InitType
 * must run first: it stores the settings, emits the class with CreateType and caches its public
 * instance fields. CreateObject throws before that, and methods that use the type or field cache
 * fail on nulls. Each generated setter writes an underscore-prefixed backing field and raises
 * PropertyChanged. The XML form is a Root element with Version 1 and one child per column.
 */
namespace DALRETRO.Domain.Models.Vsklad
{
    #region

    using DALRETRO.Core;
    using DALRETRO.Domain.Enum;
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
    /// Информация о товарных колонках
    /// </summary>
    public class UserFieldInfo
    {
        /// <summary>
        /// Название промежуточного поля
        /// </summary>
        public string FieldName { get; set; }
       
        /// <summary>
        /// Тип пользовательского поля
        /// </summary>
        public VskladUserFieldType FieldType { get; set; }
        
        /// <summary>
        /// Заголовок 
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Количество десятых
        /// </summary>
        public int MaxDecimalCount { get; set; }
    }

    /// <summary>
    /// Holds one generated type at a time, and InitType replaces the settings, type, field cache
    /// and initialized flag together.
    /// </summary>
    public class VskladUserFieldsHelper
    {
        private Type userFieldsType;
        private bool isInitialized;
        /// <summary>
        /// The generated type's public instance fields, cached once per InitType and used by
        /// CopyData, GetXmlObject and LoadObjectFromXml.
        /// </summary>
        private FieldInfo[] fields;
        private List<UserFieldInfo> userFieldsSettings;

        /// <summary>
        /// Динамический тип данных для хранения пользовательских колонок
        /// </summary>
        public Type UserFieldsType { get { return userFieldsType; } }

        /// <summary>
        /// инициализирован ли тип данных
        /// </summary>
        public bool IsInitialized { get { return isInitialized; } }

        /// <summary>
        /// Настройки для пользовательских колонок
        /// </summary>
        public List<UserFieldInfo> UserFieldSettings { get { return userFieldsSettings; } }
        
        /// <summary>
        /// Получение типа
        /// </summary>
        /// <param name="userFieldName"></param>
        /// <returns></returns>
        public Type GetUserFieldType(string userFieldName)
        {
            // An unknown name throws, and if two settings share a name the first one wins.
            UserFieldInfo userField = UserFieldSettings.FirstOrDefault(f => f.FieldName == userFieldName);
            if (userField == null)
            {
                throw new Exception(string.Format("Не найдено пользовательское поле \"{0}\".", userFieldName));
            }

            // Double maps to double and Decimal to decimal, matching how CreateType stores these
            // columns.
            switch (userField.FieldType)
            {
                // These are non-nullable types. For DateTime, Double, Decimal and Int the property
                // CreateType generates is the nullable form.
                case VskladUserFieldType.Bool:
                    return typeof(bool);
                case VskladUserFieldType.DateTime:
                    return typeof(DateTime);
                case VskladUserFieldType.Double:
                    return typeof(double);
                case VskladUserFieldType.Decimal:
                    return typeof(decimal);
                case VskladUserFieldType.Int:
                    return typeof(int);
                case VskladUserFieldType.String:
                    return typeof(string);
            }

            // Reached only for an enum value that the switch above does not list.
            throw new Exception(string.Format("Невозможно определить тип поля: \"{0}\".", userField.FieldName));
        }

        /// <summary>
        /// Создание типа данных
        /// </summary>
        /// <param name="userFields"></param>
        /// <returns></returns>
        public void InitType(List<UserFieldInfo> userFields)
        {
            // Each call emits a fresh type, and objects created before it keep the old type, which
            // no longer matches the new field cache. isInitialized is set last, so if CreateType
            // throws on an unknown column type, the flag keeps its previous value while the
            // settings are already replaced.
            userFieldsSettings = userFields;
            userFieldsType = CreateType(userFieldsSettings);
            // The PropertyChanged delegate field is private, so this picks up only the public
            // backing fields. Copying and XML conversion therefore never touch subscribers.
            fields = userFieldsType.GetFields(BindingFlags.Instance | BindingFlags.Public);
            isInitialized = true;
        }

        /// <summary>
        /// Создать объект
        /// </summary>
        /// <returns></returns>
        public object CreateObject()
        {
            if (!isInitialized)
            {
                throw new Exception("Тип данных не создан.");
            }

            // The emitted class declares no constructor, so the default parameterless one
            // TypeBuilder supplies is used. Only objects made here get the rounding handler, and
            // instances created any other way are not rounded on set.
            object item = Activator.CreateInstance(userFieldsType);
            (item as INotifyPropertyChanged).PropertyChanged += propChanged_PropertyChanged;
            return item;
        }

        private void propChanged_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Null or empty names, the all-properties-changed convention, are ignored.
            if (string.IsNullOrEmpty(e.PropertyName))
            {
                return;
            }

            PropertyInfo pi = sender.GetType().GetProperty(e.PropertyName);
            // Only decimal? properties are rounded, and every other type passes through unchanged.
            if (pi.PropertyType == typeof(decimal?))
            {
                decimal? value = (decimal?)pi.GetValue(sender, null);
                if (value != null)
                {
                    // Single throws if the settings hold no column, or more than one, with this
                    // name.
                    UserFieldInfo userField = UserFieldSettings.Single(f => f.FieldName == e.PropertyName);
                    decimal? val = value.Value.RoundNormalize(userField.MaxDecimalCount);
                    // Writing back goes through the setter, which raises PropertyChanged and
                    // re-enters this handler with the rounded value. This inequality check ends
                    // that second pass without another write, provided rounding an already rounded
                    // value returns it unchanged.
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
        /// <param name="obj"></param>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        public void SetData(object obj, string propertyName, object value)
        {
            // Goes through the property setter, so PropertyChanged fires and, for objects from
            // CreateObject, decimals are rounded. An unknown name throws, and a value of the wrong
            // type makes SetValue throw.
            PropertyInfo pi = userFieldsType.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);
            if (pi == null)
            {
                throw new Exception(string.Format("Не найдено свойство \"{0}\".", propertyName));
            }

            pi.SetValue(obj, value, null);
        }

        /// <summary>
        /// Получить данные
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="propertyName"></param>
        public object GetData(object obj, string propertyName)
        {
            // Unlike SetData, an unknown name returns null here, which a caller cannot tell apart
            // from a column whose value is null.
            PropertyInfo pi = userFieldsType.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);
            if (pi == null)
            {
                return null;
            }

            return pi.GetValue(obj, null);
        }

        /// <summary>
        /// Скопировать значения из объекта
        /// </summary>
        /// <param name="obj"></param>
        public void CopyData(object sourceObj, object targetObj)
        {
            // Copies backing fields directly, bypassing the setters, so no PropertyChanged is
            // raised and no rounding happens. Both objects must be instances of the type built by
            // the latest InitType.
            foreach (FieldInfo fi in fields)
            {
                object val = fi.GetValue(sourceObj);
                fi.SetValue(targetObj, val);
            }
        }

        /// <summary>
        /// Получить XML(как строку) по объекту.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public string GetXmlObject(object obj)
        {
            // For example, a String column Code and an Int column Qty give a Root element with
            // Version 1 and children Code and Qty, each holding text from
            // Converter.ConvertToString.
            XDocument doc = new XDocument();
            XElement root = new XElement("Root");
            XAttribute version = new XAttribute("Version", 1);
            root.Add(version);

            doc.Add(root);

            foreach (FieldInfo fi in fields)
            {
                string value = Converter.ConvertToString(fi.GetValue(obj));
                // Substring(1) strips the underscore WrapProperty puts on every backing field, so
                // element names equal column names.
                XElement el = new XElement(fi.Name.Substring(1), value);
                root.Add(el);
            }

            return doc.ToString();
        }

        /// <summary>
        /// Добавить таможенное поле
        /// </summary>
        /// <param name="userFields"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public string AddCaustomsUserField(string userFields, string name, string value)
        {
            XDocument doc = null;
            // Null or empty input starts a new document with the same Root and Version 1 that
            // GetXmlObject writes. Anything else must parse as XML, or Parse throws.
            if (string.IsNullOrEmpty(userFields))
            {
                //Создать новый и добавить тег
                doc = new XDocument();
                XElement root = new XElement("Root");
                XAttribute version = new XAttribute("Version", 1);
                root.Add(version);

                doc.Add(root);
            }
            else
            {
                doc = XDocument.Parse(userFields);
            }

            // Appends without checking for an existing element of that name, so two calls with one
            // name leave two elements. The name must also be a valid XML name, or creating the
            // element throws.
            doc.Root.Add(new XElement(name, value));
            return doc.ToString();
        }

        /// <summary>
        /// Загрузка объекта из строки
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public void LoadObjectFromXml(object obj, string xml)
        {
            // Null or empty XML leaves the object exactly as it is.
            if (string.IsNullOrEmpty(xml))
            {
                return;
            }

            XDocument doc = XDocument.Parse(xml);
            foreach (var elem in doc.Root.Elements())
            {
                // Elements are matched to backing fields by prepending the underscore. For
                // example, an element Code written by AddCaustomsUserField fills _Code if a column
                // Code exists. Unmatched elements are skipped, columns missing from the XML keep
                // their values, and for a repeated element the last one wins.
                FieldInfo fi = fields.FirstOrDefault(a => a.Name == "_" + elem.Name.LocalName);
                if (fi != null)
                {
                    // Fields are written directly here, so no PropertyChanged fires. The rounding
                    // the CreateObject handler would do is therefore repeated here for decimal
                    // columns.
                    if (fi.FieldType == typeof(decimal?))
                    {
                        // Strips the underscore to get back the column name, and every field in
                        // the cache has that underscore.
                        string userFieldName = fi.Name != null && fi.Name.Length > 0 ? fi.Name.Substring(1) : fi.Name;
                        decimal? val = (decimal?)Converter.ConvertFromString(elem.Value, fi.FieldType);
                        // Looked up before the null check, so even a null decimal value throws if
                        // the column is missing from the settings or listed twice.
                        UserFieldInfo userField = UserFieldSettings.Single(f => f.FieldName == userFieldName);
                        if (val != null)
                        {
                            val = val.Value.RoundNormalize(userField.MaxDecimalCount);
                        }

                        fi.SetValue(obj, val);
                    }
                    else
                    {
                        // Other columns, nullable ones included, are converted from the element
                        // text by Converter for the field's own type.
                        fi.SetValue(obj, Converter.ConvertFromString(elem.Value, fi.FieldType));
                    }
                }
            }
        }

        #region динамическое создание типа

        private Type CreateType(List<UserFieldInfo> userFieldsSettings)
        {
            // Every call defines a new run-only dynamic assembly named tmpAssembly. Such
            // assemblies cannot be unloaded, so each InitType adds one for the life of the
            // process.
            AssemblyName assemblyName = new AssemblyName("tmpAssembly");
            TypeBuilder tb = Thread.GetDomain().DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run).DefineDynamicModule("tmpModule").DefineType("UserFieldType", TypeAttributes.Public);

            //добавление событие и метода для оповещения об изменении свойства
            tb.AddInterfaceImplementation(typeof(INotifyPropertyChanged));
            // This private delegate field backs the event, and because it is private it stays out
            // of the public field cache.
            FieldBuilder propChangedField = tb.DefineField("PropertyChanged", typeof(PropertyChangedEventHandler), FieldAttributes.Private);
            EventBuilder eventBuilder = tb.DefineEvent("PropertyChanged", EventAttributes.None, typeof(PropertyChangedEventHandler));
            // A TypeBuilder gets no compiler-generated event code, so add and remove accessors
            // have to be emitted by hand.
            eventBuilder.SetAddOnMethod(CreateAddRemoveMethod(tb, propChangedField, true));
            eventBuilder.SetRemoveOnMethod(CreateAddRemoveMethod(tb, propChangedField, false));

            // Built before the properties, because every setter WrapProperty emits calls it.
            MethodBuilder raisePropMethod = CreateRaisePropertyChanged(tb, propChangedField);

            // For example, a Decimal column Price becomes a public field _Price of type decimal?
            // and a property Price. Bool stays plain bool and can never be empty, while String can
            // be null.
            foreach (UserFieldInfo fieldSettings in userFieldsSettings)
            {
                Type fieldType;
                switch (fieldSettings.FieldType)
                {
                    case VskladUserFieldType.Bool:
                        fieldType = typeof(bool);
                        break;
                    case VskladUserFieldType.DateTime:
                        fieldType = typeof(DateTime?);
                        break;
                    case VskladUserFieldType.Decimal:
                        fieldType = typeof(decimal?);
                        break;
                    case VskladUserFieldType.Double:
                        fieldType = typeof(double?);
                        break;
                    case VskladUserFieldType.Int:
                        fieldType = typeof(int?);
                        break;
                    case VskladUserFieldType.String:
                        fieldType = typeof(string);
                        break;
                    default:
                        // An unlisted enum value aborts building the whole type, and InitType then
                        // leaves isInitialized unchanged.
                        throw new Exception("Невозможно определить тип");
                }

                WrapProperty(tb, fieldSettings.FieldName, fieldType, raisePropMethod);
            }

            return tb.CreateType();
        }

        internal static void WrapProperty(TypeBuilder typeBuilder, string propertyName, Type propertyType, MethodBuilder raisePropertyChanged)
        {
            string fieldName = "_" + propertyName;
            // Public so that GetFields in InitType finds it. The underscore is what GetXmlObject
            // strips and LoadObjectFromXml adds.
            FieldBuilder field = typeBuilder.DefineField(fieldName, propertyType, FieldAttributes.Public);
            PropertyBuilder property = typeBuilder.DefineProperty(propertyName, PropertyAttributes.None, propertyType, new[] { propertyType });

            // The accessors are named with _get_value and _set_value suffixes and lack
            // SpecialName. They act as accessors only because SetGetMethod and SetSetMethod bind
            // them to the property below.
            MethodAttributes getSetAttr = MethodAttributes.Public | MethodAttributes.HideBySig;

            //getter
            MethodBuilder currGetPropMthdBldr = typeBuilder.DefineMethod(propertyName + "_get_value", getSetAttr, propertyType, Type.EmptyTypes);
            ILGenerator currGetIl = currGetPropMthdBldr.GetILGenerator();
            currGetIl.Emit(OpCodes.Ldarg_0);
            currGetIl.Emit(OpCodes.Ldfld, field);
            currGetIl.Emit(OpCodes.Ret);

            //setter
            MethodBuilder currSetPropMthdBldr = typeBuilder.DefineMethod(propertyName + "_set_value", getSetAttr, null, new[] { propertyType });
            ILGenerator currSetIl = currSetPropMthdBldr.GetILGenerator();

            // Stores the argument into the field, then calls RaisePropertyChanged with the
            // property name. There is no equality check, so setting the same value still notifies.
            currSetIl.Emit(OpCodes.Ldarg_0);
            currSetIl.Emit(OpCodes.Ldarg_1);
            currSetIl.Emit(OpCodes.Stfld, field);

            currSetIl.Emit(OpCodes.Ldarg_0);
            currSetIl.Emit(OpCodes.Ldstr, property.Name);
            currSetIl.EmitCall(OpCodes.Call, raisePropertyChanged, null);
            currSetIl.Emit(OpCodes.Ret);

            property.SetGetMethod(currGetPropMthdBldr);
            property.SetSetMethod(currSetPropMthdBldr);
        }

        internal static MethodBuilder CreateAddRemoveMethod(TypeBuilder typeBuilder, FieldBuilder eventField, bool isAdd)
        {
            string addremovemethodname = "remove_";
            string delegateMethodName = "Remove";
            if (isAdd)
            {
                addremovemethodname = "add_";
                delegateMethodName = "Combine";
            }

            // Define the "add_PropertyChanged" method.
            MethodBuilder addMethod = typeBuilder.DefineMethod(addremovemethodname + "PropertyChanged",
                                                               MethodAttributes.Public | MethodAttributes.SpecialName |
                                                               MethodAttributes.HideBySig |
                                                               MethodAttributes.Virtual |
                                                               MethodAttributes.Final
                                                               | MethodAttributes.VtableLayoutMask,
                                                               null,
                                                               new[] { typeof(PropertyChangedEventHandler) });
            // Synchronized makes the runtime hold a lock on the instance for each add or remove
            // call.
            MethodImplAttributes implFlags = MethodImplAttributes.Synchronized;
            addMethod.SetImplementationFlags(implFlags);

            ILGenerator ilGen = addMethod.GetILGenerator();
            // Computes field = (PropertyChangedEventHandler)Delegate.Combine(field, handler), or
            // Delegate.Remove for the remove accessor. Combining with a null field yields the
            // handler, and removing the last handler yields null.
            ilGen.Emit(OpCodes.Ldarg_0);
            ilGen.Emit(OpCodes.Ldarg_0);
            ilGen.Emit(OpCodes.Ldfld, eventField);
            ilGen.Emit(OpCodes.Ldarg_1);

            ilGen.EmitCall(OpCodes.Call, typeof(Delegate).GetMethod(delegateMethodName, new[] { typeof(Delegate), typeof(Delegate) }), null);
            ilGen.Emit(OpCodes.Castclass, typeof(PropertyChangedEventHandler));
            ilGen.Emit(OpCodes.Stfld, eventField);
            ilGen.Emit(OpCodes.Ret);

            // Marks the method as the implementation of the interface accessor, which is how a
            // subscription through INotifyPropertyChanged, as in CreateObject, reaches it.
            MethodInfo info = typeof(INotifyPropertyChanged).GetMethod(addremovemethodname + "PropertyChanged");
            typeBuilder.DefineMethodOverride(addMethod, info);

            return addMethod;
        }

        internal static MethodBuilder CreateRaisePropertyChanged(TypeBuilder typeBuilder, FieldBuilder eventField)
        {
            MethodBuilder raisePropertyChanged = typeBuilder.DefineMethod("RaisePropertyChanged", MethodAttributes.Family | MethodAttributes.Virtual, null, new[] { typeof(string) });

            ILGenerator ilGenRaise = raisePropertyChanged.GetILGenerator();
            Label eventNullLabel = ilGenRaise.DefineLabel();

            // If the delegate field is null there are no subscribers, and the method jumps
            // straight to return.
            ilGenRaise.Emit(OpCodes.Ldarg_0);
            ilGenRaise.Emit(OpCodes.Ldfld, eventField);
            ilGenRaise.Emit(OpCodes.Ldnull);
            ilGenRaise.Emit(OpCodes.Ceq);
            ilGenRaise.Emit(OpCodes.Brtrue, eventNullLabel);

            // Load "this"
            ilGenRaise.Emit(OpCodes.Ldarg_0);
            ilGenRaise.Emit(OpCodes.Ldfld, eventField);
            // Load the first argument ("this")
            ilGenRaise.Emit(OpCodes.Ldarg_0);
            // Load the property name
            ilGenRaise.Emit(OpCodes.Ldarg_1);
            // Invokes the stored delegate with this object as sender and new
            // PropertyChangedEventArgs built from the name argument.
            ilGenRaise.Emit(OpCodes.Newobj, typeof(PropertyChangedEventArgs).GetConstructor(new[] { typeof(string) }));
            ilGenRaise.EmitCall(OpCodes.Callvirt, typeof(PropertyChangedEventHandler).GetMethod("Invoke"), null);

            ilGenRaise.MarkLabel(eventNullLabel);
            ilGenRaise.Emit(OpCodes.Ret);

            return raisePropertyChanged;
        }

        #endregion
    }
}
