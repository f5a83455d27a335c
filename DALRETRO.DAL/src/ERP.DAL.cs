/*
 * Reads and writes make-models, notifications, payments, permits and per-user themes, each through
 * its own class. Each class creates a DALRETROEntities context in its constructor, uses that
 * context for every call and releases it in Dispose, so an instance must be disposed once the
 * caller is done with it. Write methods map a Core entity onto a table row, call SaveChanges and
 * turn any exception into a false result. Read methods filter in LINQ, project rows into Core
 * entity objects and materialise them with ToList or FirstOrDefault. Download methods build a
 * DataTable by round-tripping a list through JSON, and the payment print method runs two
 * parameterised SQL queries straight on the context's connection.
 */
namespace DALRETRO.DAL
{
    using System;
    using System.Collections.Generic;
    
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using DALRETRO.Core.Entity;
    using DALRETRO.Core.Repository;
    using DALRETRO.DAL.Entity;
    using System.Data.Common;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Transactions;
    using System.Data.Entity;

    /// <summary>
    /// Each instance holds one context for its whole life, so entities loaded by one call stay
    /// tracked and are reused by later calls on the same instance.
    /// </summary>
    public class MakeModelDL : IMakeModel, IDisposable
    {
        /// <summary>
        /// Set only in the constructor and disposed only through Dispose(true); every method below
        /// reads and writes through it.
        /// </summary>
        private DALRETROEntities _dbContext;
        public MakeModelDL()
        {
            _dbContext = new DALRETROEntities();
        }
        #region IDisposable
        /// <summary>
        /// Makes a second Dispose call a no-op, so the context is never disposed twice.
        /// </summary>
        private bool disposed = false;

        // Protected implementation of Dispose pattern. 
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // The context is released only when called with true; the flag is set on either
                // path, so a later call with true will not release it.
                if (disposing)
                {
                    _dbContext.Dispose();

                    // Dispose managed resources.
                }

