/*
 * Gives SumValidator the document's lines and the seven payments to check. Each payment is a pair:
 * how to read that payment from a line, and how to store that payment's status on a line.
 */
using System.Collections.Generic;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Vsklad;

namespace DALRETRO.AppServices.Vsklad
{
    /// <summary>
    /// Checks that the payments allocated to the positions add up to the payments of their
    /// goods item.
    /// </summary>
    public class PaymentsValidator : SumValidator
    {
        public PaymentsValidator(Document document) : base(document.Products)
        {
        }

        protected override IEnumerable<SumField> Fields
        {
            get
            {
                // Each value getter must stay paired with the status setter of the same payment,
                // or a check result would land on another payment's status.
                yield return new SumField { Value = p => p.PaymentSbor, SetStatus = (p, s) => p.PaymentSborStatus = s };
                yield return new SumField { Value = p => p.PaymentDuty, SetStatus = (p, s) => p.PaymentDutyStatus = s };
                yield return new SumField { Value = p => p.PaymentExcise, SetStatus = (p, s) => p.PaymentExciseStatus = s };
                yield return new SumField { Value = p => p.PaymentNDS, SetStatus = (p, s) => p.PaymentNDSStatus = s };
                yield return new SumField { Value = p => p.PaymentSafeDuty, SetStatus = (p, s) => p.PaymentSafeDutyStatus = s };
                yield return new SumField { Value = p => p.PaymentAntidemping, SetStatus = (p, s) => p.PaymentAntidempingStatus = s };
                yield return new SumField { Value = p => p.PaymentSpecial, SetStatus = (p, s) => p.PaymentSpecialStatus = s };
            }
        }
    }
}
