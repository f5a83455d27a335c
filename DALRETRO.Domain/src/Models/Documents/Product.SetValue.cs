/*
 * Fills one member of a Product from a ParameterType kind and an untyped object, so that code
 * holding values as kind-and-object pairs can write them into a product without naming each
 * member. SetValue switches on the kind, casts the object to that member's type (string, int?,
 * decimal?, DateTime?, bool? or byte?) and assigns it. Nothing is read back, derived or returned
 * in this method. Because every target type accepts null, passing null sets the chosen member to
 * null. Kinds with no member to receive them, and kinds outside the listed cases, throw a plain
 * Exception whose Russian message names the kind.
 */
using DALRETRO.Domain.Enum;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALRETRO.Domain.Models.Documents
{
    public partial class Product : EntityBase, IMNRProduct, IPaymentProduct, IProductDocs
	{
		/// <summary>
		/// The caller must box value as exactly the type the chosen case casts to, because C#
		/// unboxing does no numeric or text conversion. For example, with parameterType Position, a
		/// boxed int 5 or null succeeds, but a boxed long 5 or the string "5" throws
		/// InvalidCastException. The cast comes before the assignment in each case, so a failed
		/// cast leaves the product as it was.
		/// </summary>
		public void SetValue(DALRETRO.Domain.Enum.ParameterType parameterType, string userFieldName, object value)
		{
			// Exactly one case runs per call. Nothing follows the switch, so the cases that end in
			// break and the later ones that end in return both leave the method at the same point.
			// Code added after the switch would run only for the break cases.
			switch (parameterType)
			{
			case DALRETRO.Domain.Enum.ParameterType.Position:
			{
				// Position accepts a boxed int or null, and null sets it to null. A boxed short or
				// long throws, even when its number would fit in an int.
				this.Position = (int?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.Name:
			{
				// A string cast passes null through and throws for any other type. A boxed number
				// is not turned into text, so a caller holding a number must call ToString itself.
				this.Name = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.TnvedCode:
			{
				// TnvedCode is kept exactly as the string passed, so leading zeros survive only if
				// the caller supplies the code as text; a boxed number would throw at this cast.
				this.TnvedCode = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.IntellectPropertySign:
			{
				this.IntellectPropertySign = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DopCode:
			{
				this.DopCode = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.RestrictionSign:
			{
				this.RestrictionSign = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.GroupAttr:
			{
				this.GroupAttr = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.InvoiceCost:
			{
				// InvoiceCost and the other decimal? cases need a boxed decimal. For example,
				// 12.5m or null works, while a double 12.5 or an int 12 throws
				// InvalidCastException, so values read as double must be converted to decimal
				// before boxing.
				this.InvoiceCost = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.QtyTransp:
			{
				this.QtyTransp = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.PhysicalQty1:
			{
				this.PhysicalQty1 = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.PhysicalQty2:
			{
				this.PhysicalQty2 = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.Netto:
			{
				this.Netto = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.NettoWp:
			{
				this.NettoWp = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.Brutto:
			{
				this.Brutto = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.PackCount:
			{
				// PackCount, PackCountPart and IndivPackCount take counts only as a boxed int. A
				// decimal count such as 3m throws rather than being truncated to 3.
				this.PackCount = (int?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.PackCountPart:
			{
				this.PackCountPart = (int?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.IndivPackCount:
			{
				this.IndivPackCount = (int?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.Article:
			{
				// Each string case stores the caller's string as given, with no trimming, length
				// check or change of empty to null in this method.
				this.Article = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.OldIdentifier:
			{
				this.OldIdentifier = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.Manufacturer:
			{
				this.Manufacturer = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.ProductBrand:
			{
				// The ProductBrand kind writes the member named Brand, so searching for
				// ProductBrand will not lead to the member that is set.
				this.Brand = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.ProductModel:
			{
				// Likewise, ProductModel writes the member named Model.
				this.Model = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.SerialNum:
			{
				this.SerialNum = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.Trademark:
			{
				this.Trademark = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.Dimension:
			{
				this.Dimension = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.ReleaseDate:
			{
				// ReleaseDate needs a boxed DateTime or null. A date still held as text must be
				// parsed by the caller first, or the cast throws.
				this.ReleaseDate = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.Gost:
			{
				this.Gost = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.Grade:
			{
				this.Grade = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.Grades4403:
			{
				this.Grades4403 = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.KindOfWood:
			{
				this.KindOfWood = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.ArticleDT:
			{
				this.ArticleDT = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.ModelAutomobile:
			{
				this.ModelAutomobile = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.YearOfConstruct:
			{
				// YearOfConstruct is stored as DateTime?, so a year held as an int must be turned
				// into a DateTime by the caller; the boxed int would throw here.
				this.YearOfConstruct = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.EngineVolume:
			{
				// EngineVolume needs a boxed decimal. A volume read as the int 1600 throws until
				// it is boxed as 1600m.
				this.EngineVolume = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.VinCode:
			{
				this.VinCode = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.BodyNumber:
			{
				this.BodyNumber = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.EngineNumber:
			{
				this.EngineNumber = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.ChassisNumber:
			{
				this.ChassisNumber = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.CabinNumber:
			{
				this.CabinNumber = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.EnergyValue:
			{
				// EnergyValue is decimal? and EnergyEdIzm below is a string. Each is set by its
				// own call, and this method does not check one against the other.
				this.EnergyValue = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.EnergyEdIzm:
			{
				this.EnergyEdIzm = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.Mileage:
			{
				this.Mileage = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.MNR:
			{
				this.MNR = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.InvoiceNumber:
			{
				this.InvoiceNumber = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.InvoiceDate:
			{
				this.InvoiceDate = (DateTime?)value;
				break;
			}
			// Each kind from G13a to G23 writes the member with the same name, and every one of
			// them needs a boxed decimal or null.
			case DALRETRO.Domain.Enum.ParameterType.G13a:
			{
				this.G13a = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.G13b:
			{
				this.G13b = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.G14a:
			{
				this.G14a = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.G14b:
			{
				this.G14b = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.G14v:
			{
				this.G14v = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.G14g:
			{
				this.G14g = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.G15:
			{
				this.G15 = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.G16:
			{
				this.G16 = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.G17:
			{
				this.G17 = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.G18:
			{
				this.G18 = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.G19:
			{
				this.G19 = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.G21:
			{
				this.G21 = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.G22:
			{
				this.G22 = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.G23:
			{
				this.G23 = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.PalleteQuantity:
			{
				this.PalleteQuantity = (int?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.PalleteDescription:
			{
				this.PalleteDescription = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.PackDescription:
			{
				this.PackDescription = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.TariffRateAttribute:
			{
				this.TariffRateAttribute = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.RegNoOIS:
			{
				this.RegNoOIS = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.MadeInKaz:
			{
				// MadeInKaz accepts a boxed bool or null, and null is stored as null, not as
				// false. A boxed int 1 or the string "true" throws instead of being read as true.
				this.MadeInKaz = (bool?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.CarCost:
			{
				this.CarCost = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.AddExpenses1:
			{
				// The AddExpenses1 to AddExpenses10 kinds write the lowercase-named members
				// addExpenses1 to addExpenses10. The DT, IdentifierG31, CustomsCost, G44 and Sbor
				// cases below do the same; these are the only cases here that assign lowercase
				// names.
				this.addExpenses1 = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.AddExpenses2:
			{
				this.addExpenses2 = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.AddExpenses3:
			{
				this.addExpenses3 = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.AddExpenses4:
			{
				this.addExpenses4 = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.AddExpenses5:
			{
				this.addExpenses5 = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.AddExpenses6:
			{
				this.addExpenses6 = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.AddExpenses7:
			{
				this.addExpenses7 = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.AddExpenses8:
			{
				this.addExpenses8 = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.AddExpenses9:
			{
				this.addExpenses9 = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.AddExpenses10:
			{
				this.addExpenses10 = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DTGoodsNumeric:
			{
				// DTGoodsNumeric and DTListNumeric need a boxed int. A number parsed from a source
				// as long or decimal throws here.
				this.dtGoodsNumeric = (int?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DTListNumeric:
			{
				this.dtListNumeric = (int?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.IdentifierG31:
			{
				this.identifierG31 = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.CustomsCost:
			{
				// CustomsCost needs a boxed decimal, the same as the write-off, remainder and
				// previous-DT customs cost kinds further down.
				this.customsCost = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.G44ContractName:
			{
				this.g44ContractName = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.G44ContractDate:
			{
				// The G44 contract and invoice dates take DateTime? like every other date kind in
				// this switch, and none of them accepts a date as a string.
				this.g44ContractDate = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.G44InvoiceName:
			{
				this.g44InvoiceName = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.G44InvoiceDate:
			{
				this.g44InvoiceDate = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.Sbor:
			{
				this.sbor = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.Contractor:
			{
				this.Contractor = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.QtyWriteOff:
			{
				// The write-off, remainder and receipt-total kinds from here on are plain stores,
				// and this method does not recompute one from another. For example, setting
				// QtyWriteOff leaves any remainder or after-write-off quantity unchanged until
				// that kind is set by its own call.
				this.QtyWriteOff = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.RateWriteOff:
			{
				this.RateWriteOff = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.QtyDefect:
			{
				this.QtyDefect = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.ReceiptNumDT:
			{
				this.ReceiptNumDT = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.TotalInvoicePrice:
			{
				this.TotalInvoicePrice = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.ReceiptTotalCustomsCost:
			{
				this.ReceiptTotalCustomsCost = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.CurrencyRate:
			{
				this.CurrencyRate = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.PriceWriteOff:
			{
				this.PriceWriteOff = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.CustomsCostWriteOff:
			{
				this.CustomsCostWriteOff = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.ReceiptTotalBrutto:
			{
				this.ReceiptTotalBrutto = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.ReceiptTotalNetto:
			{
				this.ReceiptTotalNetto = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.WeightWriteOff:
			{
				this.WeightWriteOff = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.NumPT:
			{
				this.NumPT = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DatePT:
			{
				this.DatePT = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.RemainTotalQty:
			{
				this.RemainTotalQty = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.RemainDetailQty:
			{
				this.RemainDetailQty = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.MnrAstana:
			{
				this.MnrAstana = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.BruttoWriteOff:
			{
				this.BruttoWriteOff = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DutyRate:
			{
				// DutyRate, AntidempingRate and NDSRate are strings, while their Sum partners are
				// decimal?. A rate passed as a boxed decimal therefore throws, so rates must be
				// passed as text and sums as decimals.
				this.DutyRate = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DutySum:
			{
				this.DutySum = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.AntidempingRate:
			{
				this.AntidempingRate = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.AntidempingSum:
			{
				this.AntidempingSum = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.NDSRate:
			{
				this.NDSRate = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.NDSSum:
			{
				this.NDSSum = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.Procedure:
			{
				this.Procedure = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.NumDogovor:
			{
				this.NumDogovor = (string)value;
				break;
			}
			// The ten numbered document groups follow one pattern. For N from 1 to 10,
			// DocumentNumberN is a string, and DocumentDateN, DocumentStartDateN,
			// DocumentStopDateN and DocumentPresentingDateN are DateTime?. DocumentCodeN is not
			// stored and throws in the grouped case further down.
			case DALRETRO.Domain.Enum.ParameterType.DocumentNumber1:
			{
				this.DocumentNumber1 = (string)value;
				break;
			}
			// The dates are not checked against each other here, so a stop date earlier than its
			// start date is stored as given.
			case DALRETRO.Domain.Enum.ParameterType.DocumentDate1:
			{
				this.DocumentDate1 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentStartDate1:
			{
				this.DocumentStartDate1 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentStopDate1:
			{
				this.DocumentStopDate1 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentPresentingDate1:
			{
				this.DocumentPresentingDate1 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentNumber2:
			{
				this.DocumentNumber2 = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentDate2:
			{
				this.DocumentDate2 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentStartDate2:
			{
				this.DocumentStartDate2 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentStopDate2:
			{
				this.DocumentStopDate2 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentPresentingDate2:
			{
				this.DocumentPresentingDate2 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentNumber3:
			{
				this.DocumentNumber3 = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentDate3:
			{
				this.DocumentDate3 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentStartDate3:
			{
				this.DocumentStartDate3 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentStopDate3:
			{
				this.DocumentStopDate3 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentPresentingDate3:
			{
				this.DocumentPresentingDate3 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentNumber4:
			{
				this.DocumentNumber4 = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentDate4:
			{
				this.DocumentDate4 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentStartDate4:
			{
				this.DocumentStartDate4 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentStopDate4:
			{
				this.DocumentStopDate4 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentPresentingDate4:
			{
				this.DocumentPresentingDate4 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentNumber5:
			{
				this.DocumentNumber5 = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentDate5:
			{
				this.DocumentDate5 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentStartDate5:
			{
				this.DocumentStartDate5 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentStopDate5:
			{
				this.DocumentStopDate5 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentPresentingDate5:
			{
				this.DocumentPresentingDate5 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentNumber6:
			{
				this.DocumentNumber6 = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentDate6:
			{
				this.DocumentDate6 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentStartDate6:
			{
				this.DocumentStartDate6 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentStopDate6:
			{
				this.DocumentStopDate6 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentPresentingDate6:
			{
				this.DocumentPresentingDate6 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentNumber7:
			{
				this.DocumentNumber7 = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentDate7:
			{
				this.DocumentDate7 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentStartDate7:
			{
				this.DocumentStartDate7 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentStopDate7:
			{
				this.DocumentStopDate7 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentPresentingDate7:
			{
				this.DocumentPresentingDate7 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentNumber8:
			{
				this.DocumentNumber8 = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentDate8:
			{
				this.DocumentDate8 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentStartDate8:
			{
				this.DocumentStartDate8 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentStopDate8:
			{
				this.DocumentStopDate8 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentPresentingDate8:
			{
				this.DocumentPresentingDate8 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentNumber9:
			{
				this.DocumentNumber9 = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentDate9:
			{
				this.DocumentDate9 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentStartDate9:
			{
				this.DocumentStartDate9 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentStopDate9:
			{
				this.DocumentStopDate9 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentPresentingDate9:
			{
				this.DocumentPresentingDate9 = (DateTime?)value;
				break;
			}
			// Group 10 is the last numbered group handled by this switch, and a number above 10
			// has no case.
			case DALRETRO.Domain.Enum.ParameterType.DocumentNumber10:
			{
				this.DocumentNumber10 = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentDate10:
			{
				this.DocumentDate10 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentStartDate10:
			{
				this.DocumentStartDate10 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentStopDate10:
			{
				this.DocumentStopDate10 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.DocumentPresentingDate10:
			{
				this.DocumentPresentingDate10 = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.G40DocCode:
			{
				// G40DocCode throws the same unsupported-parameter exception as the grouped kinds
				// further down, although the other G40 kinds that follow all store values. The
				// Russian message says the parameter is unsupported and quotes the kind's name
				// from Enum.GetName.
				throw new Exception(string.Format("Неподдерживаемый параметр \"{0}\".", System.Enum.GetName(typeof(DALRETRO.Domain.Enum.ParameterType), parameterType)));
			}
			case DALRETRO.Domain.Enum.ParameterType.G40NumDT:
			{
				this.G40NumDT = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.G40NumProduct:
			{
				// G40NumProduct is int? while G40NumDT above is a string, so a DT number passed as
				// a number throws, and a product number passed as text also throws.
				this.G40NumProduct = (int?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.G40NettoWriteOff:
			{
				this.G40NettoWriteOff = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.G40Netto:
			{
				this.G40Netto = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.G40Qty:
			{
				this.G40Qty = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.G40Tnved:
			{
				this.G40Tnved = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.FSProcedure:
			{
				// FSProcedure is the only byte? target in this switch, so it needs a boxed byte. A
				// boxed int 4 throws even though 4 fits in a byte, so the caller must cast to byte
				// before boxing.
				this.FSProcedure = (byte?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.FSNumDT:
			{
				this.FSNumDT = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.FSDateDT:
			{
				this.FSDateDT = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.FSGoodyNum:
			{
				// FSGoodyNum needs a boxed int, unlike FSNumDT and FSIdentifier, which take
				// strings.
				this.FSGoodyNum = (int?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.FSIdentifier:
			{
				this.FSIdentifier = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.IsEquipment:
			{
				// IsEquipment keeps null as a state of its own, separate from false.
				this.IsEquipment = (bool?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.QtyRemainder:
			{
				this.QtyRemainder = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.QtyAfterWriteOff:
			{
				this.QtyAfterWriteOff = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.NettoRemainder:
			{
				this.NettoRemainder = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.NettoAfterWriteOff:
			{
				this.NettoAfterWriteOff = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.CustomsCostRemainder:
			{
				this.CustomsCostRemainder = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.CustomsCostAfterWriteOff:
			{
				this.CustomsCostAfterWriteOff = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.NettoPrevDT:
			{
				this.NettoPrevDT = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.BruttoPrevDT:
			{
				this.BruttoPrevDT = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.CustomsCostPrevDT:
			{
				this.CustomsCostPrevDT = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.FSDateWriteOff:
			{
				this.FSDateWriteOff = (DateTime?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.FSNumStatement:
			{
				this.FSNumStatement = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.OrderNum:
			{
				this.OrderNum = (int?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.NumPrevDT:
			{
				this.NumPrevDT = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.ProcPrevDT:
			{
				this.ProcPrevDT = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.SborPrevDT:
			{
				this.SborPrevDT = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.CalcInG47:
			{
				// CalcInG47 needs a boxed int, and a boxed bool or byte throws.
				this.CalcInG47 = (int?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.BruttoRemainder:
			{
				this.BruttoRemainder = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.InvoiceCostRemainder:
			{
				this.InvoiceCostRemainder = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.BruttoAfterWriteOff:
			{
				this.BruttoAfterWriteOff = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.InvoiceCostAfterWriteOff:
			{
				this.InvoiceCostAfterWriteOff = (decimal?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.ReceiptNumDTExists:
			{
				// ReceiptNumDTExists and ReceiptIdentifierExists are stored as given. This method
				// does not look at ReceiptNumDT or any identifier to work them out.
				this.ReceiptNumDTExists = (bool?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.ReceiptIdentifierExists:
			{
				this.ReceiptIdentifierExists = (bool?)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.ConteinerNumber:
			{
				// ConteinerNumber writes the member ConteinerNumber, while the separate
				// ContainerNumber kind further down writes ContainerNumbers. These are two kinds
				// with two different members, and setting one leaves the other unchanged.
				this.ConteinerNumber = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.ShortName:
			{
				this.ShortName = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.ReceiptName:
			{
				this.ReceiptName = (string)value;
				break;
			}
			// None of these kinds has a member to receive a value in this method, so each one
			// throws a plain Exception instead of being ignored. A caller looping over many kinds
			// must skip these or catch the exception, or the whole fill stops at the first one.
			case DALRETRO.Domain.Enum.ParameterType.OriginCountry:
			case DALRETRO.Domain.Enum.ParameterType.InvoiceCostCurrency:
			case DALRETRO.Domain.Enum.ParameterType.QtyTranspUnit:
			case DALRETRO.Domain.Enum.ParameterType.IsPacking:
			case DALRETRO.Domain.Enum.ParameterType.CodePack:
			case DALRETRO.Domain.Enum.ParameterType.PackingView:
			case DALRETRO.Domain.Enum.ParameterType.IndivPack:
			case DALRETRO.Domain.Enum.ParameterType.PrefSbor:
			case DALRETRO.Domain.Enum.ParameterType.PrefDuty:
			case DALRETRO.Domain.Enum.ParameterType.PrefExcise:
			case DALRETRO.Domain.Enum.ParameterType.PrefNds:
			case DALRETRO.Domain.Enum.ParameterType.PhysicalQtyUnit1:
			case DALRETRO.Domain.Enum.ParameterType.PhysicalQtyUnit2:
			case DALRETRO.Domain.Enum.ParameterType.NomenclatureStatus:
			case DALRETRO.Domain.Enum.ParameterType.PalletePack:
			case DALRETRO.Domain.Enum.ParameterType.TransportMark:
			case DALRETRO.Domain.Enum.ParameterType.DocumentCode1:
			case DALRETRO.Domain.Enum.ParameterType.DocumentCode2:
			case DALRETRO.Domain.Enum.ParameterType.DocumentCode3:
			case DALRETRO.Domain.Enum.ParameterType.DocumentCode4:
			case DALRETRO.Domain.Enum.ParameterType.DocumentCode5:
			case DALRETRO.Domain.Enum.ParameterType.DocumentCode6:
			case DALRETRO.Domain.Enum.ParameterType.DocumentCode7:
			case DALRETRO.Domain.Enum.ParameterType.DocumentCode8:
			case DALRETRO.Domain.Enum.ParameterType.DocumentCode9:
			case DALRETRO.Domain.Enum.ParameterType.DocumentCode10:
			case DALRETRO.Domain.Enum.ParameterType.CarCostCurrency:
			case DALRETRO.Domain.Enum.ParameterType.DimensionsUnit:
			case DALRETRO.Domain.Enum.ParameterType.TraceableGoodsUnit:
			{
				// The message quotes the name from Enum.GetName, for example PrefNds, as an
				// unsupported parameter. Only a plain Exception is thrown, so catching code can
				// tell this error from the default-branch error only by its message text.
				throw new Exception(string.Format("Неподдерживаемый параметр \"{0}\".", System.Enum.GetName(typeof(DALRETRO.Domain.Enum.ParameterType), parameterType)));
			}
			case DALRETRO.Domain.Enum.ParameterType.ConsignorCity:
			{
				// The consignor kinds split the party into a name and separate region, city and
				// street-with-house strings, each set by its own call. The consignee kinds further
				// down use the same split.
				this.ConsignorCity = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.ConsignorRegion:
			{
				this.ConsignorRegion = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.ConsignorStreetHouse:
			{
				this.ConsignorStreetHouse = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.Consignor:
			{
				this.Consignor = (string)value;
				break;
			}
			case DALRETRO.Domain.Enum.ParameterType.InvoiceCostNat:
			{
				this.InvoiceCostNat = (decimal?)value;
				// InvoiceCostNat, RateNDS and PaymentNDS need boxed decimals. RateNDS differs from
				// the string NDSRate above in both its type and its target member.
				return;
			}
			case DALRETRO.Domain.Enum.ParameterType.RateNDS:
			{
				this.RateNDS = (decimal?)value;
				return;
			}
			case DALRETRO.Domain.Enum.ParameterType.PaymentNDS:
			{
				this.PaymentNDS = (decimal?)value;
				return;
			}
			case DALRETRO.Domain.Enum.ParameterType.OS:
			{
				// OS accepts a boxed bool or null, and a flag passed as an int or a string throws.
				this.OS = (bool?)value;
				return;
			}
			case DALRETRO.Domain.Enum.ParameterType.Consignee:
			{
				this.Consignee = (string)value;
				return;
			}
			case DALRETRO.Domain.Enum.ParameterType.ConsigneeRegion:
			{
				this.ConsigneeRegion = (string)value;
				return;
			}
			case DALRETRO.Domain.Enum.ParameterType.ConsigneeCity:
			{
				this.ConsigneeCity = (string)value;
				return;
			}
			case DALRETRO.Domain.Enum.ParameterType.ConsigneeStreetHouse:
			{
				this.ConsigneeStreetHouse = (string)value;
				return;
			}
			case DALRETRO.Domain.Enum.ParameterType.ContainerNumber:
			{
				// The ContainerNumber kind stores the whole string in ContainerNumbers without
				// splitting or validating it.
				this.ContainerNumbers = (string)value;
				return;
			}
			case DALRETRO.Domain.Enum.ParameterType.MarkingCodes:
			{
				// MarkingCodes is likewise stored as one string, exactly as passed.
				this.MarkingCodes = (string)value;
				return;
			}
			case DALRETRO.Domain.Enum.ParameterType.ProcessingProductsCost:
			{
				this.ProcessingProductsCost = (decimal?)value;
				return;
			}
			case DALRETRO.Domain.Enum.ParameterType.ExciseSeries:
			{
				this.ExciseSeries = (string)value;
				return;
			}
			case DALRETRO.Domain.Enum.ParameterType.ExciseFirstNumber:
			{
				// The excise first and last numbers are stored as strings, and this method does
				// not compare them, so a first number greater than the last is kept as given.
				this.ExciseFirstNumber = (string)value;
				return;
			}
			case DALRETRO.Domain.Enum.ParameterType.ExciseLastNumber:
			{
				this.ExciseLastNumber = (string)value;
				return;
			}
			case DALRETRO.Domain.Enum.ParameterType.MdpPartNumber:
			{
				// MdpPartNumber is the only int? among the cases that end in return. It needs a
				// boxed int, not a decimal.
				this.MdpPartNumber = (int?)value;
				return;
			}
			case DALRETRO.Domain.Enum.ParameterType.DimensionsLength:
			{
				// DimensionsLength, DimensionsWidth and DimensionsHeight are set one at a time.
				// DimensionsUnit is among the kinds that throw, so the unit of these numbers
				// cannot be set through this method.
				this.DimensionsLength = (decimal?)value;
				return;
			}
			case DALRETRO.Domain.Enum.ParameterType.DimensionsWidth:
			{
				this.DimensionsWidth = (decimal?)value;
				return;
			}
			case DALRETRO.Domain.Enum.ParameterType.DimensionsHeight:
			{
				this.DimensionsHeight = (decimal?)value;
				return;
			}
			case DALRETRO.Domain.Enum.ParameterType.Gtin:
			{
				// Gtin and Ntin are stored as strings without any format or check-digit validation
				// in this method.
				this.Gtin = (string)value;
				return;
			}
			case DALRETRO.Domain.Enum.ParameterType.Ntin:
			{
				this.Ntin = (string)value;
				return;
			}
			case DALRETRO.Domain.Enum.ParameterType.GoodyName:
			{
				this.GoodyName = (string)value;
				return;
			}
			case DALRETRO.Domain.Enum.ParameterType.CSLimitDate:
			{
				// CSLimitDate is the last case that stores a value, and it needs a boxed DateTime
				// or null.
				this.CSLimitDate = (DateTime?)value;
				return;
			}
			default:
			{
				// Any kind without its own case lands here, including a number cast to
				// ParameterType that has no named member; for that number Enum.GetName returns
				// null and the quotes in the message hold no name. This Russian message calls the
				// parameter unknown rather than unsupported, which separates an unhandled kind
				// from a listed kind that has no member to store into.
				throw new Exception(string.Format("Неизвестный параметр \"{0}\".", System.Enum.GetName(typeof(DALRETRO.Domain.Enum.ParameterType), parameterType)));
			}
			}
		}
	}
}
