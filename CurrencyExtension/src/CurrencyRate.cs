/*
 * A currency rate between a foreign and a base currency on a date, with quantities.
 */
using System;

namespace CurrencyExtension
{
    public class CurrencyRate
    {
        public DateTime EventDate;
        public string ForeignCode;
        public int ForeignQty;
        public string BaseCode;
        public double BaseQty;
        public bool IsManual;
    }
}
