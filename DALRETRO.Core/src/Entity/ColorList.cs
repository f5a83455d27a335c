/*
 * Wraps a list of Color items, null until a caller assigns one.
 */
using System.Collections.Generic;

namespace DALRETRO.Core.Entity
{
    public class ColorList
    {
        public IList<Color> ColorLists
        {
            get;
            set;
        }
    }
}
