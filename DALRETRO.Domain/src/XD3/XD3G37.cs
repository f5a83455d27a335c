
/*
 * Mutable holder for three string values that are set after construction.
 */
namespace DALRETRO.Domain.XD3;

public class XD3G37
{
    public string G37_1 { get; set; }
    public string G37_2 { get; set; }
    public string G37_3 { get; set; }

    public XD3G37()
    {
    }
}
