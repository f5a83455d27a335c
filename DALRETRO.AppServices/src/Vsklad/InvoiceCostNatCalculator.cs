using System;
using System.ComponentModel;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// Keeps the invoice cost in national currency of every product equal to its invoice cost
    /// at the declaration's contract currency rate, rounded to two decimals. A change of the rate
    /// recalculates all products between BeginCalc and EndCalc.
    /// </summary>
    public class InvoiceCostNatCalculator
    {
        private readonly Document document;

        public InvoiceCostNatCalculator(Document document)
        {
            this.document = document;
            document.PropertyChanged += Document_PropertyChanged;
            foreach (Product product in document.Products)
            {
                product.PropertyChanged += Product_PropertyChanged;
            }
        }

        public event EventHandler BeginCalc;

        public event EventHandler EndCalc;

        public void Calc()
        {
            foreach (Product product in document.Products)
            {
                Calc(product);
            }
        }

        private void Calc(Product product)
        {
            // Without a rate the value read from the declaration stays as it is.
            if (!document.ContractCurrencyRate.HasValue)
            {
                return;
            }
            product.InvoiceCostNat = product.InvoiceCost.HasValue
                ? Math.Round(product.InvoiceCost.Value * document.ContractCurrencyRate.Value, 2, MidpointRounding.AwayFromZero)
                : (decimal?)null;
        }

        private void Document_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "ContractCurrencyRate")
            {
                return;
            }
            BeginCalc?.Invoke(this, EventArgs.Empty);
            try
            {
                Calc();
            }
            finally
            {
                EndCalc?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Product_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "InvoiceCost")
            {
                Calc((Product)sender);
            }
        }
    }
}
