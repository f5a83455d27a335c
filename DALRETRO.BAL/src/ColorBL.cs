/*
 * Passes each color operation (add, update, single fetch, search list, uniqueness check, delete,
 * download table and branch fill list) straight through to an IColor data-layer object and returns
 * its result unchanged. No validation or transformation happens here, so all checks and branch
 * filtering rest with the data layer.
 */
using DALRETRO.Core.Entity;
using DALRETRO.Core.Repository;
using DALRETRO.DAL;
using System.Collections.Generic;

namespace DALRETRO.BAL
{
    public class ColorBL
    {
        /// <summary>
        /// Set once in the constructor and used by every method.
        /// </summary>
        private IColor _Color;

        public ColorBL()
        {
            // Each ColorBL creates its own ColorDL, so the data-layer implementation is fixed here
            // rather than passed in.
            this._Color = new ColorDL();
        }

        public bool AddColor(Color _Colors)
        {
            return _Color.AddColor(_Colors);
        }

        public bool UpdateColor(Color _Colors)
        {
            return _Color.UpdateColor(_Colors);
        }

        public Color GetColor(int ColorId)
        {
            return _Color.GetColor(ColorId);
        }

        public ColorList GetColorList(string SearchText, int BranchId)
        {
            return _Color.GetColorList(SearchText, BranchId);
        }

        public bool IsUniqueColor(string ColorName, int ColorId, int BranchId)
        {
            return _Color.IsUniqueColor(ColorName, ColorId, BranchId);
        }

        public bool DeleteColor(int ColorId)
        {
            return _Color.DeleteColor(ColorId);
        }

        public System.Data.DataTable ColorList_Download(string SearchText, int BranchId)
        {
            return _Color.ColorList_Download(SearchText, BranchId);
        }

        public IEnumerable<Color> FillColor(int BranchId)
        {
            return _Color.FillColor(BranchId);
        }
    }
}
