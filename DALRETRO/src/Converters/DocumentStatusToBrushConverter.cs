/*
 * Maps a CostCalcDocumentStatus to a fixed brush for one-way bindings. Any other value, including
 * null or a value of another type, gets black, and converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using DALRETRO.Domain.Enum;

namespace DALRETRO.Converters
{
    /// <summary>
    /// Статус документа для расчета себестоимости — цвет его надписи: не проведен — красный,
    /// проведен (и в облаке) — зелёный, проведен с ошибками — оранжевый, удален — серый.
    /// </summary>
    public class DocumentStatusToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or a value that is not a status returns black here. A status value with no
            // case below reaches the default branch, which also returns black.
            if (!(value is CostCalcDocumentStatus status))
                return Brushes.Black;

            switch (status)
            {
                case CostCalcDocumentStatus.NotProcessed:
                    return Brushes.Red;
                case CostCalcDocumentStatus.Processed:
                // Processed and ProcessedCloud share green, so these two states look the same in
                // the list.
                case CostCalcDocumentStatus.ProcessedCloud:
                    return Brushes.Green;
                case CostCalcDocumentStatus.Debited:
                    return Brushes.Orange;
                case CostCalcDocumentStatus.Deleted:
                    return Brushes.Gray;
                default:
                    return Brushes.Black;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
