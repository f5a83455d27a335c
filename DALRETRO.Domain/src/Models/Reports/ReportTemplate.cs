/*
 * A report template entity holding a name, comment, report type, creation and modification dates,
 * a standard flag and an observable list of parameters. Name, Comment, CreateDate and ModifyDate
 * raise PropertyChanged through the base class only when the value really changes. ReportTypeInt,
 * ReportType, IsStandard and Parameters change silently. Assign overwrites this instance from
 * another while keeping its own Parameters collection object.
 */
namespace DALRETRO.Domain.Models.Reports
{
    #region using

    using DALRETRO.Domain.Enum;

    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel.DataAnnotations.Schema;

    #endregion

    public class ReportTemplate : EntityBase
    {
        private string name;
        private string comment;
        private DateTime createDate;
        private DateTime? modifyDate;

        public ReportTemplate()
        {
            // Creating the collection here means Parameters is never null for a new template, so
            // Assign can clear it without a check.
            Parameters = new ObservableCollection<ReportParameter>();
        }

        /// <summary>
        ///     Название
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                // Returning on an equal value stops redundant PropertyChanged events, and the
                // other notifying setters use the same guard.
                if (name == value)
                {
                    return;
                }

                name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        ///     Комментарий
        /// </summary>
        public string Comment
        {
            get { return comment; }
            set
            {
                if (comment == value)
                {
                    return;
                }

                comment = value;
                OnPropertyChanged("Comment");
            }
        }

        /// <summary>
        ///     Тип отчета
        /// </summary>
        public int ReportTypeInt { get; set; }

        /// <summary>
        ///     Тип отчета
        /// </summary>
        [NotMapped]
        public ReportType ReportType
        {
            // This unmapped enum view over ReportTypeInt passes values outside the enum through
            // the cast unchanged.
            get { return (ReportType)ReportTypeInt; }
            set { ReportTypeInt = (int)value; }
        }

        /// <summary>
        ///     Дата создания
        /// </summary>
        public DateTime CreateDate
        {
            get { return createDate; }
            set
            {
                if (createDate == value)
                {
                    return;
                }

                createDate = value;
                OnPropertyChanged("CreateDate");
            }
        }

        /// <summary>
        ///     Дата изменения
        /// </summary>
        public DateTime? ModifyDate
        {
            get { return modifyDate; }
            set
            {
                if (modifyDate == value)
                {
                    return;
                }

                modifyDate = value;
                OnPropertyChanged("ModifyDate");
            }
        }

        /// <summary>
        ///     Является стандартным
        /// </summary>
        public bool IsStandard { get; set; }

        /// <summary>
        ///     Параметры
        /// </summary>
        public ObservableCollection<ReportParameter> Parameters { get; set; }

        /// <summary>
        /// Only values are copied: ID is overwritten as well, and the ReportParameter objects
        /// themselves end up shared with obj rather than cloned.
        /// </summary>
        public void Assign(ReportTemplate obj)
        {
            ID = obj.ID;
            Name = obj.Name;
            Comment = obj.Comment;
            ReportTypeInt = obj.ReportTypeInt;
            CreateDate = obj.CreateDate;
            ModifyDate = obj.ModifyDate;
            IsStandard = obj.IsStandard;
            // Clearing and refilling, instead of assigning obj.Parameters, keeps the same
            // ObservableCollection instance. Anyone observing it gets Reset and Add notifications
            // instead of being left on a detached collection.
            Parameters.Clear();
            foreach (var reportParameter in obj.Parameters)
            {
                Parameters.Add(reportParameter);
            }
        }
    }
}
