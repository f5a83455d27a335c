namespace Sector.Registry.Models
{
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// Key of a general registry part (columns Dimensions_* of Registries.Parts, PartRemains and
    /// PartTurnovers).
    /// </summary>
    public class PartDimension : BasePartDimension
    {
        /// <summary>
        /// Null strings hash as the text "NULL" and other strings are trimmed, so " A1" and "A1"
        /// give the same hash. Origin 1, Identifier "X", Number 5, Position 2 and Document "D" join
        /// to "1X52D".
        /// </summary>
        protected override string DataForHash
        {
            get
            {
                var document = Document == null ? "NULL" : Document.Trim();
                var identifier = Identifier == null ? "NULL" : Identifier.Trim();
                return Origin.ToString() + identifier + Number.ToString() + Position.ToString() + document;
            }
        }

        public int Origin { get; set; }

        /// <summary>
        /// Document and Identifier are trimmed only for the hash, so stored values can differ by
        /// spaces and still hash alike.
        /// </summary>
        [MaxLength(100)]
        public string Document { get; set; }

        public int Number { get; set; }

        public int Position { get; set; }

        [MaxLength(50)]
        public string Identifier { get; set; }
    }
}
