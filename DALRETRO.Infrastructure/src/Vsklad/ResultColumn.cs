using System.Data;

namespace DALRETRO.Infrastructure.Vsklad
{
    /// <summary>
    /// A column of the merge result: a fixed column naming the product, a key column, or a
    /// column of a value that is replaced. Its cells hold <see cref="ResultCell"/> objects.
    /// </summary>
    public class ResultColumn : DataColumn
    {
        public ResultColumn()
        {
            DataType = typeof(object);
        }

        public bool IsFixed { get; set; }

        public bool IsKey { get; set; }

        /// <summary>The parameter shown; null for a fixed column.</summary>
        public ParameterInfo ParameterInfo { get; set; }

        /// <summary>The product property a fixed column shows.</summary>
        public string FixedProperty { get; set; }
    }

    /// <summary>A cell of the merge result as text.</summary>
    public class ResultCell
    {
        public string StrValue { get; set; }

        public override string ToString()
        {
            return StrValue ?? string.Empty;
        }
    }
}
