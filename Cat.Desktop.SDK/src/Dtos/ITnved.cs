/*
 * Two settable property contracts: ITnvedDescription holds three text fields, and ITnved extends
 * it with a code, a key, dates, a language, a parent and an ordering, so any ITnved also works as
 * a description.
 */
using System;

namespace Cat.Desktop.SDK.Dtos
{
    public interface ITnvedDescription
    {
        string TreeName { get; set; }
        string Name { get; set; }
        string CData { get; set; }
    }

    public interface ITnved : ITnvedDescription
    {
        int Key { get; set; }
        string Code { get; set; }
        DateTime StartDate { get; set; }
        DateTime? EndDate { get; set; }
        int LangID { get; set; }
        bool Is10 { get; set; }
        int Parent { get; set; }
        int ViewOrder { get; set; }
        Guid? UnitId { get; set; }
    }
}
