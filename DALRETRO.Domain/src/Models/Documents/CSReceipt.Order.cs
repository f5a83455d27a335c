namespace DALRETRO.Domain.Models.Documents
{
    /// <summary>
    /// The order number of the store the receipt is placed under (one of FreeStore.GetOrderNumbers).
    /// </summary>
    public partial class CSReceipt
    {
        private string orderNumber;

        public string OrderNumber
        {
            get { return orderNumber; }
            set
            {
                if (orderNumber == value) return;
                orderNumber = value;
                OnPropertyChanged("OrderNumber");
            }
        }
    }
}
