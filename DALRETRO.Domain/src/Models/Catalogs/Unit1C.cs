/*
 * Unit catalog entry with national and international codes and designations, displayed and sorted
 * by Name.
 */
using System.Diagnostics;

namespace DALRETRO.Domain.Models.Catalogs
{
	[DebuggerDisplay("Name = {Name}")]
	public class Unit1C : EntityBase
	{
		public string Code { get; set; }
		public string Name { get; set; }
		public string DesNat { get; set; }
		public string DesInter { get; set; }
		public string CodeNat { get; set; }
		public string CodeInter { get; set; }


		public override string ToString()
		{
			return Name;
		}


		/// <summary>
		/// Culture-sensitive comparison on Name; any other type gives -1.
		/// </summary>
		public override int CompareTo(object obj)
		{
			if (obj is Unit1C)
				return string.Compare(Name, ((Unit1C)obj).Name);
			return -1;
		}
	}
}
