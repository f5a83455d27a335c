/*
 * Pairs a container length entry with a height/width entry, and derives a combined code, a
 * readable description, an ordering and equality from that pair. Either part may be null, and
 * every member handles that case.
 */
using System;

namespace DALRETRO.Domain.Models.Catalogs
{
	public sealed class ContainerSize : IComparable
	{
		public ContainerSize(ContainerLength length, ContainerHeightWidth heightWidth)
		{
			Length = length;
			HeightWidth = heightWidth;
		}

		public ContainerLength Length { get; }

		public ContainerHeightWidth HeightWidth { get; }

		public bool IsComplete => Length != null && HeightWidth != null;

		/// <summary>
		/// A null part adds nothing to the result. For length code "40" and height/width code "96"
		/// this gives "4096", and with no height/width it gives "40".
		/// </summary>
		public string Codes => (Length?.Code ?? string.Empty) + (HeightWidth?.Code ?? string.Empty);

		public string Description
		{
			get
			{
				var length = Length != null ? "длина " + Length.LengthMillimeters + " мм" : "длина не указана";
				var heightWidth = HeightWidth != null
					? "ширина " + HeightWidth.WidthMillimeters + " мм, высота " + HeightWidth.HeightMillimeters + " мм"
					: "ширина/высота не указаны";
				return length + "; " + heightWidth;
			}
		}

		public int CompareTo(object obj)
		{
			var contSize = obj as ContainerSize;
			// A non-ContainerSize argument becomes null here, and ordinal comparison ranks any
			// string above null, so this instance sorts after it.
			return string.CompareOrdinal(Codes, contSize?.Codes);
		}

		public override bool Equals(object obj)
		{
			var contSize = obj as ContainerSize;
			if (contSize == null)
				return false;
			// Both parts are compared with their own Equals; two sizes whose parts are both null
			// are equal.
			return Equals(Length, contSize.Length) && Equals(HeightWidth, contSize.HeightWidth);
		}

		public override int GetHashCode()
		{
			// The hash is taken from the combined code, so it never throws on missing parts.
			return Codes.GetHashCode();
		}

		public override string ToString()
		{
			return Codes;
		}
	}
}
