/*
 * Provides a non-typable popup editor whose EditValue is a string of container size codes. Its
 * popup is a ContainerSizePopup, which reads the current value through GetContainerSize and writes
 * selections back through SetContainerSize. Parsing checks the string against the two bound
 * sources, LengthsSource and HeightWidthsSource. The tooltip shows the parsed size's Description.
 * It is recomputed whenever the value or either source changes, because parsing depends on all
 * three.
 */
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Infrastructure.Import.Validators;

namespace DALRETRO.CommonControls
{
    /// <summary>
    /// PopupBaseEdit с попапом выбора длины и высоты/ширины контейнера.
    /// </summary>
    public class VContainerSizeEdit : PopupBaseEdit
    {
        /// <summary>
        /// Changing the source re-runs the tooltip update, because the same code string may parse
        /// differently against a different catalog.
        /// </summary>
        public static readonly DependencyProperty LengthsSourceProperty = DependencyProperty.Register(
            "LengthsSource", typeof(IEnumerable), typeof(VContainerSizeEdit),
            new PropertyMetadata((d, e) => ((VContainerSizeEdit)d).UpdateToolTip()));

        public static readonly DependencyProperty HeightWidthsSourceProperty = DependencyProperty.Register(
            "HeightWidthsSource", typeof(IEnumerable), typeof(VContainerSizeEdit),
            new PropertyMetadata((d, e) => ((VContainerSizeEdit)d).UpdateToolTip()));

        public VContainerSizeEdit()
        {
            IsTextEditable = false;
            AllowNullInput = true;

            // Each popup opening builds the popup control from this factory, and the popup then
            // locates this editor as its owner.
            PopupContentTemplate = new ControlTemplate { VisualTree = new FrameworkElementFactory(typeof(ContainerSizePopup)) };
            EditValueChanged += (s, e) => UpdateToolTip();
        }

        public IEnumerable LengthsSource
        {
            get { return (IEnumerable)GetValue(LengthsSourceProperty); }
            set { SetValue(LengthsSourceProperty, value); }
        }

        public IEnumerable HeightWidthsSource
        {
            get { return (IEnumerable)GetValue(HeightWidthsSourceProperty); }
            set { SetValue(HeightWidthsSourceProperty, value); }
        }

        internal ContainerSize GetContainerSize()
        {
            var value = EditValue as string;
            // Returns null for a non-string, empty or whitespace value, or when either source is
            // unset, so callers must handle a missing size.
            if (string.IsNullOrWhiteSpace(value) || LengthsSource == null || HeightWidthsSource == null)
            {
                return null;
            }

            // Only ContainerLength and ContainerHeightWidth items from the sources are used; any
            // other item types are skipped by OfType.
            return ContainerSizeCodesValidator.Parse(value,
                LengthsSource.OfType<ContainerLength>(), HeightWidthsSource.OfType<ContainerHeightWidth>());
        }

        /// <summary>
        /// Both null clears the value, and both set stores the combined Codes string. A mixed pair
        /// intentionally changes nothing, so a half-finished popup selection never overwrites the
        /// stored size.
        /// </summary>
        internal void SetContainerSize(ContainerLength length, ContainerHeightWidth heightWidth)
        {
            if (length == null && heightWidth == null)
            {
                EditValue = null;
            }
            else if (length != null && heightWidth != null)
            {
                EditValue = new ContainerSize(length, heightWidth).Codes;
            }
        }

        private void UpdateToolTip()
        {
            // The tooltip becomes null whenever GetContainerSize returns null, so an empty or
            // unparsable value shows no tooltip.
            ToolTip = GetContainerSize()?.Description;
        }
    }
}
