using System;
using System.Globalization;
using System.Windows.Data;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Converters
{
    /// <summary>
    /// Значение ячейки импорта в редакторе-списке справочника: ячейка хранит текст, выбранный
    /// элемент справочника записывается в неё своим наименованием или кодом. Текст проходит без изменений.
    /// </summary>
    public abstract class CatalogItemToTextConverter<T> : IValueConverter where T : class
    {
        protected abstract string ToText(T item);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is T item ? ToText(item) : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is T item ? ToText(item) : value;
        }
    }

    /// <summary>Страна — наименование</summary>
    public class CountryToNameConverter : CatalogItemToTextConverter<Country>
    {
        protected override string ToText(Country item) => item.Name;
    }

    /// <summary>Валюта — наименование</summary>
    public class CurrencyToNameConverter : CatalogItemToTextConverter<Currency>
    {
        protected override string ToText(Currency item) => item.Name;
    }

    /// <summary>Единица измерения — наименование</summary>
    public class UnitToNameConverter : CatalogItemToTextConverter<IUnit>
    {
        protected override string ToText(IUnit item) => item.Name;
    }

    /// <summary>Единица измерения (обычная или ЕЭК) — наименование</summary>
    public class UnitCombinedToNameConverter : CatalogItemToTextConverter<IUnit>
    {
        protected override string ToText(IUnit item) => item.Name;
    }

    /// <summary>Вид упаковки — код</summary>
    public class PackingViewToCodeConverter : CatalogItemToTextConverter<PackingView>
    {
        protected override string ToText(PackingView item) => item.Code;
    }

    /// <summary>Преференция — код</summary>
    public class PreferenceToCodeConverter : CatalogItemToTextConverter<Preference>
    {
        protected override string ToText(Preference item) => item.Code;
    }

    /// <summary>Код представленного документа — код</summary>
    public class PresentedDocumentCodeConverter : CatalogItemToTextConverter<DocumentCode>
    {
        protected override string ToText(DocumentCode item) => item.Code;
    }

    /// <summary>Вид транспорта — отображаемое наименование</summary>
    public class TransportMarkToDisplayNameConverter : CatalogItemToTextConverter<TransportMark>
    {
        protected override string ToText(TransportMark item) => item.DisplayName;
    }

    /// <summary>Тип контейнера — код</summary>
    public class ContainerTypeToCodeConverter : CatalogItemToTextConverter<ContainerType>
    {
        protected override string ToText(ContainerType item) => item.Code;
    }
}
