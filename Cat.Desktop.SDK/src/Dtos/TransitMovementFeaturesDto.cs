using System;

namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Feature of a transit movement, read from the TransitMovementFeatures catalog.
    /// </summary>
    public class TransitMovementFeaturesDto
    {
        public Guid ID { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }
    }
}
