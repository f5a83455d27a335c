/*
 * Edits one EnsTruIdentifier in a dialog: the constructor copies its identifier, name and comment
 * into three editors, OK checks the trimmed text and writes it back into the same object before
 * closing with DialogResult true, and Cancel closes with false. When eIdentifier is disabled,
 * Loaded moves focus to the name and shows a warning.
 */
using DevExpress.Xpf.Core;
using DALRETRO.AppServices;
using DALRETRO.Domain.Models.Catalogs;
using System.Windows;

namespace DALRETRO.Spr
{
    public partial class EditEnsTruIdentifierWindow : DXWindow
    {
        /// <summary>
        /// Decides the title and whether the uniqueness check runs even when the identifier is
        /// unchanged.
        /// </summary>
        private readonly bool isNew;
        private readonly EnsTruIdentifier ensTruIdentifier;

        public EditEnsTruIdentifierWindow(EnsTruIdentifier ensTruIdentifier, bool isNew)
        {
            this.InitializeComponent();

            this.ensTruIdentifier = ensTruIdentifier;
            this.isNew = isNew;
            this.Title = isNew ? "Справочник ЕНС ТРУ (новый)" : "Справочник ЕНС ТРУ (правка)";

            this.Bind(ensTruIdentifier);
        }

        private void Bind(EnsTruIdentifier ensTruIdentifier)
        {
            this.eIdentifier.Text = ensTruIdentifier.Identifier;
            this.eName.Text = ensTruIdentifier.Name;
            this.eComment.Text = ensTruIdentifier.Comment;
        }

        private void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.eIdentifier.IsEnabled)
            {
                this.eIdentifier.Focus();
            }
            else
            {
                this.eName.Focus();
                DXMessageBox.Show(this, "Идентификатор редактировать нельзя, т.к. он используется в проведенных документах.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Null editor text is treated as an empty string. The checks run in order: empty
        /// identifier, identifier over 255 characters, comment over 1000 characters; the name has
        /// no length limit.
        /// </summary>
        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            var identifier = this.eIdentifier.Text == null ? "" : this.eIdentifier.Text.Trim();
            var name = this.eName.Text == null ? "" : this.eName.Text.Trim();
            var comment = this.eComment.Text == null ? "" : this.eComment.Text.Trim();

            if (string.IsNullOrEmpty(identifier))
            {
                DXMessageBox.Show(this, "Введите идентификатор.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                this.eIdentifier.Focus();
                return;
            }

            if (identifier.Length > 255)
            {
                DXMessageBox.Show(this, "Идентификатор не может превышать 255 символов.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                this.eIdentifier.Focus();
                return;
            }

            if (comment.Length > 1000)
            {
                DXMessageBox.Show(this, "Описание товара не может превышать 1000 символов.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                this.eComment.Focus();
                return;
            }

            // An existing record whose identifier is unchanged skips the lookup, so it is not
            // reported as a duplicate of itself; a new record or a changed identifier is always
            // checked.
            if ((this.isNew || identifier != this.ensTruIdentifier.Identifier) && !Context.SessionManager.Catalogs.EnsTruIdentifierCatalog.IsUniqueIdentifier(identifier))
            {
                DXMessageBox.Show(this, "Данный идентификатор уже содержится в справочнике.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Warning);
                this.eIdentifier.Focus();
                return;
            }

            // The object is changed only after every check passes, so a failed check or Cancel
            // leaves it as it was.
            this.ensTruIdentifier.Identifier = identifier;
            this.ensTruIdentifier.Name = name.Trim();
            this.ensTruIdentifier.Comment = comment.Trim();
            // Setting DialogResult closes a window opened with ShowDialog and returns true to the
            // caller.
            this.DialogResult = true;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
