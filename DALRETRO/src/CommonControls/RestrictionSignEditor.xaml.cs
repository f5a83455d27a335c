/*
 * Edits a restriction sign, which is a string of the letters В, Г, Л, Т, Ф and Э, through six
 * check boxes, one per letter. EditValue is either a Product, whose RestrictionSign is read and
 * written directly, or a grid cell, whose value goes through the owning GridControl. LoadValues
 * copies the string into the boxes on load and on every EditValue change. Any box the user toggles
 * rebuilds the string, writes it back and raises RestrictionSignChanged.
 */
using DevExpress.Xpf.Grid;
using DALRETRO.Domain.Models.Documents;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DALRETRO.CommonControls
{
    /// <summary>
    /// Interaction logic for RestrictionSignEditor.xaml
    /// </summary>
    public partial class RestrictionSignEditor : UserControl
    {
        /// <summary>
        /// Typed as object because it holds either a Product or an EditGridCellData.
        /// </summary>
        public static readonly DependencyProperty EditValueProperty;

        public RestrictionSignEditor()
        {
            InitializeComponent();
        }

        static RestrictionSignEditor()
        {
            FrameworkPropertyMetadata metadata = new FrameworkPropertyMetadata(
                new PropertyChangedCallback(EditValueChanged));


            EditValueProperty = DependencyProperty.Register("EditValue",
                typeof(object), typeof(RestrictionSignEditor), metadata);
        }

        private static void EditValueChanged(DependencyObject sender,
                                              DependencyPropertyChangedEventArgs e)
        {
            ((RestrictionSignEditor)sender).LoadValues();
        }

        public object EditValue
        {
            get { return GetValue(EditValueProperty); }
            set { SetValue(EditValueProperty, value); }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadValues();
        }

        private void LoadValues()
        {
            // Handlers are detached while the boxes are set, so that loading neither writes the
            // value back nor raises RestrictionSignChanged. Detaching first also stops repeated
            // loads from subscribing the handler twice, since removing a handler that is absent
            // does nothing.
            DoUnlink();

            this.chkV.IsChecked = this.CheckChar('В');
            this.chkG.IsChecked = this.CheckChar('Г');
            this.chkL.IsChecked = this.CheckChar('Л');
            this.chkT.IsChecked = this.CheckChar('Т');
            this.chkF.IsChecked = this.CheckChar('Ф');
            this.chkIE.IsChecked = this.CheckChar('Э');

            DoLink();
        }

        /// <summary>
        /// Reports whether the current sign contains c; for the sign "ВТ", only the В and Т boxes
        /// end up checked. A null sign, a non-string cell value or any other EditValue type gives
        /// false.
        /// </summary>
        private bool CheckChar(Char c)
        {
            if (this.EditValue is Product product)
            {
                if (product.RestrictionSign == null) return false;
                return product.RestrictionSign.Contains(c);
            }
            else if (this.EditValue is EditGridCellData gridCell)
            {
                // Reads the live value from the grid by row handle and column, rather than from
                // the cell data object.
                string value = (gridCell.View.Parent as GridControl).GetCellValue(gridCell.RowData.RowHandle.Value, (GridColumn)gridCell.Column) as string;
                if (value == null) return false;
                return value.Contains(c);
            }
            return false;
        }

        private void DoLink()
        {
            chkV.Checked += chk_Checked;
            chkV.Unchecked += chk_Checked;

            chkG.Checked += chk_Checked;
            chkG.Unchecked += chk_Checked;

            chkL.Checked += chk_Checked;
            chkL.Unchecked += chk_Checked;

            chkT.Checked += chk_Checked;
            chkT.Unchecked += chk_Checked;

            chkF.Checked += chk_Checked;
            chkF.Unchecked += chk_Checked;

            chkIE.Checked += chk_Checked;
            chkIE.Unchecked += chk_Checked;
        }

        private void DoUnlink()
        {
            chkV.Checked -= chk_Checked;
            chkV.Unchecked -= chk_Checked;

            chkG.Checked -= chk_Checked;
            chkG.Unchecked -= chk_Checked;

            chkL.Checked -= chk_Checked;
            chkL.Unchecked -= chk_Checked;

            chkT.Checked -= chk_Checked;
            chkT.Unchecked -= chk_Checked;

            chkF.Checked -= chk_Checked;
            chkF.Unchecked -= chk_Checked;

            chkIE.Checked -= chk_Checked;
            chkIE.Unchecked -= chk_Checked;
        }

        /// <summary>
        /// Handles both Checked and Unchecked for all six boxes. The string is rebuilt in a fixed
        /// order, whatever the click order, so checking Т and then В stores "ВТ". With no box
        /// checked it stores an empty string, not null.
        /// </summary>
        private void chk_Checked(object sender, RoutedEventArgs e)
        {
            string result = "";
            if (chkV.IsChecked == true) result += 'В';
            if (chkG.IsChecked == true) result += 'Г';
            if (chkL.IsChecked == true) result += 'Л';
            if (chkT.IsChecked == true) result += 'Т';
            if (chkF.IsChecked == true) result += 'Ф';
            if (chkIE.IsChecked == true) result += 'Э';

            if (this.EditValue is Product product)
            {
                ((Product)this.EditValue).RestrictionSign = result;
            }
            else if (this.EditValue is EditGridCellData gridCell)
            {
                (gridCell.View.Parent as GridControl).SetCellValue(gridCell.RowData.RowHandle.Value, (GridColumn)gridCell.Column, result);
            }

            // Raised even when EditValue is neither a Product nor a grid cell and so nothing was
            // written.
            if (this.RestrictionSignChanged != null) this.RestrictionSignChanged(this, new EventArgs());
        }

        public event EventHandler RestrictionSignChanged;
    }
}
