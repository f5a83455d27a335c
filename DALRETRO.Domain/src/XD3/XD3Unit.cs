/*
 * Holds unit and quantity values read from a SupplementaryGoodsQuantity block; unset strings stay
 * null and the quantity stays zero.
 */
namespace DALRETRO.Domain.XD3
{
	public class XD3Unit
	{
		public string Code { get; set; }
		public string Name { get; set; }
		public string ShortName { get; set; }
		public string ShortName_EK { get; set; }
		public string ShortName2 { get; set; }
		public decimal QuantityGoods { get; set; }
	}
}
