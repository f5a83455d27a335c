/*
 * A dialog that lists saved expression schemas for a document and lets the user apply or delete
 * one. Applying clears user-field errors on the document's items, installs the selected schema's
 * expressions and recalculates. It then validates the schema and closes with success whether or
 * not validation passed, so the caller reads IsValid and Msg to learn the outcome. Deleting asks
 * for confirmation and then reloads the list from the service.
 */
using DevExpress.Xpf.Core;
using DALRETRO.Domain.Expressions;
using DALRETRO.Domain.Models.Documents;
using DALRETRO.Domain.UserField;
using System.Linq;
using System.Windows;

namespace DALRETRO
{
    /// <summary>
    /// Логика взаимодействия для ExpressionSchemas.xaml
    /// </summary>
    public partial class ExpressionSchemas : DXWindow
    {
        private readonly IExpressionDocument document;

        public ExpressionSchemas(IExpressionDocument document)
        {
            InitializeComponent();
            this.document = document;
            lstSchemas.ItemsSource = AppServices.Context.GetExpressionSchemas();
        }
        public bool IsValid { get; set; }
        public string Msg { get; set; }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void bApply_Click(object sender, RoutedEventArgs e)
        {
            // Without a selected schema the button does nothing and the dialog stays open.
            if (!(lstSchemas.SelectedItem is AppServices.CalculateParametersServices.ExpressionSchema))
            {
                return;
            }
            // Error markers from earlier runs are cleared on every item before recalculating.
            UserFieldsHelper.ClearAllErrors(document.Items.Select(p => (object)p.UserFieldsObject).ToList());

            // The expressions are stored on the document before a calculator is obtained for it.
            // The calculator then gets the document's expression list and evaluates, and
            // OnExpressionListChanged follows so listeners see the new list.
            document.ExpressionsMap = (lstSchemas.SelectedItem as AppServices.CalculateParametersServices.ExpressionSchema).Expressions;
            var calc = AppServices.Context.GetProductCalculator(document);
            calc.SetExpressions(document.ExpressionList);
            calc.Evalute();
            document.OnExpressionListChanged();

            string msg;
            // Validation runs after the schema has been applied, so an invalid schema still
            // changes the document. Msg is empty on success and holds the validator's message
            // otherwise.
            if (AppServices.Context.ValidateSchema(lstSchemas.SelectedItem as AppServices.CalculateParametersServices.ExpressionSchema, out msg))
            {
                IsValid = true;
                Msg = "";
            }
            else
            {
                IsValid = false;
                Msg = msg;
            }

            DialogResult = true;
        }

        private void bDelete_Click(object sender, RoutedEventArgs e)
        {
            if (DXMessageBox.Show(this, "Вы действительно хотите удалить выбранную схему?", "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }

            AppServices.Context.DeleteExpressionSchema(lstSchemas.SelectedItem as AppServices.CalculateParametersServices.ExpressionSchema);

            // The list is reloaded from the service rather than edited in place, so it reflects
            // the state after deletion.
            lstSchemas.ItemsSource = AppServices.Context.GetExpressionSchemas();
        }
    }
}
