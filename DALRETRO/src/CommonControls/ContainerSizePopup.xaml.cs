/*
 * Supplies the popup content for VContainerSizeEdit: two combo boxes, one for container length and
 * one for height/width, plus Clear and OK buttons. On Loaded it finds the owning editor, fills
 * both combos from the owner's sources, and preselects the size parsed from the owner's current
 * value. After that, every combo change writes the pair back to the owner through
 * SetContainerSize. The owner changes only when both values or neither are chosen. The loading
 * flag keeps the initial preselection from being written back.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.CommonControls
{
    /// <summary>
    /// Попап VContainerSizeEdit: выбор длины и высоты/ширины контейнера.
    /// </summary>
    public partial class ContainerSizePopup
    {
        private VContainerSizeEdit owner;
        /// <summary>
        /// True only while Loaded assigns the initial values, so combo_EditValueChanged ignores the
        /// change events those assignments raise.
        /// </summary>
        private bool loading;

        public ContainerSizePopup()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // If no owner is found, the combos stay empty and every handler below does nothing,
            // because each one checks owner.
            owner = FindOwner();
            if (owner == null) return;

            loading = true;
            try
            {
                // Only items whose Code is exactly one character are offered; items with a null
                // code are dropped. If the owner's source is unset, the combo gets no items.
                comboLength.ItemsSource = owner.LengthsSource?.OfType<ContainerLength>()
                    .Where(c => c.Code != null && c.Code.Length == 1).ToList();
                comboHeightWidth.ItemsSource = owner.HeightWidthsSource?.OfType<ContainerHeightWidth>()
                    .Where(c => c.Code != null && c.Code.Length == 1).ToList();

                // This is null when the owner has no value or lacks either source, which leaves
                // both combos empty.
                var current = owner.GetContainerSize();
                comboLength.EditValue = current?.Length;
                comboHeightWidth.EditValue = current?.HeightWidth;
            }
            finally
            {
                loading = false;
            }

            RefreshOkButton();
        }

        // Кнопка ОК активна, когда выбраны оба значения или ни одного
        private void RefreshOkButton()
        {
            bOk.IsEnabled = (comboLength.EditValue == null) == (comboHeightWidth.EditValue == null);
        }

        private VContainerSizeEdit FindOwner()
        {
            // Tries the DevExpress attached owner links first; if they yield nothing, it walks up
            // the logical tree.
            var edit = (BaseEdit.GetOwnerEdit(this) as VContainerSizeEdit)
                ?? (PopupBaseEdit.GetPopupOwnerEdit(this) as VContainerSizeEdit);
            if (edit != null) return edit;

            DependencyObject current = LogicalTreeHelper.GetParent(this);
            for (; current != null && !(current is VContainerSizeEdit); current = LogicalTreeHelper.GetParent(current))
            {
                // поднимаемся по логическому дереву
            }

            // Returns null when the walk reaches the root without meeting a VContainerSizeEdit.
            return current as VContainerSizeEdit;
        }

        private void combo_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            if (loading || owner == null) return;

            RefreshOkButton();
            // A mixed selection, with one combo set and the other empty, leaves the owner's value
            // unchanged, because SetContainerSize acts only on both-set or both-null.
            owner.SetContainerSize(
                comboLength.EditValue as ContainerLength,
                comboHeightWidth.EditValue as ContainerHeightWidth);
        }

        private void bClear_Click(object sender, RoutedEventArgs e)
        {
            // With both combos set, the first assignment gives a mixed pair, so the owner is
            // untouched. The second gives two nulls, so SetContainerSize clears the owner's
            // EditValue.
            comboLength.EditValue = null;
            comboHeightWidth.EditValue = null;
        }

        private void bOk_Click(object sender, RoutedEventArgs e)
        {
            owner?.ClosePopup();
        }
    }
}
