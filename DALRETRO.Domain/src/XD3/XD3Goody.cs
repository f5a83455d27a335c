/*
 * Wraps one goods item element of an XD3 document and reads its fields on demand, querying the XML
 * again on every call. Absent or empty elements give null, empty strings, zero or empty lists
 * instead of errors, and numbers and dates are parsed through XD3Helper. The g40, g44 and g47
 * readers each walk a List of Item children and build one result object per item. A goody can be a
 * total item; XD3Reader.GetGoodys fills its SubGoodys list and sets each part's ParentGoody.
 */
namespace DALRETRO.Domain.XD3
{
	using System.Collections.Generic;
	using System.Xml.Linq;

	public class XD3Goody
	{
		private readonly XElement elGoody;
		private readonly bool isTotalGoody;
		private readonly XD3Goody parentGoody;
		/// <summary>
		/// Starts empty, and the constructor never adds to it; parts are added from outside after
		/// construction.
		/// </summary>
		private readonly List<XD3Goody> subGoodys = new List<XD3Goody>();

		public XD3Goody(XElement elGoody, bool isTotalGoody, XD3Goody parentGoody)
		{
			this.elGoody = elGoody;
			this.isTotalGoody = isTotalGoody;
			this.parentGoody = parentGoody;
		}

		public bool IsTotalGoody => this.isTotalGoody;

		public XD3Goody ParentGoody => this.parentGoody;

		/// <summary>
		/// Returns the live list, so anything added through this property changes the goody itself.
		/// </summary>
		public List<XD3Goody> SubGoodys => this.subGoodys;

		/// <summary>
		/// Null when GoodyNum is absent or empty. A non-numeric value makes int.Parse throw a
		/// FormatException instead of returning null.
		/// </summary>
		public int? GetGoodyNum()
		{
			var elem = this.elGoody.Element("GoodyNum");
			if (elem != null && !string.IsNullOrEmpty(elem.Value))
			{
				return int.Parse(elem.Value);
			}
			return null;
		}

		/// <summary>
		/// Null when g31 is absent; otherwise each call returns a new wrapper over the element, so
		/// callers never share an instance.
		/// </summary>
		public XD3G31 GetG31()
		{
			var elG31 = this.elGoody.Element("g31");
			if (elG31 != null)
			{
				var g31 = new XD3G31(elG31);
				return g31;
			}

			return null;
		}

		public XD3G34 GetG34()
		{
			var elg34 = this.elGoody.Element("g34");
			if (elg34 != null)
			{
				var g34 = new XD3G34(elg34);
				return g34;
			}

			return null;
		}

		/// <summary>
		/// Returns the full text of g33, including text of nested elements, or an empty string when
		/// g33 is absent.
		/// </summary>
		public string GetG33()
		{
			var elg33 = this.elGoody.Element("g33");
			if (elg33 != null)
			{
				return elg33.Value;
			}

			return string.Empty;
		}

		public XD3G41 GetG41()
		{
			var elg41 = this.elGoody.Element("g41");
			if (elg41 != null)
			{
				var g41 = new XD3G41(elg41);
				return g41;
			}

			return null;
		}

		/// <summary>
		/// Raw text of RestrictionSign_astana1, or an empty string when the element is absent.
		/// </summary>
		public string GetRestrictionSign_astana1()
		{
			var el = this.elGoody.Element("RestrictionSign_astana1");
			if (el != null)
			{
				return el.Value;
			}
			return string.Empty;
		}