                disposed = true;

            }
        }

        public void Dispose()
        {
            Dispose(true);

            // This object will be cleaned up by the Dispose method. 
            // Therefore, you should call GC.SupressFinalize to 
            // take this object off the finalization queue 
            // and prevent finalization code for this object 
            // from executing a second time.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region MakeModel
        /// <summary>
        /// Returns true only after SaveChanges has written the row; any exception, from mapping,
        /// the time-zone lookup or the database, is swallowed and gives false with no detail.
        /// MakeModelId and the update-audit fields are not copied from the input.
        /// </summary>
        public bool AddMakeModel(DALRETRO.Core.Entity.MakeModel _MakeModel)
        {
            try
            {
                // InsertedDateTime is the host's local clock converted into the "Central European
                // Standard Time" zone, so on a host running on UTC in winter, 10:00 is stored as
                // 11:00. If the host has no zone with that ID, the conversion throws and the
                // method returns false.
                tblMakeModel _MakeModelTbl = new tblMakeModel()
                {
                    MakeId = _MakeModel.MakeId,
                    ModelName = _MakeModel.ModelName,
                    Remark=_MakeModel.Remark,
                    IsActive = _MakeModel.IsActive,
                    BranchId = _MakeModel.BranchId,
                    UserId = _MakeModel.UserId,
                    InsertedDateTime = System.TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                };

                // Add only stages the row in the context; nothing reaches the database until
                // SaveChanges on the next line.
                _dbContext.tblMakeModels.Add(_MakeModelTbl);
                _dbContext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Loads the existing row and overwrites its editable fields and update-audit fields.
        /// UserId and InsertedDateTime are left as stored, so the creator data survives updates.
        /// </summary>
        public bool UpdateMakeModel(DALRETRO.Core.Entity.MakeModel _MakeModel)
        {
            try
            {
                // Find checks the context's tracked entities first and then the database, and
                // gives null when no row has this key. The next assignment then throws, the catch
                // turns that into false, and nothing is saved.
                tblMakeModel _MakeModelTbl = _dbContext.tblMakeModels.Find(_MakeModel.MakeModelId);
                _MakeModelTbl.MakeId = _MakeModel.MakeId;
                _MakeModelTbl.ModelName = _MakeModel.ModelName;
                _MakeModelTbl.Remark = _MakeModel.Remark;
                _MakeModelTbl.BranchId = _MakeModel.BranchId;
                _MakeModelTbl.IsActive = _MakeModel.IsActive;
                _MakeModelTbl.UpdateUserId = _MakeModel.UpdateUserId;
                // Same Central European conversion as on insert, so insert and update stamps use
                // the same zone.
                _MakeModelTbl.LastUpdateDateTime = System.TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// The projection runs in the database and fills only id, make, name, flag, branch and
        /// remark; audit fields and MakeName keep their defaults. Gives null when no row has the
        /// id.
        /// </summary>
        public DALRETRO.Core.Entity.MakeModel GetMakeModel(int MakeModelId)
        {
            return _dbContext.tblMakeModels.Where(x => x.MakeModelId == MakeModelId)
            .Select(i => new DALRETRO.Core.Entity.MakeModel
            {
                MakeModelId = i.MakeModelId,
                MakeId = i.MakeId ,
                ModelName = i.ModelName,
                IsActive = i.IsActive,
                BranchId = i.BranchId,
                Remark=i.Remark
            }).FirstOrDefault();
        }

        /// <summary>
        /// A MakeModelId of 0 means the name is checked for a new record, so every row in the
        /// branch counts. Any other id excludes that row, so a record can keep its own name when
        /// edited. Matching trims and lower-cases both sides, so "  Golf " and "golf" in the same
        /// branch clash, while the same name in another branch does not.
        /// </summary>
        public bool IsUniqueMakeModel(string ModelName, int MakeModelId, int BranchId)
        {
            var UniqueRecord = 0;
            if (MakeModelId == 0)
            {
                UniqueRecord = _dbContext.tblMakeModels.Where(x => (x.BranchId == BranchId && x.ModelName.Trim().ToLower() == ModelName.Trim().ToLower())).Count();
                if (UniqueRecord == 0)
                {
                    return true;
                }
            }
            else
            {
                UniqueRecord = _dbContext.tblMakeModels.Where(x =>(x.BranchId == BranchId && x.MakeModelId != MakeModelId && x.ModelName.Trim().ToLower() == ModelName.Trim().ToLower())).Count();
                if (UniqueRecord == 0)
                {
                    return true;
                }
            }
            // Reached only when at least one other row in the branch already has the name.
            return false;
        }

        /// <summary>
        /// When Find gives null, Remove throws on the null argument and the method returns false. A
        /// database refusal raised by SaveChanges, such as a row still referenced elsewhere, also
        /// comes back as false.
        /// </summary>
        public bool DeleteMakeModel(int MakeModelId)
        {
            try
            {
                tblMakeModel _MakeModelTbl = _dbContext.tblMakeModels.Find(MakeModelId);
                _dbContext.tblMakeModels.Remove(_MakeModelTbl);
                _dbContext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Lists the models of one branch whose name contains the text, with the make's name,
        /// sorted by make and then model.
        /// </summary>
        public DALRETRO.Core.Entity.MakeModelList GetMakeModelList(String SearchText, int BranchId)
        {
            var MakeModelList = new DALRETRO.Core.Entity.MakeModelList();
            // The group join with DefaultIfEmpty is a left join, so a model whose make row is
            // missing is still listed, with a null MakeName. Contains becomes a LIKE match, so an
            // empty SearchText matches every model in the branch.
            MakeModelList.MakeModelLists = (from i in _dbContext.tblMakeModels
                                            join m in _dbContext.tblMakes on i.MakeId equals m.MakeId into ms
                                            from m in ms.DefaultIfEmpty()
                                            where i.BranchId == BranchId && i.ModelName.Contains(SearchText)
                                            select new DALRETRO.Core.Entity.MakeModel
                                            {
                                                MakeModelId = i.MakeModelId,
                                                MakeId = i.MakeId,
                                                ModelName = i.ModelName,
                                                Remark = i.Remark,
                                                IsActive = i.IsActive,
                                                BranchId = i.BranchId,
                                                MakeName = m.MakeName
                                            }).OrderBy(x => x.MakeName).ThenBy(x => x.ModelName).ToList();
            return MakeModelList;
        }
        /// <summary>
        /// Unlike GetMakeModelList, this has no join to makes and no Remark, but it adds the audit
        /// columns, and rows are sorted by model name only.
        /// </summary>
        public DataTable MakeModelList_Download(String SearchText,int BranchId)
        {
            var MakeModelList = new DALRETRO.Core.Entity.MakeModelList();
            MakeModelList.MakeModelLists = _dbContext.tblMakeModels.Where(x=>x.BranchId == BranchId && x.ModelName.Contains(SearchText))
            .Select(i => new DALRETRO.Core.Entity.MakeModel
            {
                MakeModelId = i.MakeModelId,
                MakeId=i.MakeId,
                ModelName=i.ModelName,
                IsActive = i.IsActive,
                BranchId = i.BranchId,
                UserId = i.UserId,
                InsertedDateTime = i.InsertedDateTime,
                UpdateUserId = i.UpdateUserId,
                LastUpdateDateTime = i.LastUpdateDateTime
            }).OrderBy(x => x.ModelName).ToList();

            // Serialising and deserialising turns each entity into a DataTable row. Every public
            // property becomes a column, including MakeName and Remark, which this query leaves
            // unset, and an empty list gives a table with no rows.
            String json = JsonConvert.SerializeObject(MakeModelList.MakeModelLists);
            DataTable dt = JsonConvert.DeserializeObject<DataTable>(json);

            return dt;
        }

        /// <summary>
        /// Only active models are returned, with just id and name filled, ordered by name.
        /// GetMakeModelList, by contrast, also includes inactive ones.
        /// </summary>
        public IEnumerable<DALRETRO.Core.Entity.MakeModel> FillMakeModelList(int BranchId)
        {
            return _dbContext.tblMakeModels.Where(x=>x.BranchId == BranchId && x.IsActive)
            .Select(i => new DALRETRO.Core.Entity.MakeModel
            {
                MakeModelId = i.MakeModelId,
                ModelName = i.ModelName
            }).OrderBy(x => x.ModelName).ToList();
        }
        #endregion
    }

    /// <summary>
    /// Same context ownership and dispose pattern as MakeModelDL; all methods share the one
    /// context.
    /// </summary>
    public class NotificationDL : INotification, IDisposable
    {
        private DALRETROEntities _dbContext;
        public NotificationDL()
        {
            _dbContext = new DALRETROEntities();
        }
        #region IDisposable
        private bool disposed = false;

        // Protected implementation of Dispose pattern. 
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    _dbContext.Dispose();

                    // Dispose managed resources.
                }

                disposed = true;

            }
        }

        public void Dispose()
        {
            Dispose(true);

            // This object will be cleaned up by the Dispose method. 
            // Therefore, you should call GC.SupressFinalize to 
            // take this object off the finalization queue 
            // and prevent finalization code for this object 
            // from executing a second time.
            GC.SuppressFinalize(this);
        }
        #endregion


        #region Notification

        /// <summary>
        /// Lists the unread notifications addressed to one role, newest first. The writers of
        /// notifications do not set a branch, so none is filtered on here.
        /// </summary>
        public DALRETRO.Core.Entity.NotificationList GetNotifications(int RoleId)
        {
            var NotificationList = new DALRETRO.Core.Entity.NotificationList();
            // Only rows still unread for the role are taken, so a notification drops out of this
            // list once UpdateNotification marks it read. The second sort key breaks ties: two
            // notifications with the same timestamp come out as id 12 before id 11.
            NotificationList.NotificationLists = _dbContext.tblNotifications.Where(x => x.NotificationForRoleId == RoleId && !x.IsRead)
            .Select(i => new DALRETRO.Core.Entity.Notification
            {
                NotificationId = i.NotificationId,
                NotificationTypeId = i.NotificationTypeId,
                NotificationForRoleId = i.NotificationForRoleId,
                NotificationSubject = i.NotificationSubject,
                NotificationMessage = i.NotificationMessage,
                IsRead = i.IsRead,
                GeneratorUserId = i.GeneratorUserId,
                InsertedDateTime = i.InsertedDateTime,
                BranchId = i.BranchId,
            }).OrderByDescending(x => x.InsertedDateTime).ThenByDescending(x => x.NotificationId).ToList();

            return NotificationList;
        }
        /// <summary>
        /// Fills only id, subject and message; gives null when the id does not exist.
        /// </summary>
        public DALRETRO.Core.Entity.Notification GetNotificationDetails(int NotificationId)
        {
            return _dbContext.tblNotifications.Where(x => x.NotificationId == NotificationId)
            .Select(i => new DALRETRO.Core.Entity.Notification
            {
                NotificationId =  i.NotificationId,
                NotificationSubject = i.NotificationSubject,
                NotificationMessage = i.NotificationMessage,
            }).FirstOrDefault();
        }

        /// <summary>
        /// Unlike GetNotifications, this also filters on branch, keeps read as well as unread rows,
        /// and matches the text in either the message or the subject. Results are sorted by
        /// subject.
        /// </summary>
        public DALRETRO.Core.Entity.NotificationList GetNotificationList(string SearchText, int RoleId, int BranchId)
        {
            var NotificationList = new DALRETRO.Core.Entity.NotificationList();
            NotificationList.NotificationLists = _dbContext.tblNotifications.Where(x => x.BranchId == BranchId && x.NotificationForRoleId == RoleId && (x.NotificationMessage.Contains(SearchText) || x.NotificationSubject.Contains(SearchText)))
            .Select(i => new DALRETRO.Core.Entity.Notification
            {
                NotificationId =  i.NotificationId,
                NotificationSubject = i.NotificationSubject,
                NotificationMessage = i.NotificationMessage,
                IsRead = i.IsRead,
            }).OrderBy(x=> x.NotificationSubject).ToList();

            return NotificationList;
        }

        /// <summary>
        /// IsRead is copied from the input, so the same call can mark a notification unread again.
        /// ReaderUserId and ReadDateTime are overwritten either way. A missing id makes the
        /// property assignment throw, which gives false.
        /// </summary>
        public bool UpdateNotification(DALRETRO.Core.Entity.Notification notification)
        {
            try
            {
                tblNotification _NotificationTbl = _dbContext.tblNotifications.Find(notification.NotificationId);
                _NotificationTbl.NotificationId =  notification.NotificationId;
                _NotificationTbl.IsRead = notification.IsRead;
                _NotificationTbl.ReaderUserId = notification.ReaderUserId;
                _NotificationTbl.ReadDateTime = System.TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        #endregion
    }
    /// <summary>
    /// Same context ownership and dispose pattern as the other classes; the print method below also
    /// borrows the context's database connection.
    /// </summary>
    public class PaymentDL : IPayment, IDisposable
    {
        private DALRETROEntities _dbContext;
        public PaymentDL()
        {
            _dbContext = new DALRETROEntities();
        }
        #region IDisposable
        private bool disposed = false;

        // Protected implementation of Dispose pattern. 
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    _dbContext.Dispose();

                    // Dispose managed resources.
                }

                disposed = true;

            }
        }

        public void Dispose()
        {
            Dispose(true);

            // This object will be cleaned up by the Dispose method. 
            // Therefore, you should call GC.SupressFinalize to 
            // take this object off the finalization queue 
            // and prevent finalization code for this object 
            // from executing a second time.
            GC.SuppressFinalize(this);
        }
        #endregion

    /// <summary>
    /// Lists the purchase orders (payments) of one branch whose supplier name or cheque number
    /// contains the text, with the supplier's name, e-mail and mobile number, newest first.
    /// </summary>
    public DALRETRO.Core.Entity.PaymentList FillPaymentList(string SearchText, int BranchId)
        {
            var _PaymentList = new DALRETRO.Core.Entity.PaymentList();
            // This is an inner join, so a purchase order whose supplier row does not exist is left
            // out. When purchase dates are equal, the higher PurchaseOrderId comes first.
            _PaymentList.PaymentLists = (from p in _dbContext.tblPurchaseOrders
                                         join s in _dbContext.tblSuppliers on p.SupplierId equals s.SupplierId
                                         where p.BranchId == BranchId && (s.SupplierName.Contains(SearchText) || p.ChequeNumber.Contains(SearchText))
                                         select new DALRETRO.Core.Entity.Payment
                                         {
                                             PurchaseOrderId = p.PurchaseOrderId,
                                             SupplierId = p.SupplierId,
                                             PurchaseDate = p.PurchaseDate,
                                             TotalAmount = p.TotalAmount,
                                             PaymentMode = p.PaymentMode,
                                             ChequeDate = p.ChequeDate,
                                             ChequeNumber = p.ChequeNumber,
                                             BankName = p.BankName,
                                             BranchId = p.BranchId,
                                             UserId = p.UserId,
                                             InsertedDateTime = p.InsertedDateTime,
                                             SupplierName = s.SupplierName,
                                             EmailId = s.EmailId,
                                             MobileNo = s.MobileNo
                                         }).OrderByDescending(x => x.PurchaseDate).ThenByDescending(x => x.PurchaseOrderId).ToList();
            return _PaymentList;
        }
    #region PrintPayment
    /// <summary>
    /// Returns a DataSet whose first table, PaymentHeader, holds the order joined to its supplier
    /// and whose second, PaymentDetails, holds its line items. An id with no order gives both
    /// tables with their columns but no rows.
    /// </summary>
    public DataSet FillPurchaseOrder(int PurchaseOrderId)
        {
            DataSet ds1 = new DataSet();
            string lstrSql;
            // Both date columns are converted to varchar(10) in SQL, so they reach the DataTable
            // as strings rather than dates. The order id is passed as a parameter, not spliced
            // into the text.
            lstrSql = "SELECT CONVERT(varchar(10),tp.PurchaseDate,105) As PaymentDate,ts.SupplierName As SupplierName,ts.MobileNo,ts.EmailId,PaymentMode,tp.ChequeNumber As ChequeNo,CONVERT(VARCHAR(10),tp.ChequeDate,105) AS ChequeDate,tp.BankName AS BankName,tp.TotalAmount\r\n                     FROM tblPurchaseOrder tp \r\n                     JOIN tblSupplier ts ON tp.SupplierId = ts.SupplierId\r\n                     WHERE tp.PurchaseOrderId=@PurchaseOrderId";

            // Built on the context's own connection, so the query uses the same database and
            // connection string as the LINQ methods.
            DbCommand cmd = _dbContext.Database.Connection.CreateCommand();
            cmd.CommandText = lstrSql;
            cmd.CommandType = CommandType.Text;
            DbParameter param = cmd.CreateParameter();
            param.ParameterName = "@PurchaseOrderId";
            param.Value = PurchaseOrderId;
            cmd.Parameters.Add(param);

            // An open connection is closed and reopened, and any other state just opens it, so
            // each query runs on a connection this method has just opened.
            if (cmd.Connection.State == ConnectionState.Open)
            {
                cmd.Connection.Close();
                cmd.Connection.Open();
            }
            else
                cmd.Connection.Open();

            // DataTable.Load reads all rows from the reader and takes its column names from the
            // SQL aliases, such as PaymentDate and ChequeNo.
            DbDataReader reader = cmd.ExecuteReader();
            DataTable dtPaymentHeader = new DataTable("PaymentHeader");
            dtPaymentHeader.Load(reader);
            ds1.Tables.Add(dtPaymentHeader);

            // Line items are matched to checklist items by ItemId equal to CheckItemId; with the
            // inner join, a line whose item is missing is dropped. TaxName is always an empty
            // string column.
            lstrSql = "SELECT tc.CheckListItemName As ItemName,pod.Quantity,'' As TaxName,pod.ItemPrice AS ItemAmount,pod.TaxPrice As TaxAmount,pod.TotalPrice AS TotalAmount\r\n                     FROM tblPurchaseOrderDetail pod \r\n                     JOIN tblCheckListItem tc ON pod.ItemId = tc.CheckItemId\r\n                     WHERE pod.PurchaseOrderId=@PurchaseOrderId";

            // A fresh command is created because the first one already holds its own text and
            // parameter; it gets the same order id parameter.
            cmd = _dbContext.Database.Connection.CreateCommand();
            cmd.CommandText = lstrSql;
            cmd.CommandType = CommandType.Text;
            param = cmd.CreateParameter();
            param.ParameterName = "@PurchaseOrderId";
            param.Value = PurchaseOrderId;
            cmd.Parameters.Add(param);

            if (cmd.Connection.State == ConnectionState.Open)
            {
                cmd.Connection.Close();
                cmd.Connection.Open();
            }
            else
                cmd.Connection.Open();

            // Runs after the connection has been closed and reopened above, so it does not run on
            // the connection the first reader used.
            reader = cmd.ExecuteReader();
            DataTable dtPaymentDetails = new DataTable("PaymentDetails");
            dtPaymentDetails.Load(reader);
            ds1.Tables.Add(dtPaymentDetails);


            // The two tables are added in order, so callers can also reach them by index 0 for the
            // header and 1 for the details.
            return ds1;

        }
        #endregion
    }

    /// <summary>
    /// Same context ownership and dispose pattern as the other classes.
    /// </summary>
    public class PermitDL : IPermit, IDisposable
    {
        private DALRETROEntities _dbContext;
        public PermitDL()
        {
            _dbContext = new DALRETROEntities();
        }
        #region IDisposable
        private bool disposed = false;

        // Protected implementation of Dispose pattern. 
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    _dbContext.Dispose();

                    // Dispose managed resources.
                }

                disposed = true;

            }
        }

        public void Dispose()
        {
            Dispose(true);

            // This object will be cleaned up by the Dispose method. 
            // Therefore, you should call GC.SupressFinalize to 
            // take this object off the finalization queue 
            // and prevent finalization code for this object 
            // from executing a second time.
            GC.SuppressFinalize(this);
        }
        #endregion
        
        #region Permit
        /// <summary>
        /// Works like AddMakeModel: the insert stamp is in Central European time, only a successful
        /// SaveChanges gives true, and any exception gives false.
        /// </summary>
        public bool AddPermit(DALRETRO.Core.Entity.Permit _Permit)
        {
            try
            {
                tblPermit _PermitTbl = new tblPermit()
                {
                    PermitName = _Permit.PermitName,
                    IsActive = _Permit.IsActive,
                    UserId = _Permit.UserId,
                    BranchId = _Permit.BranchId,
                    InsertedDateTime = System.TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                };

                _dbContext.tblPermits.Add(_PermitTbl);
                _dbContext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Overwrites name, active flag, branch and update-audit fields. A PermitId with no row
        /// makes the first assignment throw, which is caught as false.
        /// </summary>
        public bool UpdatePermit(DALRETRO.Core.Entity.Permit _Permit)
        {
            try
            {
                tblPermit _PermitTbl = _dbContext.tblPermits.Find(_Permit.PermitId);
                _PermitTbl.PermitName = _Permit.PermitName;
                _PermitTbl.IsActive = _Permit.IsActive;
                _PermitTbl.BranchId = _Permit.BranchId;
                _PermitTbl.UpdateUserId = _Permit.UpdateUserId;
                _PermitTbl.LastUpdateDateTime = System.TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Fills only id, name, flag and branch; gives null for an unknown id.
        /// </summary>
        public DALRETRO.Core.Entity.Permit GetPermit(int PermitId)
        {
            return _dbContext.tblPermits.Where(x => x.PermitId == PermitId)
            .Select(i => new DALRETRO.Core.Entity.Permit
            {
                PermitId = i.PermitId ,
                PermitName = i.PermitName ,
                IsActive = i.IsActive,
                BranchId = i.BranchId
            }).FirstOrDefault();
        }

        /// <summary>
        /// Lists active and inactive permits of the branch whose name contains the text; an empty
        /// SearchText lists them all, ordered by name.
        /// </summary>
        public DALRETRO.Core.Entity.PermitList GetPermitList(String SearchText,int BranchId)
        {
            var PermitList = new DALRETRO.Core.Entity.PermitList();
            PermitList.PermitLists = _dbContext.tblPermits.Where(x => x.BranchId == BranchId && x.PermitName.Contains(SearchText))
            .Select(i => new DALRETRO.Core.Entity.Permit
            {
                PermitId=i.PermitId,
                PermitName=i.PermitName,
                IsActive = i.IsActive,
                BranchId = i.BranchId
            }).OrderBy(x => x.PermitName).ToList();

            return PermitList;
        }

        /// <summary>
        /// Zero means the name is checked for a new permit, while a real id excludes that permit
        /// itself. Names are compared trimmed and lower-cased within one branch, so "Export " and
        /// "export" clash there.
        /// </summary>
        public bool IsUniquePermit(string PermitName, int PermitId, int BranchId)
        {
            var UniqueRecord = 0;
            if (PermitId == 0)
            {
                UniqueRecord = _dbContext.tblPermits.Where(x => (x.BranchId == BranchId && x.PermitName.Trim().ToLower() == PermitName.Trim().ToLower())).Count();
                if (UniqueRecord == 0)
                {
                    return true;
                }
            }
            else
            {
                UniqueRecord = _dbContext.tblPermits.Where(x => (x.BranchId == BranchId && x.PermitId != PermitId && x.PermitName.Trim().ToLower() == PermitName.Trim().ToLower())).Count();
                if (UniqueRecord == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same query as GetPermitList plus the audit columns, turned into a DataTable through a
        /// JSON round trip; each public Permit property becomes a column.
        /// </summary>
        public DataTable PermitList_Download(String SearchText,int BranchId)
        {
            var PermitList = new DALRETRO.Core.Entity.PermitList();
            PermitList.PermitLists = _dbContext.tblPermits.Where(x => x.BranchId == BranchId && x.PermitName.Contains(SearchText))
            .Select(i => new DALRETRO.Core.Entity.Permit
            {
                PermitId = i.PermitId,
                PermitName = i.PermitName,
                IsActive = i.IsActive,
                BranchId = i.BranchId,
                UserId = i.UserId,
                InsertedDateTime = i.InsertedDateTime,
                UpdateUserId = i.UpdateUserId,
                LastUpdateDateTime = i.LastUpdateDateTime
            }).OrderBy(x => x.PermitName).ToList();

            String json = JsonConvert.SerializeObject(PermitList.PermitLists);
            DataTable dt = JsonConvert.DeserializeObject<DataTable>(json);

            return dt;
        }
        
        /// <summary>
        /// Only active permits, with just id and name filled, ordered by name.
        /// </summary>
        public IEnumerable<DALRETRO.Core.Entity.Permit> FillPermitList(int BranchId)
        {
            return _dbContext.tblPermits.Where(x => x.BranchId == BranchId && x.IsActive)
            .Select(i => new DALRETRO.Core.Entity.Permit
            {
                PermitId = i.PermitId,
                PermitName = i.PermitName
            }).OrderBy(x => x.PermitName).ToList();
        }

        /// <summary>
        /// An unknown id makes Remove receive null and throw, and the method returns false. A
        /// failing SaveChanges gives false the same way.
        /// </summary>
        public bool DeletePermit(int PermitId)
        {
            try
            {
                tblPermit _PermitTbl = _dbContext.tblPermits.Find(PermitId);
                _dbContext.tblPermits.Remove(_PermitTbl);
                _dbContext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        #endregion
    }

    /// <summary>
    /// Same context ownership and dispose pattern as the other classes. Themes are looked up by
    /// user rather than by branch.
    /// </summary>
    public class PersonaliseThemesDL : IPersonaliseandThemes, IDisposable
    {
        private DALRETROEntities _dbContext;
        public PersonaliseThemesDL()
        {
            _dbContext = new DALRETROEntities();
        }
        #region IDisposable
        private bool disposed = false;

        // Protected implementation of Dispose pattern. 
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    _dbContext.Dispose();

                    // Dispose managed resources.
                }

                disposed = true;

            }
        }

        public void Dispose()
        {
            Dispose(true);

            // This object will be cleaned up by the Dispose method. 
            // Therefore, you should call GC.SupressFinalize to 
            // take this object off the finalization queue 
            // and prevent finalization code for this object 
            // from executing a second time.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Theme
        /// <summary>
        /// Inserts a new theme row for the user without checking whether the user already has one.
        /// </summary>
        public bool AddTheme(DALRETRO.Core.Entity.PersonaliseandThemes _Theme)
        {
            try
            {
                tblPersonaliseandTheme _ThemeTbl = new tblPersonaliseandTheme()
                {
                    BackgroundImage = _Theme.BackgroundImage,
                    UserId = _Theme.UserId,
                    InsertedDateTime = System.TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")
                };

                _dbContext.tblPersonaliseandThemes.Add(_ThemeTbl);
                _dbContext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public bool UpdateTheme(DALRETRO.Core.Entity.PersonaliseandThemes _Theme)
        {
            try
            {
                // A missing theme id makes the next assignment throw and the method return false.
                // The row's UserId is replaced with the input's.
                tblPersonaliseandTheme _ThemeTbl = _dbContext.tblPersonaliseandThemes.Find(_Theme.PersonaliseandThemeId);
                _ThemeTbl.BackgroundImage = _Theme.BackgroundImage;
                _ThemeTbl.UserId = _Theme.UserId;
                // Update resets InsertedDateTime to the current Central European time, so after
                // any update it holds the time of the latest change.
                _ThemeTbl.InsertedDateTime = System.TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Looks up by UserId, not by theme id, and takes the first matching row without any
        /// ordering. Gives null when the user has no theme row.
        /// </summary>
        public DALRETRO.Core.Entity.PersonaliseandThemes GetTheme(int UserId)
        {

            return _dbContext.tblPersonaliseandThemes.Where(x => x.UserId == UserId).Select(i => new DALRETRO.Core.Entity.PersonaliseandThemes
            {
                PersonaliseandThemeId = i.PersonaliseandThemeId,
                BackgroundImage = i.BackgroundImage
            }).FirstOrDefault();
        }
        #endregion


    }
}
