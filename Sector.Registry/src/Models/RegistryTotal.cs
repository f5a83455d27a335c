using System;

namespace Sector.Registry.Models
{
    /// <summary>
    /// A row of monthly totals, written by the Registries.&lt;Name&gt;RegistryCalculateTotal
    /// procedure for one key and one period.
    /// </summary>
    public abstract class RegistryTotal
    {
        public Guid Id { get; set; }

        public DateTime Period { get; set; }
    }

    /// <summary>
    /// Remains of one key at the end of the period: receipts minus expenses of all periods up to
    /// and including it.
    /// </summary>
    public abstract class RemainTotal<TDimension, TResources> : RegistryTotal
        where TDimension : BasePartDimension, new()
        where TResources : class, new()
    {
        public TDimension Dimensions { get; set; } = new TDimension();

        public TResources Resources { get; set; } = new TResources();
    }

    /// <summary>
    /// Receipts and expenses of one key within the period.
    /// </summary>
    public abstract class TurnoverTotal<TDimension, TResources> : RegistryTotal
        where TDimension : BasePartDimension, new()
        where TResources : class, new()
    {
        public TDimension Dimensions { get; set; } = new TDimension();

        public TResources Receipt { get; set; } = new TResources();

        public TResources Expense { get; set; } = new TResources();
    }
}
