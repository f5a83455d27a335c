/*
 * Pairs a direction with its display name, which ToString returns for list display.
 */
namespace GoodsInfo.ProductInfo
{
    using Domain;

    public class DirectionView
    {
        public GtdDirectionEnum Direction { get; set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
