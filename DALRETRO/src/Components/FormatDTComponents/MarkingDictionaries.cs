using System.Collections.Generic;
using System.Linq;
using Cat.Desktop.SDK.Dtos;
using DALRETRO.AppServices;

namespace DALRETRO.Components.FormatDTComponents
{
    /// <summary>
    /// Код и наименование из классификатора для сведений о маркировке (графы 31.10, 31.13)
    /// </summary>
    public class MarkingDictionaryItem
    {
        public string Code { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Классификаторы, из которых выбираются коды сведений о маркировке
    /// </summary>
    public static class MarkingDictionaries
    {
        private static List<MarkingDictionaryItem> identificationKinds;

        /// <summary>
        /// Виды средств идентификации: классификатор типов маркировочных и идентификационных
        /// средств из образа справочников (действующие записи), читается один раз
        /// </summary>
        public static List<MarkingDictionaryItem> IdentificationKinds
        {
            get
            {
                if (identificationKinds == null)
                {
                    var facade = Context.SessionManager?.CatalogsFacade;
                    identificationKinds = facade == null
                        ? new List<MarkingDictionaryItem>()
                        : facade.GetAll<IdentificationMeansDto>().Result
                            .Where(d => d.EndDate == null || d.EndDate >= System.DateTime.Today)
                            .OrderBy(d => d.Code)
                            .Select(d => new MarkingDictionaryItem { Code = d.Code, Name = d.Name })
                            .ToList();
                }
                return identificationKinds;
            }
        }

        /// <summary>
        /// Уровни маркировки: образ справочников их не содержит, список пуст
        /// </summary>
        public static List<MarkingDictionaryItem> MarkingLevels { get; } = new List<MarkingDictionaryItem>();

        /// <summary>
        /// Способы нанесения средств идентификации: образ справочников их не содержит, список пуст
        /// </summary>
        public static List<MarkingDictionaryItem> IdentificationApplications { get; } = new List<MarkingDictionaryItem>();
    }
}
