/*
 * Describes a scheme whose SchemaName owns a collection of SchemaField column descriptions and
 * converts itself to and from XML through the Serializer helper. UserFieldSettings describes one
 * grid column and mirrors its enum type as an int. The XmlData string is rebuilt from the current
 * object on every read, and writing it replaces the fields, start row and tag from parsed XML.
 */
namespace DALRETRO.Domain.Models.Settings
{
    using AutoMapper;
    using DALRETRO.Core;
    using DALRETRO.Domain.Enum;
    using DALRETRO.Domain.Models.Reports;

    #region using

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Xml.Linq;
    using System.Xml.Serialization;

    #endregion

    /// <summary>
    /// One column of a scheme. Its SchemaName back reference carries XmlIgnore, which keeps
    /// serializers that honour that attribute from following a field back to its scheme.
    /// </summary>
    public class SchemaField : EntityBase
    {
        /// <summary>
        ///     Тип поля
        /// </summary>
        public ParameterType FieldType { get; set; }

        /// <summary>
        ///     Название в схеме
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Название в клиентской схеме
        /// </summary>
        public string UserFieldName { get; set; }

        /// <summary>
        ///     Тип колонки
        /// </summary>
        public ColumnTypeEnum ColumnType { get; set; }

        /// <summary>
        ///     Выражение
        /// </summary>
        public string Expression { get; set; }

        /// <summary>
        ///     Схешма
        /// </summary>
        [XmlIgnore]
        public SchemaName SchemaName { get; set; }
        /// <summary>
        /// Ключевое поле
        /// </summary>
        public bool IsKey { get; set; }

        /// <summary>
        /// Ширина
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Сортирывка
        /// </summary>
        public int Index { get; set; }
    }

    public class SchemaName : EntityBase
    {
        public SchemaName()
        {
            // Creating the collection here lets the XmlData setter clear and refill it without a
            // null check.
            SchemaFields = new ObservableCollection<SchemaField>();
        }

        [NotMapped]
        public string Tag { get; set; }

        [XmlIgnore]
        public string Name { get; set; }

        [NotMapped]
        public ICollection<SchemaField> SchemaFields { get; set; }

        [NotMapped]
        public int StartRowImportIndex { get; set; }

        /// <summary>
        /// Computed on each access by serializing the whole object, so the document always reflects
        /// the current state.
        /// </summary>
        [XmlIgnore]
        [NotMapped]
        public XDocument XMLDataDoc => Serializer.Serialize(this);

        [XmlIgnore]
        public string XmlData
        {
            // Every read serializes again, so repeated reads repeat that work.
            get { return XMLDataDoc.ToString(SaveOptions.None); }
            set
            {
                // Null or empty input leaves the current fields, start row and tag untouched
                // rather than clearing them.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                XDocument doc = XDocument.Parse(value);
                // Deserializing into a throwaway instance and copying back keeps this object's own
                // SchemaFields collection. Only SchemaFields, StartRowImportIndex and Tag are
                // taken over, so ID and Name stay as they were.
                var tmp = new SchemaName();
                Serializer.Deserialize(tmp, doc);
                SchemaFields.Clear();
                foreach (var field in tmp.SchemaFields)
                {
                    SchemaFields.Add(field);
                }

                StartRowImportIndex = tmp.StartRowImportIndex;
                Tag = tmp.Tag;
            }
        }
    }

    /// <summary>
    /// Информация о колонках
    /// </summary>
    public class UserFieldSettings : EntityBase
    {
        /// <summary>
        /// Название промежуточного поля
        /// </summary>
        public string FieldName { get; set; }
       
        /// <summary>
        /// Тип колонки грида
        /// </summary>
        public UserColumnType FieldType { get; set; }

        /// <summary>
        /// Int mirror of FieldType for storage. Any int is accepted and cast without a range check.
        /// </summary>
        public int FieldTypeMap
        {
            get
            {
                return (int) FieldType;
            }
            set
            {
                FieldType = (UserColumnType)value;
            }
        }
        
        /// <summary>
        /// Заголовок 
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Ширина
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Видимость
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Сортирывка
        /// </summary>
        public long OrderIndex { get; set; }
        /// <summary>
        /// Количество десятых
        /// </summary>
        public int MaxDecimalCount { get; set; }
    }
}
