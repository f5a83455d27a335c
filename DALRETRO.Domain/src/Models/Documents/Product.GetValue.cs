/*
 * Reads one field of a product row, chosen by a ParameterType key, and returns it as an untyped
 * object, so callers can fetch any column through one entry point. GetValue is a single large
 * switch. Most cases return the stored property as is. Lookup references are reduced to their
 * name, code, display name or currency and country letters, and nullable numbers can be turned
 * into zero on request. A few stored codes become fixed text labels, container data goes through
 * JoinContainerValues, and user-defined fields go to UserFieldsHelper. A key with no case throws,
 * so every ParameterType member that callers use needs a case here.
 */
using Cat.Desktop.SDK.Helpers;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.UserField;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations.Schema;


namespace DALRETRO.Domain.Models.Documents
{
	public partial class Product : EntityBase, IMNRProduct, IPaymentProduct, IProductDocs
	{

		/// <summary>
		/// Returns the value of the product attribute that parameterType selects. userFieldName is
		/// read only by the UserField case. returnNullAsZero is read only by the nullable numeric
		/// cases that test it and by the user-field call. The return type is object, so a null
		/// decimal? or int? boxes to a plain null reference, not to an empty Nullable, and callers
		/// must check for null before unboxing. Decimal keys box a decimal and count keys box an
		/// int, so a caller that unboxes must know which type the key gives.
		/// </summary>
		public Object GetValue(ParameterType parameterType, string userFieldName = "", Boolean returnNullAsZero = false)
		{
			// Every case returns at once, so control never falls from one case into the next. Keys
			// listed back to back with no statement between them share one return.
			switch (parameterType)
			{
				case ParameterType.Position:
					return Position;
				case ParameterType.Name:
					return Name;
				case ParameterType.TnvedCode:
					return TnvedCode;
				case ParameterType.IntellectPropertySign:
					return IntellectPropertySign;
				case ParameterType.DopCode:
					return DopCode;
				case ParameterType.RestrictionSign:
					return RestrictionSign;
				case ParameterType.GroupAttr:
					return GroupAttr;
				case ParameterType.OriginCountry:
					// Lookup references such as Country give "" when unset, so these text keys
					// never give null. Plain string properties such as Name above are returned as
					// stored and may be null.
					return Country == null ? "" : Country.Name;
				case ParameterType.InvoiceCost:
					// This is the null rule used by the numeric keys. A set value is returned
					// untouched. An unset value gives null when returnNullAsZero is false and a
					// boxed decimal 0 when it is true. Example: InvoiceCost null with the flag
					// true returns 0m, and InvoiceCost 12.5 returns 12.5 whatever the flag.
					return InvoiceCost == null ? returnNullAsZero == false ? InvoiceCost : (decimal?)0 : InvoiceCost;
				case ParameterType.QtyTransp:
					return QtyTransp == null ? returnNullAsZero == false ? QtyTransp : (decimal?)0 : QtyTransp;
				case ParameterType.QtyTranspUnit:
					// QtyTranspUnit is read from the Unit reference, not from a property named
					// after the key.
					return Unit == null ? "" : Unit.Name;
				case ParameterType.PhysicalQty1:
					return PhysicalQty1 == null ? returnNullAsZero == false ? PhysicalQty1 : (decimal?)0 : PhysicalQty1;
				case ParameterType.PhysicalQtyUnit1:
					return PhysicalQtyUnit1 == null ? "" : PhysicalQtyUnit1.Name;
				case ParameterType.PhysicalQty2:
					return PhysicalQty2 == null ? returnNullAsZero == false ? PhysicalQty2 : (decimal?)0 : PhysicalQty2;
				case ParameterType.PhysicalQtyUnit2:
					return PhysicalQtyUnit2 == null ? "" : PhysicalQtyUnit2.Name;
				case ParameterType.Netto:
					return Netto == null ? returnNullAsZero == false ? Netto : (decimal?)0 : Netto;
				case ParameterType.NettoWp:
					return NettoWp == null ? returnNullAsZero == false ? NettoWp : (decimal?)0 : NettoWp;
				case ParameterType.Brutto:
					return Brutto == null ? returnNullAsZero == false ? Brutto : (decimal?)0 : Brutto;
				case ParameterType.IsPacking:
					// The result starts empty, so an unset IsPacking, or any code other than 0, 1
					// or 2, falls through and returns "".
					var ret = "";
					var isPacking = (IsPacking ?? null);

					// In C#, a null int? compared with 0 is false, so a null IsPacking matches
					// none of these branches. Example: IsPacking 2 gives the third label, and
					// IsPacking 7 gives "".
					if ((isPacking == 0))
					{
						ret = "БЕЗ УПАКОВКИ";
					}
					else if ((isPacking == 1))
					{
						ret = "С УПАКОВКОЙ";
					}
					else if ((isPacking == 2))
					{
						ret = "БЕЗ УПАКОВКИ В ОБОРУДОВАННЫХ ЕМКОСТЯХ ТРАНСПОРТНОГО СРЕДСТВА";
					}
					return ret;
				case ParameterType.CodePack:
					return CodePack == null ? "" : CodePack.Name;
				case ParameterType.PackCount:
					// Count keys cast the zero to int?, so the boxed value is an int, unlike the
					// decimal keys around them.
					return PackCount == null ? returnNullAsZero == false ? PackCount : (int?)0 : PackCount;
				case ParameterType.PackCountPart:
					return PackCountPart == null ? returnNullAsZero == false ? PackCountPart : (int?)0 : PackCountPart;
				case ParameterType.PackingView:
					return PackingView == null ? "" : PackingView.Name;
				case ParameterType.IndivPackCount:
					return IndivPackCount == null ? returnNullAsZero == false ? IndivPackCount : (int?)0 : IndivPackCount;
				case ParameterType.IndivPack:
					return IndivPack == null ? "" : IndivPack.Name;
				case ParameterType.PrefSbor:
					// The four preference keys return the referenced entry's Code, not its Name as
					// the unit and country lookups do.
					return PreferenceSbor == null ? "" : PreferenceSbor.Code;
				case ParameterType.PrefDuty:
					return PreferenceDuty == null ? "" : PreferenceDuty.Code;
				case ParameterType.PrefExcise:
					return PreferenceExcice == null ? "" : PreferenceExcice.Code;
				case ParameterType.PrefNds:
					return PreferenceNds == null ? "" : PreferenceNds.Code;
				case ParameterType.Article:
					return Article;
				case ParameterType.OldIdentifier:
					return OldIdentifier;
				case ParameterType.Manufacturer:
					return Manufacturer;
				// The product and auto brand keys both read the same Brand property. The model
				// pair below likewise both read Model, so each pair always gives identical values.
				case ParameterType.ProductBrand:
				case ParameterType.AutoBrand:
					return Brand;
				case ParameterType.ProductModel:
				case ParameterType.AutoModel:
					return Model;
				case ParameterType.Supplier:
					return Supplier == null ? "" : Supplier.Name;
				case ParameterType.EnergyType:
					return EnergyType;
				case ParameterType.Cost:
					return Cost == null ? returnNullAsZero == false ? Cost : (decimal?)0 : Cost;
				case ParameterType.SerialNum:
					return SerialNum;
				case ParameterType.Trademark:
					return Trademark;
				case ParameterType.Dimension:
					return Dimension;
				case ParameterType.ReleaseDate:
					return ReleaseDate;
				case ParameterType.Gost:
					return Gost;
				case ParameterType.Grade:
					return Grade;
				case ParameterType.Grades4403:
					return Grades4403;
				case ParameterType.KindOfWood:
					return KindOfWood;
				case ParameterType.ArticleDT:
					return ArticleDT;
				case ParameterType.ModelAutomobile:
					return ModelAutomobile;
				case ParameterType.YearOfConstruct:
					return YearOfConstruct;
				case ParameterType.EngineVolume:
					return EngineVolume == null ? returnNullAsZero == false ? EngineVolume : (decimal?)0 : EngineVolume;
				case ParameterType.VinCode:
					return VinCode;
				case ParameterType.BodyNumber:
					return BodyNumber;
				case ParameterType.EngineNumber:
					return EngineNumber;
				case ParameterType.ChassisNumber:
					return ChassisNumber;
				case ParameterType.CabinNumber:
					return CabinNumber;
				case ParameterType.EnergyValue:
					return EnergyValue == null ? returnNullAsZero == false ? EnergyValue : (decimal?)0 : EnergyValue;
				case ParameterType.EnergyEdIzm:
					return EnergyEdIzm;
				case ParameterType.Mileage:
					return Mileage == null ? returnNullAsZero == false ? Mileage : (decimal?)0 : Mileage;
				case ParameterType.MileageUnit:
					return MileageUnit == null ? "" : MileageUnit.Name;
				case ParameterType.CarryingCapacity:
					return CarryingCapacity == null ? returnNullAsZero == false ? CarryingCapacity : (decimal?)0 : CarryingCapacity;
				case ParameterType.CarryingCapacityUnit:
					return CarryingCapacityUnit == null ? "" : CarryingCapacityUnit.Name;
				case ParameterType.MNR:
					return this.MNR;
				case ParameterType.NomenclatureStatus:
					// NomenclatureStatus is read from IsExistsInNomenclature, not from a property
					// of the same name.
					return IsExistsInNomenclature;
				case ParameterType.ReceiptType:
					return ReceiptType;
				case ParameterType.InvoiceNumber:
					return InvoiceNumber;
				case ParameterType.InvoiceDate:
					return InvoiceDate;
				// Form keys G13a to G23 map to the lower-case fields with the same letters and are
				// returned as stored, without null handling.
				case ParameterType.G13a:
					return g13a;
				case ParameterType.G13b:
					return g13b;
				case ParameterType.G14a:
					return g14a;
				case ParameterType.G14b:
					return g14b;
				case ParameterType.G14v:
					return g14v;
				case ParameterType.G14g:
					return g14g;
				case ParameterType.G15:
					return g15;
				case ParameterType.G16:
					return g16;
				case ParameterType.G17:
					return g17;
				case ParameterType.G18:
					return g18;
				case ParameterType.G19:
					return g19;
				case ParameterType.G21:
					return g21;
				case ParameterType.G22:
					return g22;
				case ParameterType.G23:
					return g23;
				case ParameterType.PalletePack:
					return PalletePack == null ? "" : PalletePack.Name;
				case ParameterType.PalleteQuantity:
					return PalleteQuantity == null ? returnNullAsZero == false ? PalleteQuantity : (int?)0 : PalleteQuantity;
				case ParameterType.PalleteDescription:
					return PalleteDescription;
				case ParameterType.PackDescription:
					return PackDescription;
				case ParameterType.TariffRateAttribute:
					return TariffRateAttribute;
				case ParameterType.RegNoOIS:
					return RegNoOIS;
				case ParameterType.MadeInKaz:
					return MadeInKaz;
				case ParameterType.TransportMark:
					// TransportMark is reduced to its DisplayName. It is the only lookup here that
					// uses that member.
					return TransportMark == null ? "" : TransportMark.DisplayName;
				case ParameterType.CarCost:
					return CarCost == null ? returnNullAsZero == false ? CarCost : (decimal?)0 : CarCost;
				case ParameterType.CarCostCurrency:
					// Currency lookups give the Alpha3 code, while the document country keys
					// further down give Alpha2.
					return CarCostCurrency == null ? "" : CarCostCurrency.Alpha3;
				// The ten added-expense keys map one to one onto addExpenses1 to addExpenses10 and
				// return them as stored.
				case ParameterType.AddExpenses1:
					return addExpenses1;
				case ParameterType.AddExpenses2:
					return addExpenses2;
				case ParameterType.AddExpenses3:
					return addExpenses3;
				case ParameterType.AddExpenses4:
					return addExpenses4;
				case ParameterType.AddExpenses5:
					return addExpenses5;
				case ParameterType.AddExpenses6:
					return addExpenses6;
				case ParameterType.AddExpenses7:
					return addExpenses7;
				case ParameterType.AddExpenses8:
					return addExpenses8;
				case ParameterType.AddExpenses9:
					return addExpenses9;
				case ParameterType.AddExpenses10:
					return addExpenses10;
				case ParameterType.DTGoodsNumeric:
					return dtGoodsNumeric;
				case ParameterType.DTListNumeric:
					return dtListNumeric;
				case ParameterType.IdentifierG31:
					return identifierG31;
				case ParameterType.CustomsCost:
					// customsCost follows the same null-to-zero rule as InvoiceCost.
					return customsCost == null ? returnNullAsZero == false ? customsCost : (decimal?)0 : customsCost;
				case ParameterType.G44ContractName:
					return g44ContractName;
				case ParameterType.G44ContractDate:
					return g44ContractDate;
				case ParameterType.G44InvoiceName:
					return g44InvoiceName;
				case ParameterType.G44InvoiceDate:
					return g44InvoiceDate;
				case ParameterType.Sbor:
					return sbor;
				case ParameterType.ProductType:
					return ProductType;
				case ParameterType.Contractor:
					return Contractor;
				// The write-off, receipt-total and rate keys that follow are returned as stored
				// and ignore returnNullAsZero, so a caller asking for zeros can still get null
				// from them.
				case ParameterType.QtyWriteOff:
					return QtyWriteOff;
				case ParameterType.RateWriteOff:
					return RateWriteOff;
				case ParameterType.QtyDefect:
					return QtyDefect;
				case ParameterType.ReceiptNumDT:
					return ReceiptNumDT;
				case ParameterType.TotalInvoicePrice:
					return TotalInvoicePrice;
				case ParameterType.ReceiptTotalCustomsCost:
					return ReceiptTotalCustomsCost;
				case ParameterType.CurrencyRate:
					return CurrencyRate;
				case ParameterType.PriceWriteOff:
					return PriceWriteOff;
				case ParameterType.CustomsCostWriteOff:
					return CustomsCostWriteOff;
				case ParameterType.ReceiptTotalBrutto:
					return ReceiptTotalBrutto;
				case ParameterType.ReceiptTotalNetto:
					return ReceiptTotalNetto;
				case ParameterType.WeightWriteOff:
					return WeightWriteOff;
				case ParameterType.InvoiceCostCurrency:
					// FS rows carry only Currency; the other documents keep the invoice currency in InvCurrency.
					return (InvCurrency ?? Currency) == null ? "" : (InvCurrency ?? Currency).Alpha3;
				case ParameterType.NumPT:
					return NumPT;
				case ParameterType.DatePT:
					return DatePT;
				case ParameterType.RemainTotalQty:
					return RemainTotalQty;
				case ParameterType.RemainDetailQty:
					return RemainDetailQty;
				case ParameterType.MnrAstana:
					return MnrAstana;
				case ParameterType.BruttoWriteOff:
					return BruttoWriteOff;
				case ParameterType.DutyRate:
					return DutyRate;
				case ParameterType.DutySum:
					return DutySum;
				case ParameterType.AntidempingRate:
					return AntidempingRate;
				case ParameterType.AntidempingSum:
					return AntidempingSum;
				case ParameterType.NDSRate:
					return NDSRate;
				case ParameterType.NDSSum:
					return NDSSum;
				case ParameterType.Procedure:
					return Procedure;
				case ParameterType.NumDogovor:
					return NumDogovor;
				case ParameterType.DocumentCode1:
					// Document slots 1 to 10 share one layout. The code comes from the referenced
					// DocN entry, or "" when none is set, while the number and the four dates are
					// returned as stored.
					return Doc1 == null ? "" : Doc1.Code;
				case ParameterType.DocumentNumber1:
					return DocumentNumber1;
				case ParameterType.DocumentDate1:
					return DocumentDate1;
				case ParameterType.DocumentStartDate1:
					return DocumentStartDate1;
				case ParameterType.DocumentStopDate1:
					return DocumentStopDate1;
				case ParameterType.DocumentPresentingDate1:
					return DocumentPresentingDate1;
				case ParameterType.DocumentCode2:
					return Doc2 == null ? "" : Doc2.Code;
				case ParameterType.DocumentNumber2:
					return DocumentNumber2;
				case ParameterType.DocumentDate2:
					return DocumentDate2;
				case ParameterType.DocumentStartDate2:
					return DocumentStartDate2;
				case ParameterType.DocumentStopDate2:
					return DocumentStopDate2;
				case ParameterType.DocumentPresentingDate2:
					return DocumentPresentingDate2;
				case ParameterType.DocumentCode3:
					return Doc3 == null ? "" : Doc3.Code;
				case ParameterType.DocumentNumber3:
					return DocumentNumber3;
				case ParameterType.DocumentDate3:
					return DocumentDate3;
				case ParameterType.DocumentStartDate3:
					return DocumentStartDate3;
				case ParameterType.DocumentStopDate3:
					return DocumentStopDate3;
				case ParameterType.DocumentPresentingDate3:
					return DocumentPresentingDate3;
				case ParameterType.DocumentCode4:
					return Doc4 == null ? "" : Doc4.Code;
				case ParameterType.DocumentNumber4:
					return DocumentNumber4;
				case ParameterType.DocumentDate4:
					return DocumentDate4;
				case ParameterType.DocumentStartDate4:
					return DocumentStartDate4;
				case ParameterType.DocumentStopDate4:
					return DocumentStopDate4;
				case ParameterType.DocumentPresentingDate4:
					return DocumentPresentingDate4;
				case ParameterType.DocumentCode5:
					return Doc5 == null ? "" : Doc5.Code;
				case ParameterType.DocumentNumber5:
					return DocumentNumber5;
				case ParameterType.DocumentDate5:
					return DocumentDate5;
				case ParameterType.DocumentStartDate5:
					return DocumentStartDate5;
				case ParameterType.DocumentStopDate5:
					return DocumentStopDate5;
				case ParameterType.DocumentPresentingDate5:
					return DocumentPresentingDate5;
				case ParameterType.DocumentCode6:
					return Doc6 == null ? "" : Doc6.Code;
				case ParameterType.DocumentNumber6:
					return DocumentNumber6;
				case ParameterType.DocumentDate6:
					return DocumentDate6;
				case ParameterType.DocumentStartDate6:
					return DocumentStartDate6;
				case ParameterType.DocumentStopDate6:
					return DocumentStopDate6;
				case ParameterType.DocumentPresentingDate6:
					return DocumentPresentingDate6;
				case ParameterType.DocumentCode7:
					return Doc7 == null ? "" : Doc7.Code;
				case ParameterType.DocumentNumber7:
					return DocumentNumber7;
				case ParameterType.DocumentDate7:
					return DocumentDate7;
				case ParameterType.DocumentStartDate7:
					return DocumentStartDate7;
				case ParameterType.DocumentStopDate7:
					return DocumentStopDate7;
				case ParameterType.DocumentPresentingDate7:
					return DocumentPresentingDate7;
				case ParameterType.DocumentCode8:
					return Doc8 == null ? "" : Doc8.Code;
				case ParameterType.DocumentNumber8:
					return DocumentNumber8;
				case ParameterType.DocumentDate8:
					return DocumentDate8;
				case ParameterType.DocumentStartDate8:
					return DocumentStartDate8;
				case ParameterType.DocumentStopDate8:
					return DocumentStopDate8;
				case ParameterType.DocumentPresentingDate8:
					return DocumentPresentingDate8;
				case ParameterType.DocumentCode9:
					return Doc9 == null ? "" : Doc9.Code;
				case ParameterType.DocumentNumber9:
					return DocumentNumber9;
				case ParameterType.DocumentDate9:
					return DocumentDate9;
				case ParameterType.DocumentStartDate9:
					return DocumentStartDate9;
				case ParameterType.DocumentStopDate9:
					return DocumentStopDate9;
				case ParameterType.DocumentPresentingDate9:
					return DocumentPresentingDate9;
				case ParameterType.DocumentCode10:
					return Doc10 == null ? "" : Doc10.Code;
				case ParameterType.DocumentNumber10:
					return DocumentNumber10;
				case ParameterType.DocumentDate10:
					return DocumentDate10;
				case ParameterType.DocumentStartDate10:
					return DocumentStartDate10;
				case ParameterType.DocumentStopDate10:
					return DocumentStopDate10;
				case ParameterType.DocumentPresentingDate10:
					return DocumentPresentingDate10;
				case ParameterType.DocumentCountry1:
					// Each document slot's country is given as its Alpha2 code, or "" when no
					// country is set.
					return DocumentCountry1 == null ? "" : DocumentCountry1.Alpha2;
				case ParameterType.DocumentCountry2:
					return DocumentCountry2 == null ? "" : DocumentCountry2.Alpha2;
				case ParameterType.DocumentCountry3:
					return DocumentCountry3 == null ? "" : DocumentCountry3.Alpha2;
				case ParameterType.DocumentCountry4:
					return DocumentCountry4 == null ? "" : DocumentCountry4.Alpha2;
				case ParameterType.DocumentCountry5:
					return DocumentCountry5 == null ? "" : DocumentCountry5.Alpha2;
				case ParameterType.DocumentCountry6:
					return DocumentCountry6 == null ? "" : DocumentCountry6.Alpha2;
				case ParameterType.DocumentCountry7:
					return DocumentCountry7 == null ? "" : DocumentCountry7.Alpha2;
				case ParameterType.DocumentCountry8:
					return DocumentCountry8 == null ? "" : DocumentCountry8.Alpha2;
				case ParameterType.DocumentCountry9:
					return DocumentCountry9 == null ? "" : DocumentCountry9.Alpha2;
				case ParameterType.DocumentCountry10:
					return DocumentCountry10 == null ? "" : DocumentCountry10.Alpha2;
				case ParameterType.G40DocCode:
					// G40Doc gives its Code, like the numbered document slots. The other G40
					// values are returned as stored, except the unit and country, which are
					// reduced to their names.
					return G40Doc == null ? "" : G40Doc.Code;
				case ParameterType.G40NumDT:
					return G40NumDT;
				case ParameterType.G40NumProduct:
					return G40NumProduct;
				case ParameterType.G40NettoWriteOff:
					return G40NettoWriteOff;
				case ParameterType.G40Netto:
					return G40Netto;
				case ParameterType.G40Qty:
					return G40Qty;
				case ParameterType.G40Unit:
					return G40Unit == null ? "" : G40Unit.Name;
				case ParameterType.G40Country:
					return G40Country == null ? "" : G40Country.Name;
				case ParameterType.G40Tnved:
					return G40Tnved;
				case ParameterType.FSProcedure:
					// FSProcedure codes 1 to 4 each map to a fixed procedure label. Because a null
					// int? never equals a number, null and any other code reach the final return.
					// Example: FSProcedure 3 returns the third label, and 5 returns "".
					var isPr = (FSProcedure ?? null);

					if ((isPr == 1))
					{
						return "ИМ-77";
					}
					else if ((isPr == 2))
					{
						return "ЭК-77";
					}
					else if ((isPr == 3))
					{
						return "ИМ-78";
					}
					else if ((isPr == 4))
					{
						return "ЭК-78";
					}
					// This is reached only when no branch above returned, so an unknown procedure
					// code gives an empty string, not null.
					return "";
				case ParameterType.FSNumDT:
					return FSNumDT;
				case ParameterType.FSDateDT:
					return FSDateDT;
				case ParameterType.FSGoodyNum:
					return FSGoodyNum;
				case ParameterType.FSIdentifier:
					return FSIdentifier;
				case ParameterType.IsEquipment:
					// A bool? compared with true is false for both false and null, so an unset
					// IsEquipment gives the same label as false.
					return IsEquipment == true ? "ДА" : "НЕТ";
				case ParameterType.QtyRemainder:
					return QtyRemainder;
				case ParameterType.QtyAfterWriteOff:
					return QtyAfterWriteOff;
				case ParameterType.NettoRemainder:
					return NettoRemainder;
				case ParameterType.NettoAfterWriteOff:
					return NettoAfterWriteOff;
				case ParameterType.CustomsCostRemainder:
					return CustomsCostRemainder;
				case ParameterType.CustomsCostAfterWriteOff:
					return CustomsCostAfterWriteOff;
				case ParameterType.TraceableGoodsQty:
					// TraceableGoodsQty follows the decimal null-to-zero rule, and its unit below
					// falls back to "" like the other unit lookups.
					return TraceableGoodsQty == null ? returnNullAsZero == false ? TraceableGoodsQty : (decimal?)0 : TraceableGoodsQty;
				case ParameterType.TraceableGoodsUnit:
					return TraceableGoodsUnit == null ? "" : TraceableGoodsUnit.Name;
				case ParameterType.NettoPrevDT:
					return NettoPrevDT;
				case ParameterType.BruttoPrevDT:
					return BruttoPrevDT;
				case ParameterType.CustomsCostPrevDT:
					return CustomsCostPrevDT;
				case ParameterType.FSDateWriteOff:
					return FSDateWriteOff;
				case ParameterType.FSNumStatement:
					return FSNumStatement;
				case ParameterType.OrderNum:
					return OrderNum;
				case ParameterType.NumPrevDT:
					return NumPrevDT;
				case ParameterType.ProcPrevDT:
					return ProcPrevDT;
				case ParameterType.SborPrevDT:
					return SborPrevDT;
				case ParameterType.CalcInG47:
					return CalcInG47;
				case ParameterType.BruttoRemainder:
					return BruttoRemainder;
				case ParameterType.InvoiceCostRemainder:
					return InvoiceCostRemainder;
				case ParameterType.BruttoAfterWriteOff:
					return BruttoAfterWriteOff;
				case ParameterType.InvoiceCostAfterWriteOff:
					return InvoiceCostAfterWriteOff;
				case ParameterType.ReceiptNumDTExists:
					return ReceiptNumDTExists;
				case ParameterType.ReceiptIdentifierExists:
					return ReceiptIdentifierExists;
				case ParameterType.ConteinerNumber:
					return ConteinerNumber;
				case ParameterType.ShortName:
					return ShortName;
				case ParameterType.ReceiptName:
					return ReceiptName;
				case ParameterType.InvoiceCostNat:
					return InvoiceCostNat;
				case ParameterType.RateNDS:
					return RateNDS;
				case ParameterType.PaymentNDS:
					return PaymentNDS;
				case ParameterType.OS:
					return OS;
				case ParameterType.CostPriceWithNDS:
					return CostPriceWithNDS;
				case ParameterType.CostPriceWithoutNDS:
					return CostPriceWithoutNDS;
				case ParameterType.UserField:
					// User-defined fields are read from UserFieldsObject under the name in
					// userFieldName, and returnNullAsZero is passed on unchanged. This is the only
					// case that uses userFieldName.
					return UserFieldsHelper.GetData(UserFieldsObject, userFieldName, returnNullAsZero);
				case ParameterType.Consignor:
					return Consignor;
				case ParameterType.ConsignorRegion:
					return ConsignorRegion;
				case ParameterType.ConsignorCity:
					return ConsignorCity;
				case ParameterType.ConsignorStreetHouse:
					return ConsignorStreetHouse;
				case ParameterType.Consignee:
					return Consignee;
				case ParameterType.ConsigneeCountry:
					return ConsigneeCountry;
				case ParameterType.ConsigneeRegion:
					return ConsigneeRegion;
				case ParameterType.ConsigneeCity:
					return ConsigneeCity;
				case ParameterType.ConsigneeStreetHouse:
					return ConsigneeStreetHouse;
				case ParameterType.ContainerQuantity:
					// Quantity is reported only when the containers list has entries. With an
					// empty list this key gives null even if ContainerQuantity holds a value.
					// Example: containers empty and ContainerQuantity 2 returns null.
					return containers.Count > 0 ? ContainerQuantity : (int?)null;
				case ParameterType.ContainerTypeCode:
					// Per-container values go through JoinContainerValues with a selector that
					// names which container property to take. Container numbers instead come
					// straight from the ContainerNumbers property.
					return JoinContainerValues(c => c.TypeCode);
				case ParameterType.ContainerSizeCodes:
					return JoinContainerValues(c => c.SizeCodes);
				case ParameterType.ContainerNumber:
					return ContainerNumbers;
				// Both indicator keys read FullIndicatorCode, so they give the same text.
				case ParameterType.ContainerFullIndicator:
				case ParameterType.ContainerFullIndicatorCode:
					return JoinContainerValues(c => c.FullIndicatorCode);
				// These three container keys have no data behind them and always return "".
				case ParameterType.ContainerType:
				case ParameterType.ContainerLength:
				case ParameterType.ContainerHeightWidth:
					return "";
				case ParameterType.MarkingCodes:
					// Marking codes, GTIN and NTIN turn null into "", so these three keys never
					// return null.
					return MarkingCodes ?? "";
				case ParameterType.Gtin:
					return Gtin ?? "";
				case ParameterType.Ntin:
					return Ntin ?? "";
				case ParameterType.GoodyName:
					return GoodyName;
				case ParameterType.CarIdNumber:
					return CarIdNumber;
				case ParameterType.CSLimitDate:
					return CSLimitDate;
				case ParameterType.ProcessingProductsCost:
					// ProcessingProductsCost uses the same decimal null-to-zero rule, written
					// across three lines.
					return ProcessingProductsCost == null
						? returnNullAsZero == false ? ProcessingProductsCost : (decimal?)0
						: ProcessingProductsCost;
				case ParameterType.ExciseSeries:
					return ExciseSeries;
				case ParameterType.ExciseFirstNumber:
					return ExciseFirstNumber;
				case ParameterType.ExciseLastNumber:
					return ExciseLastNumber;
				case ParameterType.MdpPartNumber:
					return MdpPartNumber;
				case ParameterType.TnvedTreeDescription:
					return TnvedTreeDescription;
				case ParameterType.TnvedUnitQty:
					// TnvedUnitQty follows the same rule. Its unit, below, comes from the string
					// TnvedUnitStr, not from a lookup entry.
					return TnvedUnitQty == null
						? returnNullAsZero == false ? TnvedUnitQty : (decimal?)0
						: TnvedUnitQty;
				case ParameterType.TnvedUnit:
					return TnvedUnitStr ?? "";
				case ParameterType.DimensionsLength:
					return DimensionsLength;
				case ParameterType.DimensionsWidth:
					return DimensionsWidth;
				case ParameterType.DimensionsHeight:
					return DimensionsHeight;
				case ParameterType.DimensionsUnit:
					// The three dimension sizes are returned as stored. Only the unit is reduced
					// to its name, giving "" when unset.
					return DimensionsUnit != null ? DimensionsUnit.Name : "";
				default:
					// Any ParameterType without a case lands here and throws. Enum.GetName returns
					// null for a number outside the enum, and String.Format writes null as empty
					// text, so such a value gives a message with nothing between the quotes.
					throw new Exception(String.Format("Невозможно обработать параметр \"{0}\".",
						System.Enum.GetName(typeof(ParameterType), parameterType)));

			}
		}
	}
}
