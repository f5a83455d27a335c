/*
 * Flattens a Currencies record and its CurrencyRates record into one object. The currency fields
 * become properties, and the rate fields are copied into a nested RatesObj held in the public rate
 * field.
 */
using System;
using CurrencyLibrary.Model;

namespace CurrencyLibrary.Core
{
    public class JoinedObjects
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Alpha3 { get; set; }
        public int OrderView { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsDetected { get; set; }

        public RatesObj rate;

        public JoinedObjects(Currencies curObj, CurrencyRates rateObj)
        {
            Id = curObj.ID;
            Code = curObj.Code;
            Alpha3 = curObj.Alpha3;
            // The .Value reads mean OrderView, IsEnabled and IsDeleted must be set on the source
            // record, or the constructor fails.
            OrderView = curObj.OrderView.Value;
            IsEnabled = curObj.IsEnabled.Value;
            IsDetected = curObj.IsDeleted.Value;

            // A null rateObj makes the RatesObj constructor throw on its first member access.
            rate = new RatesObj(rateObj);
        }

        public class RatesObj
        {
            public Guid Id { get; set; }
            public DateTime EventDate { get; set; }
            public Guid CurrencyForeignID { get; set; }
            public int ForeignQty { get; set; }
            public Guid CurrencyBaseId { get; set; }
            public decimal BaseQty { get; set; }
            public bool IsManual { get; set; }

            /// <summary>
            /// Copies each rate field one for one, so later changes to the source record are not
            /// reflected here.
            /// </summary>
            public RatesObj(CurrencyRates rate)
            {
                Id = rate.ID;
                EventDate = rate.EventDate;
                CurrencyForeignID = rate.CurrencyForeignID;
                ForeignQty = rate.ForeignQty;
                CurrencyBaseId = rate.CurrencyBaseID;
                BaseQty = rate.BaseQty;
                IsManual = rate.IsManual;
            }
        }
    }
}
