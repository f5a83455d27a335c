/*
 * Maintains color rows for a branch, each with a name, a code and a remark, mapping between the
 * tblColor entity and the Color model. Each instance owns one DALRETROEntities context, which all
 * methods use until Dispose. Writes return false on any exception, and the download returns null
 * on failure. Searches match the text against name, code or remark, and names must be unique
 * within a branch.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL.Entity;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Linq;
using System.Transactions;
using System.Collections.Generic;

namespace DALRETRO.DAL
{
    public class ColorDL : IColor, IDisposable
    {
        #region Property 
        DALRETROEntities _dbContext;
        private bool disposed = false;

        public ColorDL()
        {
            _dbContext = new DALRETROEntities();
        }
        #endregion

        #region Method

        #region ColorAddUpdateDelete

        /// <summary>
        /// Inserts a color from the model, copying ColorId as well, with InsertedDateTime set to
        /// the host time converted to Central European Standard Time; any exception, including an
        /// unknown zone id, gives false.
        /// </summary>
        public bool AddColor(Color _Color)
        {
            try
            {
                tblColor _tblColor = new tblColor()
                {
                    ColorId = _Color.ColorId,
                    ColorName = _Color.ColorName,
                    ColorCode = _Color.ColorCode,                
                    IsActive = _Color.IsActive,
                    BranchId = _Color.BranchId,
                    Remark = _Color.Remark,
                    UserId = _Color.UserId,
                    InsertedDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time")

                };
                _dbContext.tblColors.Add(_tblColor);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }

        }

        public bool UpdateColor(Color _Color)
        {
            try
            {
                // Find returns null for an unknown id, so the next assignment throws and false is
                // returned. The update records LastUpdateUserId and LastUpdateDateTime and leaves
                // UserId and InsertedDateTime as they were.
                tblColor _tblColor = _dbContext.tblColors.Find(_Color.ColorId);
                _tblColor.ColorId = _Color.ColorId;
                _tblColor.ColorName = _Color.ColorName;
                _tblColor.ColorCode = _Color.ColorCode;
                _tblColor.IsActive = _Color.IsActive;
                _tblColor.BranchId = _Color.BranchId;
                _tblColor.Remark = _Color.Remark;
                _tblColor.LastUpdateUserId = _Color.LastUpdateUserId;
                _tblColor.LastUpdateDateTime = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.Now, "Central European Standard Time");
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }

        }

        #endregion

        #region ColorGet

        /// <summary>
        /// One color with its display fields, or null when the id has no row.
        /// </summary>
        public Color GetColor(int ColorId)
        {
            return _dbContext.tblColors.Where(s => s.ColorId == ColorId).Select(s => new Color()
            {
                ColorId = s.ColorId,
                ColorName = s.ColorName,
                ColorCode = s.ColorCode,
                Remark = s.Remark,
                IsActive = s.IsActive,
                BranchId = s.BranchId
            }).FirstOrDefault();
        }

        /// <summary>
        /// Colors of one branch whose name, code or remark contains the text, sorted by name and
        /// then by code; a row with a null column can still match through the other two.
        /// </summary>
        public ColorList GetColorList(string SearchText, int BranchId)
        {
            ColorList _ColorList = new ColorList();

            _ColorList.ColorLists = _dbContext.tblColors.Where(s => s.BranchId == BranchId && (s.ColorName.Contains(SearchText) || s.ColorCode.Contains(SearchText) || s.Remark.Contains(SearchText))).Select(s => new Color()
            {
                ColorId = s.ColorId,
                ColorCode = s.ColorCode,
                ColorName = s.ColorName,
                Remark = s.Remark,
                IsActive = s.IsActive,
                BranchId = s.BranchId
            }).OrderBy(s=>s.ColorName).ThenBy(s=>s.ColorCode).ToList();

            return _ColorList;
        }


        #endregion

        #region IsUnique

        /// <summary>
        /// True when no other color of the branch has the same trimmed, lowercased name. ColorId 0
        /// checks against every color of the branch, and any other id ignores that color's own row.
        /// Codes are not checked, so two colors may share a code. Example: with Red stored as id 9,
        /// checking " red " fails with id 0 and passes with id 9.
        /// </summary>
        public bool IsUniqueColor(string ColorName, int ColorId, int BranchId)
        {
            int isNameExist = 0;
            if (ColorId == 0)
            {
                isNameExist = _dbContext.tblColors.Where(s => s.BranchId == BranchId && s.ColorName.Trim().ToLower() == ColorName.Trim().ToLower()).Count();

                if (isNameExist == 0)
                {
                    return true;
                }
            }
            else
            {
                isNameExist = _dbContext.tblColors.Where(s => s.BranchId == BranchId && s.ColorId != ColorId && s.ColorName.Trim().ToLower() == ColorName.Trim().ToLower()).Count();

                if (isNameExist == 0)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region ColorDelete
        /// <summary>
        /// Deletes one color and saves at once; an unknown id leads Find to return null, Remove to
        /// throw and the method to return false.
        /// </summary>
        public bool DeleteColor(int ColorId)
        {
            try
            {
                tblColor _tblColor = _dbContext.tblColors.Find(ColorId);
                _dbContext.tblColors.Remove(_tblColor);
                _dbContext.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }

        }
        #endregion

        #region ColorGetDownload

        public DataTable ColorList_Download(string SearchText, int BranchId)
        {
            try
            {
                ColorList _ColorList = new ColorList();

                // Same filter as the list, but sorted by code before name and with the audit
                // columns included; the JSON round trip names the table's columns after the Color
                // properties.
                _ColorList.ColorLists = _dbContext.tblColors.Where(s => s.BranchId == BranchId && (s.ColorCode.Contains(SearchText) || s.ColorName.Contains(SearchText) || s.Remark.Contains(SearchText))).Select(s => new Color()
                {
                    ColorId = s.ColorId,
                    ColorName = s.ColorName,
                    ColorCode = s.ColorCode,
                    Remark = s.Remark,
                    IsActive = s.IsActive,
                    BranchId = s.BranchId,
                    UserId = s.UserId,
                    InsertedDateTime = s.InsertedDateTime,
                    LastUpdateUserId = s.LastUpdateUserId,
                    LastUpdateDateTime = s.LastUpdateDateTime

                }).OrderBy(s=>s.ColorCode).ThenBy(s=>s.ColorName).ToList();

                var Json = JsonConvert.SerializeObject(_ColorList.ColorLists);

                DataTable table = JsonConvert.DeserializeObject<DataTable>(Json);

                return table;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // Failures are printed to the console and returned as null.
                return null;
            }

        }

        #endregion

        #region ColorGetList

        /// <summary>
        /// Active colors of the branch, with the name shown as name followed by the code in
        /// parentheses: Red and R01 give "Red (R01 )". The query is not materialized and runs only
        /// when enumerated, so it must be consumed before this instance is disposed; no order is
        /// applied.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Color> FillColor(int BranchId)
        {
            return _dbContext.tblColors.Where(s => s.BranchId == BranchId && s.IsActive).Select(s => new Color()
            {
                ColorId = s.ColorId,
                ColorName = s.ColorName + " (" + s.ColorCode + " )"
            });
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Disposes the context on the first call with disposing true only; the flag is set on
        /// every call.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    _dbContext.Dispose();
                }
            }
            this.disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #endregion
    }
}
