/*
 * Transport mark catalog entry with Code, Name and validity dates, shown as "Name (Code)" and
 * sorted by Code.
 */
using System.Diagnostics;

namespace DALRETRO.Domain.Models.Catalogs
{
	[DebuggerDisplay("Name = {Name}")]
	public class TransportMark : EntityBase
	{
		public string Code { get; set; }
		public string Name { get; set; }
		public System.DateTime BeginDate { get; set; }
		public System.DateTime? EndDate { get; set; }

		/// <summary>
		/// Culture-sensitive comparison of Code; any other type gives -1.
		/// </summary>
		public override int CompareTo(object obj)
		{
			if (obj is TransportMark)
				return System.String.Compare(this.Code, ((TransportMark)obj).Code);
			return -1;
		}

		public string DisplayName
		{
			// Name "X" with Code "10" shows as "X (10)".
			get { return string.Format("{0} ({1})", Name, Code); }
		}

		public override string ToString()
		{
			return DisplayName;
		}
	}
}
