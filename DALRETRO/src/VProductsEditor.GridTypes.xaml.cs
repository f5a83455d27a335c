/*
 * Extends the product grid with three pieces of behaviour. A context-menu handler opens a custom
 * menu when the user right-clicks a disabled cell editor. A table view subclass withholds
 * mouse-move previews while column filtering is allowed and no row is focused. A grid subclass
 * notifies listeners just before a filter is applied and returns the filtered, sorted rows as
 * products.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;
using System.Data.SqlTypes;
using DevExpress.Xpf.Docking;
using System.Windows.Controls.Primitives;
using DALRETRO.Domain;
using System.Windows.Media.Animation;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid.LookUp;
using NCalc;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.Enum;
using DALRETRO.Infrastructure;
using System.Windows.Threading;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Data;

namespace DALRETRO
{
    /// <summary>
    /// Логика взаимодействия для VProductsEditor.xaml
    /// </summary>
    public partial class VProductsEditor : UserControl
    {
        class WarningTarget
        {
            public Product Product { get; set; }
            public GridColumn Column { get; set; }
            public int RowOrder { get; set; }
            public ParameterType ParameterType { get; set; }
        }
        /// <summary>
        /// Opens the cmOnDisabledCell resource menu for cells whose editor is disabled; in every
        /// other case it returns early without touching the event.
        /// </summary>
        private void InplaceEditorContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            EditGridCellData data = (sender as FrameworkElement).DataContext as EditGridCellData;
            if (data == null)
                return;
            TreeListView View = grid.View as TreeListView;
            if (View == null)
                return;
            // The row handle from the cell's RowTypeDescriptor, together with its column, locates
            // the rendered cell presenter and the CellEditor inside it.
            CellEditor editor = (View.GetCellElementByRowHandleAndColumn((data.Data as RowTypeDescriptor).RowHandle.Value, data.Column as GridColumn) as GridCellContentPresenter).Element as CellEditor;
            if (editor == null || editor.IsEnabled)
                return;

            var menuDisabled = this.FindResource("cmOnDisabledCell") as ContextMenu;
            if (menuDisabled != null)
            {
                // Anchoring to the clicked element with MousePoint placement makes the menu appear
                // at the pointer.
                menuDisabled.PlacementTarget = sender as UIElement;
                menuDisabled.Placement = PlacementMode.MousePoint;
                menuDisabled.IsOpen = true;
            }
        }
    }

    public class MyTableView : TableView
    {
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            // With filtering allowed and no focused row, the move never reaches the base
            // TableView.
            if(AllowColumnFiltering && FocusedRow == null)
            {
                return;
            }
            base.OnPreviewMouseMove(e);
        }
    }

    public class MyGridControl : GridControl
    {
        public event EventHandler BeforeApplyFilter;

        protected override void RaiseFilterChanged()
        {
            base.RaiseFilterChanged();
        }

        public List<Product> GetFilteredProducts()
        {
            // Rows come in the grid's current filter and sort order; Cast throws
            // InvalidCastException if any row is not a Product.
            return DataController.GetAllFilteredAndSortedRows().Cast<Product>().ToList();
        }

        protected override void ApplyFilter(CriteriaOperator op)
        {
            if(BeforeApplyFilter != null)
            {
                // Raised with null sender and arguments before base.ApplyFilter, so handlers act
                // before the new criteria take effect.
                BeforeApplyFilter(null, null);
            }
            base.ApplyFilter(op);
        }
    }
}
