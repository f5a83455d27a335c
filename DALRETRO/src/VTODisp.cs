/*
 * Holds a single settable Name string and nothing else.
 */
namespace DALRETRO
{
    public class VTODisp {

        public string Name { get; set; }

    }
}
