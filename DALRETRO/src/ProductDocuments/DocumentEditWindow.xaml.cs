/*
 * Edits a product document in a dialog whose editors are bound to a working copy instead of the
 * document itself. The constructor copies the passed document into tempDocument, binds each editor
 * to one of its properties and fills the icon, code and country choices. bOK_Click validates the
 * copy. For a stored document that the PDContext reports as attached and whose fields changed, it
 * first asks through DocumentSaveWarningWindow. It then copies the edits back, sets the state and
 * saves through the context. Cancel leaves the passed document untouched, and picking a code can
 * prefill the name.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using DevExpress.Xpf.Editors;
using DALRETRO.AppServices;
using DALRETRO.AppServices.PDServices;
using DALRETRO.CommonControls;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using DALRETRO.Helpers;
using Document = DALRETRO.Domain.Models.Document.Document;

namespace DALRETRO.ProductDocuments
{
    public partial class DocumentEditWindow
    {
        /// <summary>
        /// Session context used both to check whether the document is attached and to save it.
        /// </summary>
        private readonly PDContext context;
        private readonly Document document;
        /// <summary>
        /// Working copy that every editor binds to; the passed document changes only after OK
        /// passes validation, so Cancel discards all edits.
        /// </summary>
        private readonly Document tempDocument;

        public DocumentEditWindow(Document doc)
        {
            InitializeComponent();
            WindowHelper.SetSmallIcon(this);
            context = Context.GetPDContext();
            document = doc;
            tempDocument = new Document();
            // Copies the passed document's values into the working copy before any binding is
            // made, so the editors open showing its current data.
            tempDocument.Assign(doc);

            // Choices offered in the icon editor; DocumentIconType.None is not among them, and OK
            // rejects a document still set to None.
            var types = new List<DocumentIconType>
                            {
                                DocumentIconType.IconType1,
                                DocumentIconType.IconType2,
                                DocumentIconType.IconType3,
                                DocumentIconType.IconType4,
                                DocumentIconType.IconType5
                            };

            // Each binding names a property of tempDocument; the code and country editors also
            // receive their ordered catalog lists as choices.
            var bind = new Binding("DocumentIconType") { Source = tempDocument };
            eIcon.ItemsSource = types;
            eIcon.SetBinding(BaseEdit.EditValueProperty, bind);

            bind = new Binding("DocumentCode") { Source = tempDocument };
            eCode.ItemsSource = Context.SessionManager.Catalogs.DocumentCodeCatalog.GetAllOrdered();
            eCode.SetBinding(BaseEdit.EditValueProperty, bind);

            bind = new Binding("Number") { Source = tempDocument };
            eNumber.SetBinding(BaseEdit.EditValueProperty, bind);

            bind = new Binding("Name") { Source = tempDocument };
            eName.SetBinding(BaseEdit.EditValueProperty, bind);

            bind = new Binding("Date") { Source = tempDocument };
            eDate.SetBinding(BaseEdit.EditValueProperty, bind);

            bind = new Binding("StartDate") { Source = tempDocument };
            eStartDate.SetBinding(BaseEdit.EditValueProperty, bind);

            bind = new Binding("StopDate") { Source = tempDocument };
            eStopDate.SetBinding(BaseEdit.EditValueProperty, bind);

            bind = new Binding("IssueCountry") { Source = tempDocument };
            eCountryCode.ItemsSource = Context.SessionManager.Catalogs.Country.GetAllOrdered();
            eCountryCode.SetBinding(BaseEdit.EditValueProperty, bind);

            bind = new Binding("Comment") { Source = tempDocument };
            eComment.SetBinding(BaseEdit.EditValueProperty, bind);

            // A document in the Added state is being created; any other state means an existing
            // one is being edited.
            Title = doc.State == PersistentState.Added ? "Добавление документа" : "Правка документа";

            eCode.EditValueChanged += eCode_EditValueChanged;
        }

        private void bOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Checks run in the order icon, code, number, name; the first failure shows a warning,
            // focuses that editor and keeps the window open with nothing saved.
            if (tempDocument.DocumentIconType == DocumentIconType.None)
            {
                DevExpress.Xpf.Core.DXMessageBox.Show(this, "Выберите значок.", "Внимание!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                eIcon.Focus();
                return;
            }

            if (tempDocument.DocumentCode == null)
            {
                DevExpress.Xpf.Core.DXMessageBox.Show(this, "Введите код документа.", "Внимание!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                eCode.Focus();
                return;
            }

            if (string.IsNullOrWhiteSpace(tempDocument.Number))
            {
                DevExpress.Xpf.Core.DXMessageBox.Show(this, "Введите номер документа.", "Внимание!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                eNumber.Focus();
                return;
            }

            if (string.IsNullOrWhiteSpace(tempDocument.Name))
            {
                DevExpress.Xpf.Core.DXMessageBox.Show(this, "Введите наименование документа.", "Внимание!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                eName.Focus();
                return;
            }

            // The state is read before Assign, so the original value decides between Added and
            // Modified below, whatever Assign copies.
            var temp = document.State;

            // Only a document that is not new and is attached gets the warning; a new document is
            // saved without asking.
            if (temp != PersistentState.Added && context.IsAttachedDocument(document))
            {
                // The icon is not among the compared fields, so changing only the icon saves
                // without showing the warning.
                if (document.DocumentCode != tempDocument.DocumentCode
                    || document.Number != tempDocument.Number
                    || document.Name != tempDocument.Name
                    || document.StartDate != tempDocument.StartDate
                    || document.StopDate != tempDocument.StopDate
                    || document.Date != tempDocument.Date
                    || document.Comment != tempDocument.Comment
                    || document.IssueCountry != tempDocument.IssueCountry)
                {
                    Window window = new DocumentSaveWarningWindow();
                    window.Owner = this;
                    bool? answer = window.ShowDialog();

                    // Any answer but an explicit yes, including closing the warning, closes this
                    // window with false and leaves the document unchanged.
                    if (answer != true)
                    {
                        DialogResult = false;
                        return;
                    }
                }
            }

            document.Assign(tempDocument);

            if (temp == PersistentState.Added)
                document.State = PersistentState.Added;
            else
                document.State = PersistentState.Modified;

            // Runs after Assign and the state update, so the save sees the edited values and the
            // right state.
            context.SaveDocument(document);

            // Setting DialogResult closes the dialog and makes ShowDialog return true to the
            // caller.
            DialogResult = true;
        }

        private void bCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void e_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            FocusHelper.KeyDown(sender, e);
        }

        /// <summary>
        /// When the user setting allows it, picking a code overwrites the name with the code's name
        /// cut to 250 characters, so a 300-character name keeps its first 250. Clearing the code
        /// leaves the name as it is.
        /// </summary>
        private void eCode_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            var documentCode = e.NewValue as DocumentCode;
            if (documentCode != null && Context.SessionManager.UserSettingsManager.DocumentsSettings.CopyDocumentNameEnabled)
            {
                tempDocument.Name = documentCode.Name.Length > 250 ? documentCode.Name.Substring(0, 250) : documentCode.Name;
            }
        }
    }
}
