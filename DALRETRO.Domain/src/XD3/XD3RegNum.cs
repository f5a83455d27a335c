/*
 * Holds the gA values TO, Num and Date, as filled by XD3Reader.GetRegNum.
 */
namespace DALRETRO.Domain.XD3
{
	public class XD3RegNum
	{
	    public string TO { get; set; }
	    public string Num { get; set; }
	    public System.DateTime Date { get; set; }
	}
}
