/*
 * Declares a disposable read contract: a payment list searched by text and branch, and a DataSet
 * for one purchase order.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;
    using System.Data;

    public interface IPayment : IDisposable
    {
        PaymentList FillPaymentList(string SearchText,int BranchId);

        DataSet FillPurchaseOrder(int PurchaseOrderId);
    }
}
