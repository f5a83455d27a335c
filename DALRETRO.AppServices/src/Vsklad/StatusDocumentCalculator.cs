/*
 * Turns the cost-calculation status of a document into a display label and raises PropertyChanged
 * for StatusName when that label changes. The constructor subscribes to the document's change
 * notifications, a change of the status recomputes the label, and Free removes that subscription.
 * The label stays null until CalcStatusName is first called or the status changes.
 */
using System.ComponentModel;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// Shows the cost-calculation status of a declaration as text and follows its changes until
    /// Free is called.
    /// </summary>
    public class StatusDocumentCalculator : INotifyPropertyChanged
    {
        private readonly Document document;
        private string statusName;

        public StatusDocumentCalculator(Document document)
        {
            this.document = document;
            // While subscribed, the document's event holds a reference to this object, so Free has
            // to be called to release it.
            document.PropertyChanged += Document_PropertyChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string StatusName
        {
            get { return statusName; }
            private set
            {
                // Setting the same label again raises no event, so bindings refresh only on a real
                // change.
                if (statusName == value) return;
                statusName = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("StatusName"));
            }
        }

        public void CalcStatusName()
        {
            switch (document.DocumentStatus)
            {
                case CostCalcDocumentStatus.Processed:
                    StatusName = "Проведен";
                    break;
                case CostCalcDocumentStatus.Debited:
                    StatusName = "Проведен с ошибками";
                    break;
                case CostCalcDocumentStatus.Deleted:
                    StatusName = "Удален";
                    break;
                case CostCalcDocumentStatus.ProcessedCloud:
                    StatusName = "Помещен в облако для расчетов";
                    break;
                // Any status without its own case falls to the not-processed label.
                default:
                    StatusName = "Не проведен";
                    break;
            }
        }

        public void Free()
        {
            document.PropertyChanged -= Document_PropertyChanged;
        }

        private void Document_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change reported under either status property name recomputes the label; changes of
            // other properties are ignored.
            if (e.PropertyName == "DocumentStatus" || e.PropertyName == "DocumentStatusInt")
            {
                CalcStatusName();
            }
        }
    }
}
