using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Models.Documents
{
    public partial class GoodsTS
    {
        /// <summary>Gives every product the currency (as FormatDt does for its products).</summary>
        public void SetCurrencyOnProducts(Currency currencyValue)
        {
            foreach (var item in this.Items)
            {
                item.InvCurrency = currencyValue;
            }
        }
    }
}
