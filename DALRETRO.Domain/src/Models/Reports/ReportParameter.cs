/*
 * A report template's parameter row that stores its parameter type and sort order as ints for
 * persistence and exposes them as enums through unmapped wrappers. Assign overwrites the row from
 * another instance.
 */
namespace DALRETRO.Domain.Models.Reports
{
    #region using

    using DALRETRO.Domain.Enum;

    using System;
    using System.ComponentModel.DataAnnotations.Schema;

    #endregion

    public class ReportParameter : EntityBase
    {
        /// <summary>
        ///     Идентификатор шаблона
        /// </summary>
        public Guid TemplateID { get; set; }

        /// <summary>
        ///     Тип параметра (<see cref="ParameterType" />)
        /// </summary>
        public int Parameter { get; set; }

        /// <summary>
        /// Because this is not mapped, only the int in Parameter is stored, and the cast in either
        /// direction does no range check.
        /// </summary>
        [NotMapped]
        public ParameterType ParameterType
        {
            get { return (ParameterType)Parameter; }
            set { Parameter = (int)value; }
        }

        /// <summary>
        /// Название колонки
        /// </summary>
        public string UserField { get; set; }


        public int? SortIndex { get; set; }


        public int? SortOrderInt { get; set; }


        [NotMapped]
        public SortOrder SortOrder
        {
            // Reading this throws InvalidOperationException when SortOrderInt is null, so callers
            // must test SortOrderInt first.
            get { return (SortOrder)SortOrderInt.Value; }
            set { SortOrderInt = (int)value; }
        }

        public int ViewOrder { get; set; }

        /// <summary>
        ///     Шаблон отчета
        /// </summary>
        public ReportTemplate Template { get; set; }

        [NotMapped]
        public string Name { get; set; }

        /// <summary>
        /// Copies every mapped field plus the unmapped Name, ID included. Template is the same
        /// ReportTemplate object afterwards, not a clone.
        /// </summary>
        public void Assign(ReportParameter obj)
        {
            ID = obj.ID;
            TemplateID = obj.TemplateID;
            Parameter = obj.Parameter;
            UserField = obj.UserField;
            SortIndex = obj.SortIndex;
            SortOrderInt = obj.SortOrderInt;
            ViewOrder = obj.ViewOrder;
            Template = obj.Template;
            Name = obj.Name;
        }
    }
}