		/// <summary>
		/// Builds one XD3G44Item per g44/List/Item. Text fields default to empty strings, while the
		/// dates and PriznacDocNum are set only when their elements have text.
		/// </summary>
		public List<XD3G44Item> GetG44()
		{
			var result = new List<XD3G44Item>();

			var elG44 = this.elGoody.Element("g44");
			if (elG44 != null)
			{
				var elList = elG44.Element("List");
				if (elList != null)
				{
					var items = elList.Elements("Item");
					if (items != null)
					{
						foreach (var item in items)
						{
							var g44Item = new XD3G44Item();

							var elDocumentCode = item.Element("DocumentCode");
							g44Item.DocumentCode = elDocumentCode == null ? string.Empty : elDocumentCode.Value;

							var elDocumentDate = item.Element("DocumentDate");
							if (elDocumentDate != null && !string.IsNullOrEmpty(elDocumentDate.Value))
							{
								// Only the date part is kept. A malformed date makes XD3Helper
								// throw, which aborts the whole list rather than skipping the
								// item.
								g44Item.DocumentDate = XD3Helper.ParseDateFromXD3(elDocumentDate.Value);
							}

							var elDocumentNum = item.Element("DocumentNum");
							g44Item.DocumentNum = elDocumentNum == null ? string.Empty : elDocumentNum.Value;

							// PriznacDocNum is shifted down by one: 0 becomes empty, 1 becomes 0,
							// and so on up to 4 becoming 3. Any other value leaves the property
							// unset.
							var elPriznacDocNum = item.Element("PriznacDocNum");
							if (elPriznacDocNum != null && !string.IsNullOrEmpty(elPriznacDocNum.Value))
							{
								switch (elPriznacDocNum.Value)
								{
									case "0": g44Item.PriznacDocNum = "";
										break;
									case "1": g44Item.PriznacDocNum = "0";
										break;
									case "2": g44Item.PriznacDocNum = "1";
										break;
									case "3": g44Item.PriznacDocNum = "2";
										break;
									case "4": g44Item.PriznacDocNum = "3";
										break;
								}
							}

							var elTemporaryImportDate = item.Element("TemporaryImportDate");
							if (elTemporaryImportDate != null && !string.IsNullOrEmpty(elTemporaryImportDate.Value))
							{
								g44Item.TemporaryImportDate = XD3Helper.ParseDateFromXD3(elTemporaryImportDate.Value);
							}

							result.Add(g44Item);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Builds one XD3G40Item per g40/List/Item. Several XML names map to differently named
		/// properties: NetWeight to NettoPrevDT, CustomsCost to CustomsCostPrevDT, CustomMinus to
		/// CustomsCostWriteOff, and the supplementary quantity to QtyWriteOff.
		/// </summary>
		public List<XD3G40Item> GetG40()
		{
			var result = new List<XD3G40Item>();

			var elG40 = this.elGoody.Element("g40");
			if (elG40 != null)
			{
				var elList = elG40.Element("List");
				if (elList != null)
				{
					var items = elList.Elements("Item");
					if (items != null)
					{
						foreach (var item in items)
						{
							var g40Item = new XD3G40Item();

							var elCodeCustom = item.Element("CodeCustom");
							g40Item.CodeCustom = elCodeCustom == null ? string.Empty : elCodeCustom.Value;

							var elDocDate = item.Element("DocDate");
							if (elDocDate != null && !string.IsNullOrEmpty(elDocDate.Value))
							{
								g40Item.DocDate= XD3Helper.ParseDateFromXD3(elDocDate.Value);
							}

							var elDocNumber = item.Element("DocNumber");
							g40Item.DocNumber = elDocNumber == null ? string.Empty : elDocNumber.Value;

							var elGoodNumber = item.Element("GoodNumber");
							g40Item.GoodNumber = elGoodNumber == null ? string.Empty : elGoodNumber.Value;

							var elNetWeightQuantity = item.Element("NetWeightQuantity");
							if (elNetWeightQuantity != null && !string.IsNullOrEmpty(elNetWeightQuantity.Value))
							{
								g40Item.NetWeightQuantity = XD3Helper.ParseDecimalFromXD3(elNetWeightQuantity.Value);
							}

							var elNetWeight = item.Element("NetWeight");
							if (elNetWeight != null && !string.IsNullOrEmpty(elNetWeight.Value))
							{
								g40Item.NettoPrevDT = XD3Helper.ParseDecimalFromXD3(elNetWeight.Value);
							}

							// Local helper that reads SupplementaryGoodsQuantity. It always
							// returns a unit, so a missing block gives a quantity of zero and a
							// null Code.
							XD3Unit GetUnit(XElement element)
							{
								var elSupplementaryGoodsQuantity = element.Element("SupplementaryGoodsQuantity");
								var unit = new XD3Unit();
								if (elSupplementaryGoodsQuantity != null)
								{
									var elQuantityGoods = elSupplementaryGoodsQuantity.Element("QuantityGoods");
									if (elQuantityGoods != null && !string.IsNullOrEmpty(elQuantityGoods.Value))
									{
										unit.QuantityGoods = XD3Helper.ParseDecimalFromXD3(elQuantityGoods.Value);
									}

									var elUnit = elSupplementaryGoodsQuantity.Element("Unit");
									if (elUnit != null)
									{
										var elUnitCode = elUnit.Element("Code");
										unit.Code = elUnitCode == null ? string.Empty : elUnitCode.Value;

										var elUnitShortName = elUnit.Element("ShortName");
										unit.ShortName = elUnitShortName == null ? string.Empty : elUnitShortName.Value;

										var elUnitShortNameEK = elUnit.Element("ShortName_EK");
										unit.ShortName_EK = elUnitShortNameEK == null ? string.Empty : elUnitShortNameEK.Value;

										var elUnitShortName2 = elUnit.Element("ShortName2");
										unit.ShortName2 = elUnitShortName2 == null ? string.Empty : elUnitShortName2.Value;
									}
								}

								return unit;
							}

							var goodyUnit = GetUnit(item);
							// Only the unit code and the quantity are kept; the short names read
							// by GetUnit are discarded with the local unit.
							g40Item.Unit = goodyUnit.Code;
							g40Item.QtyWriteOff = goodyUnit.QuantityGoods;

							var elCustomsCost = item.Element("CustomsCost");
							if (elCustomsCost != null && !string.IsNullOrEmpty(elCustomsCost.Value))
							{
								g40Item.CustomsCostPrevDT = XD3Helper.ParseDecimalFromXD3(elCustomsCost.Value);
							}

							var elCustomMinus = item.Element("CustomMinus");
							if (elCustomMinus != null && !string.IsNullOrEmpty(elCustomMinus.Value))
							{
								g40Item.CustomsCostWriteOff = XD3Helper.ParseDecimalFromXD3(elCustomMinus.Value);
							}

							var elTNVEDCode = item.Element("TNVEDCode");
							if (elTNVEDCode != null && !string.IsNullOrEmpty(elTNVEDCode.Value))
							{
								// TnvedCode is assigned only when the element has text; otherwise
								// it keeps its initial value rather than becoming an empty string.
								g40Item.TnvedCode = elTNVEDCode.Value;
							}

							var elIsCalculatable = item.Element("IsCalculatable");
							// Only the text 1 gives true. Any other non-empty text gives false,
							// and a missing or empty element leaves the default.
							if (elIsCalculatable != null && !string.IsNullOrEmpty(elIsCalculatable.Value))
							{
								g40Item.IsCalculatable = elIsCalculatable.Value == "1";
							}

							result.Add(g40Item);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Reads g42/Count. Returns zero when the element is absent, empty or unparsable, because
		/// XD3Helper returns zero on failure.
		/// </summary>
		public decimal GetInvoiceCost()
		{
			var elg42 = this.elGoody.Element("g42");
			if (elg42 != null)
			{
				var elCount = elg42.Element("Count");
				if (elCount != null && !string.IsNullOrEmpty(elCount.Value))
				{
					return XD3Helper.ParseDecimalFromXD3(elCount.Value);
				}
			}

			return decimal.Zero;
		}

		/// <summary>
		/// g45, g35 and g38 are single-value elements, each parsed the same way and each giving
		/// zero when absent, empty or unparsable.
		/// </summary>
		public decimal GetCustomsCost()
		{
			var elg45 = this.elGoody.Element("g45");
			if (elg45 != null && !string.IsNullOrEmpty(elg45.Value))
			{
				return XD3Helper.ParseDecimalFromXD3(elg45.Value);
			}

			return decimal.Zero;
		}

		public decimal GetBrutto()
		{
			var elg35 = this.elGoody.Element("g35");
			if (elg35 != null && !string.IsNullOrEmpty(elg35.Value))
			{
				return XD3Helper.ParseDecimalFromXD3(elg35.Value);
			}

			return decimal.Zero;
		}

		public decimal GetNetto()
		{
			var elg38 = this.elGoody.Element("g38");
			if (elg38 != null && !string.IsNullOrEmpty(elg38.Value))
			{
				return XD3Helper.ParseDecimalFromXD3(elg38.Value);
			}

			return decimal.Zero;
		}

		/// <summary>
		/// Always returns an object. When g37 is absent, its three parts stay at their initial
		/// values; when only a part is missing, that part becomes an empty string.
		/// </summary>
		public XD3G37 GetG37()
		{
			var result = new XD3G37();

			var elg37 = this.elGoody.Element("g37");
			if (elg37 != null)
			{
				var elG37_1 = elg37.Element("G37_1");
				result.G37_1 = elG37_1 == null ? string.Empty : elG37_1.Value;

				var elG37_2 = elg37.Element("G37_2");
				result.G37_2 = elG37_2 == null ? string.Empty : elG37_2.Value;

				var elG37_3 = elg37.Element("G37_3");
				result.G37_3 = elG37_3 == null ? string.Empty : elG37_3.Value;
			}

			return result;
		}

		/// <summary>
		/// Builds one XD3G47Item per g47/List/Item. PaymentAmount is set only when its element has
		/// text, and the other fields fall back to empty strings.
		/// </summary>
		public List<XD3G47Item> GetG47()
		{
			var result = new List<XD3G47Item>();

			var elG47 = this.elGoody.Element("g47");
			if (elG47 != null)
			{
				var elList = elG47.Element("List");
				if (elList != null)
				{
					var items = elList.Elements("Item");
					if (items != null)
					{
						foreach (var item in items)
						{
							var g47Item = new XD3G47Item();

							var elPaymentModeCode = item.Element("PaymentModeCode");
							g47Item.PaymentModeCode = elPaymentModeCode == null ? string.Empty : elPaymentModeCode.Value;

							var elRateDisplayed = item.Element("RateDisplayed");
							g47Item.RateDisplayed = elRateDisplayed == null ? string.Empty : elRateDisplayed.Value;

							var elPaymentAmount = item.Element("PaymentAmount");
							if (elPaymentAmount != null && !string.IsNullOrEmpty(elPaymentAmount.Value))
							{
								g47Item.PaymentAmount = XD3Helper.ParseDecimalFromXD3(elPaymentAmount.Value);
							}

							var elPaymentCode = item.Element("PaymentCode");
							g47Item.PaymentCode = elPaymentCode == null ? string.Empty : elPaymentCode.Value;

							result.Add(g47Item);
						}
					}
				}
			}

			return result;
		}
	}
}
