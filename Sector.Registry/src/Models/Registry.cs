using System;

namespace Sector.Registry.Models
{
    /// <summary>
    /// One movement row of a registry: which document (RecorderId) moved which record (RecordId),
    /// when, and in which direction. Period is the month bucket the totals procedure groups by.
    /// </summary>
    public abstract class Registry
    {
        /// <summary>
        /// Set on creation, because the batch insert sends the value as it is.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();

        public DateTime CreateDate { get; set; }

        public DateTime Period { get; set; }

        /// <summary>
        /// The document that made the movement.
        /// </summary>
        public Guid RecorderId { get; set; }

        /// <summary>
        /// The document row (product) the movement belongs to.
        /// </summary>
        public Guid RecordId { get; set; }

        public MovementKind MovementKind { get; set; }

        /// <summary>
        /// The remains and turnover rows of this movement's key and period, set by the totals
        /// procedure; null until it has run for the period.
        /// </summary>
        public Guid? RemainId { get; set; }

        public Guid? TurnoverId { get; set; }

        /// <summary>
        /// Text that FullTextRegistry searches.
        /// </summary>
        public string TextSearch { get; set; }
    }

    /// <summary>
    /// A registry typed by its key (dimensions), its summed figures (resources) and its descriptive
    /// details (attributes). Each part is stored as columns Dimensions_*, Resources_*, Attributes_*.
    /// </summary>
    public abstract class Registry<TDimension, TResources, TAttribute> : Registry
        where TDimension : BasePartDimension, new()
        where TResources : class, new()
        where TAttribute : class, new()
    {
        public TDimension Dimensions { get; set; } = new TDimension();

        public TResources Resources { get; set; } = new TResources();

        public TAttribute Attributes { get; set; } = new TAttribute();
    }
}
