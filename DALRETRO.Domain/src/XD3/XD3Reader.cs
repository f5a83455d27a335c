/*
 * Loads an XD3 document from a zip archive and exposes readers for its header values and goods
 * items. Load must run first: it picks the entry by the archive comment, parses it into an
 * XDocument held in a field, and every getter reads from that document's root. Missing elements
 * give defaults rather than errors. GetGoodys wraps each item in XD3Goody and links part items to
 * their total items.
 */
namespace DALRETRO.Domain.XD3
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Xml.Linq;
	using Ionic.Crc;
	using Ionic.Zip;

	public class XD3Reader
	{
		/// <summary>
		/// Null until Load succeeds, so any getter called earlier throws a NullReferenceException.
		/// </summary>
		private XDocument xdoc;

		public void Load(string fileName)
		{
			if (!File.Exists(fileName))
			{
				throw new FileNotFoundException("File not exists.", fileName);
			}

			if (!ZipFile.IsZipFile(fileName))
			{
				throw new Exception("File is not zip.");
			}

			using (var zip = ZipFile.Read(fileName))
			{
				ZipEntry e = null;

				// The archive comment decides which entry is read. The xd3 entry is read as is,
				// the cc entry needs the archive password set before it is opened, and any other
				// comment is rejected.
				if (zip.Comment == "compressed xd3" && zip.ContainsEntry("xd3"))
				{
					e = zip["xd3"];
				}
				else if (zip.Comment == "compressed cc" && zip.ContainsEntry("cc"))
				{
					zip.Password = "ZIP_PASSWORD_PLACEHOLDER";
					e = zip["cc"];
				}
				else
				{
					throw new Exception("Unknown archive format.");
				}

				using (var s = e.OpenReader())
				{
					this.xdoc = XDocument.Load(s);
				}
			}
		}

		/// <summary>
		/// Fields with no matching element under gA stay at their defaults, so Date is
		/// DateTime.MinValue when it is missing.
		/// </summary>
		public XD3RegNum GetRegNum()
		{
			var result = new XD3RegNum();

			var elGA = this.xdoc.Root.Element("gA");
			if (elGA != null)
			{
				var elDate = elGA.Element("Date");
				if (elDate != null && !string.IsNullOrEmpty(elDate.Value))
				{
					result.Date = XD3Helper.ParseDateFromXD3(elDate.Value);
				}

				var elOrg = elGA.Element("TO");
				if (elOrg != null)
				{
					result.TO = elOrg.Value;
				}

				var elNum = elGA.Element("Num");
				if (elNum != null)
				{
					result.Num = elNum.Value;
				}
			}

			return result;
		}

		public XD3Regime GetRegime()
		{
			var res = new XD3Regime();

			var elRegime = this.xdoc.Root.Element("Regime");
			if (elRegime != null)
			{
				var elDirectionName = elRegime.Element("DirectionName");
				var elRegimeCode = elRegime.Element("RegimeCode");

				if (elDirectionName != null)
				{
					res.DirectionName = elDirectionName.Value;
				}

				if (elRegimeCode != null)
				{
					res.RegimeCode = elRegimeCode.Value;
				}
			}

			return res;
		}

		/// <summary>
		/// The element may be null when g15 is absent and is passed to XD3Country as is; GetG17 and
		/// GetG11 work the same way.
		/// </summary>
		public XD3Country GetG15()
		{
			var elg15 = this.xdoc.Root.Element("g15");
			var res = new XD3Country(elg15);
			return res;
		}

		public XD3Country GetG17()
		{
			var elg17 = this.xdoc.Root.Element("g17");
			var res = new XD3Country(elg17);
			return res;
		}

		public XD3Country GetG11()
		{
			var elg11 = this.xdoc.Root.Element("g11");
			var res = new XD3Country(elg11);
			return res;
		}

		/// <summary>
		/// Returns an empty string unless the whole path g22/Currency/Code exists.
		/// </summary>
		public string GetCurrencyG22()
		{
			var elg22 = this.xdoc.Root.Element("g22");
			if (elg22 != null)
			{
				var elCurrency = elg22.Element("Currency");
				if (elCurrency != null)
				{
					var elCode = elCurrency.Element("Code");
					if (elCode != null)
					{
						return elCode.Value;
					}

					return string.Empty;
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Parses the whole text of g23; unparsable text gives zero, the same as an absent element.
		/// </summary>
		public decimal GetRateG23()
		{
			var elg23 = this.xdoc.Root.Element("g23");
			if (elg23 != null)
			{
				return XD3Helper.ParseDecimalFromXD3(elg23.Value);
			}

			return decimal.Zero;
		}

		/// <summary>
		/// OrganizationName wins when it has text, then ShortName, otherwise an empty string.
		/// GetG2Name applies the same rule to g2.
		/// </summary>
		public string GetG8Name()
		{
			var result = "";
			var elg8 = this.xdoc.Root.Element("g8");
			if (elg8 != null)
			{
				var elm10 = elg8.Element("OrganizationName");
				if (elm10 != null && !string.IsNullOrEmpty(elm10.Value))
				{
					result = elm10.Value;
				}
				else
				{
					var elG8ShortName = elg8.Element("ShortName");

					if (elG8ShortName != null && !string.IsNullOrEmpty(elG8ShortName.Value))
					{
						result = elG8ShortName.Value;
					}

				}
			}

			return result;
		}

		public string GetG2Name()
		{
			var result = "";
			var elg2 = this.xdoc.Root.Element("g2");
			if (elg2 != null)
			{
				var elm10 = elg2.Element("OrganizationName");
				if (elm10 != null && !string.IsNullOrEmpty(elm10.Value))
				{
					result = elm10.Value;
				}
				else
				{
					var elG2ShortName = elg2.Element("ShortName");

					if (elG2ShortName != null && !string.IsNullOrEmpty(elG2ShortName.Value))
					{
						result = elG2ShortName.Value;
					}

				}
			}

			return result;
		}

		/// <summary>
		/// Returns top-level Goodys items in document order. For each item marked IsTotalGoody 1
		/// with a non-empty ID, every ListGoodys item whose TotalGoodyID equals that ID is attached
		/// as a part. For example, Goodys A (total, ID X) and B, with ListGoodys P1 (X) and P2 (Y),
		/// give [A, B] with A.SubGoodys = [P1], and P2 appears nowhere.
		/// </summary>
		public List<XD3Goody> GetGoodys()
		{
			var res = new List<XD3Goody>();

			var elGoodyList = this.GetElGoodyItems();
			var elGoodyPartList = this.GetElListGoodyItems();

			foreach (var elGoody in elGoodyList)
			{
				var elIsTotal = elGoody.Element("IsTotalGoody");
				var isTotalGoody = elIsTotal != null && elIsTotal.Value == "1";
				var goody = new XD3Goody(elGoody, isTotalGoody, null);
				res.Add(goody);

				if (isTotalGoody)
				{
					var elID = elGoody.Element("ID");
					// A non-empty ID that is not a valid GUID makes Guid.Parse throw, and
					// TotalGoodyID is parsed the same way.
					var id = elID == null || string.IsNullOrEmpty(elID.Value) ? Guid.Empty : Guid.Parse(elID.Value);
					if (id != Guid.Empty)
					{
						foreach (var elGoodyPart in elGoodyPartList)
						{
							var elTotalGoodyID = elGoodyPart.Element("TotalGoodyID");
							var totalGoodyId = elTotalGoodyID == null || string.IsNullOrEmpty(elTotalGoodyID.Value)
								                   ? Guid.Empty
								                   : Guid.Parse(elTotalGoodyID.Value);
							if (id == totalGoodyId)
							{
								var part = new XD3Goody(elGoodyPart, false, goody);
								goody.SubGoodys.Add(part);
							}
						}
					}
				}
			}

			return res;
		}

		/// <summary>
		/// Copies Goodys/Item elements into a list, which is empty when Goodys is absent.
		/// GetElListGoodyItems does the same for ListGoodys.
		/// </summary>
		private List<XElement> GetElGoodyItems()
		{
			var lst = new List<XElement>();
			var elGoodys = this.xdoc.Root.Element("Goodys");
			if (elGoodys != null)
			{
				var items = elGoodys.Elements("Item");
				if (items != null)
				{
					foreach (var item in items)
					{
						lst.Add(item);
					}
				}
			}

			return lst;
		}

		private List<XElement> GetElListGoodyItems()
		{
			var lst = new List<XElement>();
			var elListGoodys = this.xdoc.Root.Element("ListGoodys");
			if (elListGoodys != null)
			{
				var items = elListGoodys.Elements("Item");
				if (items != null)
				{
					foreach (var item in items)
					{
						lst.Add(item);
					}
				}
			}

			return lst;
		}
	}
}
