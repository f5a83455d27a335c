/*
 * Forwards payment list and purchase order lookups to a PaymentDL through IPayment, returning its
 * results unchanged.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using System.Data;

namespace DALRETRO.BAL
{
  public  class PaymentBL
    {

        IPayment payment;
        public PaymentBL()
        {
            payment = new PaymentDL();
        }

        public PaymentList FillPaymentList(string SearchText, int BranchId)
        {
            return payment.FillPaymentList(SearchText, BranchId);
        }

        /// <summary>
        /// Returns a whole DataSet, which may hold several tables, rather than a single DataTable
        /// or entity.
        /// </summary>
        public DataSet FillPurchaseOrder(int PurchaseOrderId)
        {
            return payment.FillPurchaseOrder(PurchaseOrderId);
        }


    }
}
