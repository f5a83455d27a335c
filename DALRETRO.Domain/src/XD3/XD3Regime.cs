/*
 * Holds the DirectionName and RegimeCode text filled by XD3Reader.GetRegime.
 */
namespace DALRETRO.Domain.XD3
{
	public class XD3Regime
	{
		public string DirectionName { get; set; }
		public string RegimeCode { get; set; }
	}
}
