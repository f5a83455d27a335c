/*
 * Declares color data access: add, update, delete, fetch one, search a branch, export a DataTable,
 * check a name is unique per branch, and fill a branch's colors.
 */
using System;
using System.Collections.Generic;
using DALRETRO.Core.Entity;
using System.Data;

namespace DALRETRO.Core.Repository
{
    public interface IColor : IDisposable
    {
        bool AddColor(Color _Color);
        bool UpdateColor(Color _Color);
        Color GetColor(int ColorId);
        ColorList GetColorList(string SearchText, int BranchId);
        bool IsUniqueColor(string ColorName, int ColorId, int BranchId);
        bool DeleteColor(int ColorId);
        DataTable ColorList_Download(string SearchText, int BranchId);
        IEnumerable<Color> FillColor(int BranchId);
    }
}
