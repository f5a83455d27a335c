/*
 * A fixed catalog of field types for selection, each pairing a numeric ID with a display name.
 */
using System.Collections.Generic;

namespace DALRETRO
{
    /// <summary>
    /// Items are added in display order rather than ID order (1, 3, 0, 5), and IDs 2 and 4 are
    /// absent.
    /// </summary>
    public class FieldTypeList : List<FieldTypeInfo>
    {
        public FieldTypeList()
        {
            Add(new FieldTypeInfo { ID = 1, Name = "Дата" });
            Add(new FieldTypeInfo { ID = 3, Name = "Число" });
            Add(new FieldTypeInfo { ID = 0, Name = "Текст" });
            Add(new FieldTypeInfo { ID = 5, Name = "Логический (Да/Нет)" });
        }
    }

    public class FieldTypeInfo
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}
