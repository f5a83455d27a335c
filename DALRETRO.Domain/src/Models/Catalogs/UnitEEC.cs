/*
 * Unit of measure catalog entry implementing IUnit. DisplayName, StartDate and StopDate alias
 * ShortName, BeginDate and EndDate, Type always reports EEC, and ToString shows Name.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALRETRO.Domain.Models.Catalogs
{
	[DebuggerDisplay("Name = {Name}")]
	public class UnitEEC : EntityBase, IUnit
	{

		public string Code { get; set; }
		public string CodeGlobal { get; set; }
		public string CodeMK00297 { get; set; }
		public string ShortNames { get; set; }
		public string Name { get; set; }
		public string NameEng { get; set; }
		public string FormalSymbolEng { get; set; }
		public string FormalSymbolRus { get; set; }
		public string Note { get; set; }
		public int CategoryId { get; set; }
		public int ElCopySectorAttribute { get; set; }
		public string ShortName2Base { get; set; }
		public string ShortName { get; set; }
		public string ShortName2 { get; set; }
		public DateTime BeginDate { get; set; }
		public DateTime? EndDate { get; set; }


		/// <summary>
		/// Reads and writes ShortName itself, and the StartDate and StopDate aliases below work the
		/// same way. NotMapped and XmlIgnore keep the aliases out of persistence and XML, so only
		/// the underlying property is stored or serialized.
		/// </summary>
		[NotMapped]
		[XmlIgnoreAttribute]
		public string DisplayName
		{
			get { return ShortName; }
			set
			{
				if (this.ShortName == value)
					return;
				this.ShortName = value;
			}
		}

		[NotMapped]
		[XmlIgnoreAttribute]
		public DateTime StartDate
		{
			get { return BeginDate; }
			set
			{
				if (this.BeginDate == value)
					return;
				this.BeginDate = value;
			}
		}

		[NotMapped]
		[XmlIgnoreAttribute]
		public DateTime? StopDate
		{
			get { return EndDate; }
			set
			{
				if (this.EndDate == value)
					return;
				this.EndDate = value;
			}
		}

		/// <summary>
		/// Constant for this class and has no setter.
		/// </summary>
		public UnitTypeEnum Type
		{
			get { return (UnitTypeEnum.EEC); }
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
