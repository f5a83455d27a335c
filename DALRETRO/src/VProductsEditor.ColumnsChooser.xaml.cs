/*
 * Builds the context menu that lets the user choose which product grid columns to show, and hands
 * it to a GridColumnsChooser bound to the grid. InitColumnsChooserProducts assembles the menu from
 * the top down, as single entries and titled submenus. CreateMenuItemByParameter makes most
 * entries from a ParameterType value, and the entries appear in the order they are added. Three
 * parts depend on state at the time of the call. The customs payments group appears only when it
 * gets items, the balance group only in the CSExpense view, and the user fields group only when
 * Context.GetUserFields returns settings. The finished menu is passed to a new GridColumnsChooser,
 * which is stored in gridColumnsChooser.
 */
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Settings;
using DALRETRO.Helpers;
using System.Windows.Controls;

namespace DALRETRO
{
    /// <summary>
    /// Interaction logic for VProductsEditor.xaml
    /// </summary>
    public partial class VProductsEditor : UserControl
    {
        /// <summary>
        /// Rebuilds the whole menu on every call and replaces gridColumnsChooser with a new
        /// instance, so nothing from an earlier call is reused. A change in productsEditorView or
        /// in the user field settings shows only after this method runs again. It reads grid,
        /// productsEditorView and Context, so they have to be ready before the call.
        /// </summary>
        private void InitColumnsChooserProducts()
        {
            // Items appear in the menu in the order they are added, so the order of the Add calls
            // below is the order the user sees. Moving a line moves the entry, and top-level
            // entries and submenus share that one ordering.
            var cm = new ContextMenu();
            // The first nine entries, from Position to GoodsDescriptionMarking, go straight into
            // cm with no submenu, so they form the top of the menu above all the groups.
            cm.Items.Add(this.CreateMenuItemByParameter(ParameterType.Position));
            cm.Items.Add(this.CreateMenuItemByParameter(ParameterType.PreviousDocumentRadioButtonsGroup));
            cm.Items.Add(this.CreateMenuItemByParameter(ParameterType.NationalGoodsMark));
            cm.Items.Add(this.CreateMenuItemByParameter(ParameterType.GoodsCode));
            cm.Items.Add(this.CreateMenuItemByParameter(ParameterType.Etsng));
            cm.Items.Add(this.CreateMenuItemByParameter(ParameterType.Okpd2));
            cm.Items.Add(this.CreateMenuItemByParameter(ParameterType.Name));
            cm.Items.Add(this.CreateMenuItemByParameter(ParameterType.GoodsDescriptionAdditional));
            cm.Items.Add(this.CreateMenuItemByParameter(ParameterType.GoodsDescriptionMarking));
            // From here on, related parameters are grouped under submenus with a fixed Russian
            // header. Each submenu is filled and then added to cm, so its place in the menu is set
            // by that final Add and not by where it was created.
            MenuItem quantityMenu = new MenuItem { Header = "Количество" };
            quantityMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.PackCount));
            quantityMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.QtyTranspUnit));
            quantityMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.QtyTransp));
            quantityMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.AdditionalUnitNeoCount));
            quantityMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.AdditionalUnitDecCount));
            quantityMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.AdditionalUnitPrimaryCount));
            cm.Items.Add(quantityMenu);
            // Weight group with Weight, Netto and Brutto in that order, attached right after the
            // quantity group.
            MenuItem weightMenu = new MenuItem { Header = "Вес" };
            weightMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.Weight));
            weightMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.Netto));
            weightMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.Brutto));
            cm.Items.Add(weightMenu);
            MenuItem packageMenu = new MenuItem { Header = "Грузовые места и упаковка" };
            // The packaging submenu gets nine entries of its own before the pallet submenu is
            // appended as its last item.
            packageMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.PackingView));
            packageMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.PackageKind1));
            packageMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.PackageMark));
            packageMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.PackageQuantity));
            packageMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.GoodsPackageMark));
            packageMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.PackageMarkSign));
            packageMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.PackageAmountOfMarks));
            packageMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.PackageAmountFactOfMarks));
            packageMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.PackageMarkingText));
            // The pallet submenu is nested inside the packaging submenu and not added to cm, so it
            // shows as a third menu level below the nine packaging entries.
            MenuItem palletPackageMenu = new MenuItem { Header = "Сведения о поддонах и паллетах" };
            palletPackageMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.PalleteQuantity));
            palletPackageMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.PalletePack));
            palletPackageMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.PackageCountPallete));
            packageMenu.Items.Add(palletPackageMenu);
            cm.Items.Add(packageMenu);
            // Preferences group: the two document application entries for amount and weight, then
            // the incentive code and the incentive amount.
            MenuItem prefsMenu = new MenuItem { Header = "Преференции" };
            prefsMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocmentApplicationAmountProduct));
            prefsMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocmentApplicationWeightProduct));
            prefsMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.IncentivesCode));
            prefsMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.IncentivesAmount));
            cm.Items.Add(prefsMenu);
            // Unlike the other groups, these four customs payment entries go through
            // AddMenuItemIfColumnExists, which receives the submenu itself instead of returning an
            // item, so the submenu can end up with anywhere from zero to four items.
            MenuItem cmt = new MenuItem { Header = "Таможенные платежи" };
            AddMenuItemIfColumnExists(cmt, ParameterType.DutyCalculationBaseAmount);
            AddMenuItemIfColumnExists(cmt, ParameterType.CustomsDutyRatioResult);
            AddMenuItemIfColumnExists(cmt, ParameterType.VATConversionToNationalCurrency);
            AddMenuItemIfColumnExists(cmt, ParameterType.VATRatioResult);
            // An empty group would show a header with nothing under it, so this submenu is
            // attached only when at least one entry was added. With none, it is left out and the
            // characteristics group follows straight after preferences.
            if(cmt.Items.Count > 0)
            {
                cm.Items.Add(cmt);
            }
            // Characteristics group of eighteen product attribute entries, ranging from brand and
            // TN VED code to price, payment currency, classifiers and technical regulation fields.
            MenuItem attributes = new MenuItem { Header = "Характеристики" };
            attributes.Items.Add(this.CreateMenuItemByParameter(ParameterType.ProductBrand));
            attributes.Items.Add(this.CreateMenuItemByParameter(ParameterType.GoodsBrandModelsArticles));
            attributes.Items.Add(this.CreateMenuItemByParameter(ParameterType.RegimeGoodsAuxiliary));
            attributes.Items.Add(this.CreateMenuItemByParameter(ParameterType.TnvedCode));
            attributes.Items.Add(this.CreateMenuItemByParameter(ParameterType.GoodsReason));
            attributes.Items.Add(this.CreateMenuItemByParameter(ParameterType.Cost));
            attributes.Items.Add(this.CreateMenuItemByParameter(ParameterType.GoodsPrice2));
            attributes.Items.Add(this.CreateMenuItemByParameter(ParameterType.CarriageCost));
            attributes.Items.Add(this.CreateMenuItemByParameter(ParameterType.PricelPairmentCurrencyCode));
            attributes.Items.Add(this.CreateMenuItemByParameter(ParameterType.GoodsPairmentCurrency));
            attributes.Items.Add(this.CreateMenuItemByParameter(ParameterType.AddedValueFormCode));
            attributes.Items.Add(this.CreateMenuItemByParameter(ParameterType.Classifier));
            attributes.Items.Add(this.CreateMenuItemByParameter(ParameterType.Trademark));
            attributes.Items.Add(this.CreateMenuItemByParameter(ParameterType.SpecialClassifier));
            attributes.Items.Add(this.CreateMenuItemByParameter(ParameterType.TechnicalRegulationsMark));
            attributes.Items.Add(this.CreateMenuItemByParameter(ParameterType.TechnicalRegulationsMarking));
            attributes.Items.Add(this.CreateMenuItemByParameter(ParameterType.Manufacturer));
            attributes.Items.Add(this.CreateMenuItemByParameter(ParameterType.Gost));

            // Attached after the customs payments group, or right after preferences when that
            // group was dropped.
            cm.Items.Add(attributes);
            // The documents menu holds ten per-document submenus followed by two plain entries at
            // the same level.
            MenuItem graph44Filldocuments = new MenuItem { Header = "Документы" };

            // Each "Документ N" submenu lists the same seven kinds of field in the same order:
            // kind, number, date, additional, form number, law date and currency contract.
            // The kind, number and date are DocumentCodeN, DocumentNumberN and DocumentDateN.
            // Document 1 uses the unsuffixed additional, form number and law date parameters;
            // from document 2 on their suffixes run one below N, so document 4 uses
            // DocumentAdditional3.
            MenuItem graph44Filldocuments1item = new MenuItem { Header = "Документ 1" };
            graph44Filldocuments1item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentCode1));
            graph44Filldocuments1item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentNumber1));
            graph44Filldocuments1item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentDate1));
            graph44Filldocuments1item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentAdditional));
            graph44Filldocuments1item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentFormNumber));
            graph44Filldocuments1item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentLawDate));
            graph44Filldocuments1item.Items.Add(this.CreateMenuItemByParameter(ParameterType.CurrencyContract));
            // Each document submenu is attached as soon as it is filled, so the submenus appear in
            // creation order, with Документ 1 at the top and Документ 10 last.
            graph44Filldocuments.Items.Add(graph44Filldocuments1item);

            MenuItem graph44Filldocuments2item = new MenuItem { Header = "Документ 2" };
            graph44Filldocuments2item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentCode2));
            graph44Filldocuments2item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentNumber2));
            graph44Filldocuments2item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentDate2));
            graph44Filldocuments2item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentAdditional1));
            graph44Filldocuments2item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentFormNumber1));
            graph44Filldocuments2item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentLawDate1));
            graph44Filldocuments2item.Items.Add(this.CreateMenuItemByParameter(ParameterType.CurrencyContract1));
            graph44Filldocuments.Items.Add(graph44Filldocuments2item);

            MenuItem graph44Filldocuments3item = new MenuItem { Header = "Документ 3" };
            graph44Filldocuments3item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentCode3));
            graph44Filldocuments3item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentNumber3));
            graph44Filldocuments3item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentDate3));
            graph44Filldocuments3item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentAdditional2));
            graph44Filldocuments3item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentFormNumber2));
            graph44Filldocuments3item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentLawDate2));
            graph44Filldocuments3item.Items.Add(this.CreateMenuItemByParameter(ParameterType.CurrencyContract3));
            graph44Filldocuments.Items.Add(graph44Filldocuments3item);

            MenuItem graph44Filldocuments4item = new MenuItem { Header = "Документ 4" };
            graph44Filldocuments4item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentCode4));
            graph44Filldocuments4item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentNumber4));
            graph44Filldocuments4item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentDate4));
            graph44Filldocuments4item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentAdditional3));
            graph44Filldocuments4item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentFormNumber3));
            graph44Filldocuments4item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentLawDate3));
            graph44Filldocuments4item.Items.Add(this.CreateMenuItemByParameter(ParameterType.CurrencyContract4));
            graph44Filldocuments.Items.Add(graph44Filldocuments4item);

            MenuItem graph44Filldocuments5item = new MenuItem { Header = "Документ 5" };
            graph44Filldocuments5item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentCode5));
            graph44Filldocuments5item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentNumber5));
            graph44Filldocuments5item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentDate5));
            graph44Filldocuments5item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentAdditional4));
            graph44Filldocuments5item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentFormNumber4));
            graph44Filldocuments5item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentLawDate4));
            graph44Filldocuments5item.Items.Add(this.CreateMenuItemByParameter(ParameterType.CurrencyContract5));
            graph44Filldocuments.Items.Add(graph44Filldocuments5item);

            MenuItem graph44Filldocuments6item = new MenuItem { Header = "Документ 6" };
            graph44Filldocuments6item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentCode6));
            graph44Filldocuments6item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentNumber6));
            graph44Filldocuments6item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentDate6));
            graph44Filldocuments6item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentAdditional5));
            graph44Filldocuments6item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentFormNumber5));
            graph44Filldocuments6item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentLawDate5));
            graph44Filldocuments6item.Items.Add(this.CreateMenuItemByParameter(ParameterType.CurrencyContract6));
            graph44Filldocuments.Items.Add(graph44Filldocuments6item);

            MenuItem graph44Filldocuments7item = new MenuItem { Header = "Документ 7" };
            graph44Filldocuments7item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentCode7));
            graph44Filldocuments7item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentNumber7));
            graph44Filldocuments7item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentDate7));
            graph44Filldocuments7item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentAdditional6));
            graph44Filldocuments7item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentFormNumber6));
            graph44Filldocuments7item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentLawDate6));
            graph44Filldocuments7item.Items.Add(this.CreateMenuItemByParameter(ParameterType.CurrencyContract7));
            graph44Filldocuments.Items.Add(graph44Filldocuments7item);

            MenuItem graph44Filldocuments8item = new MenuItem { Header = "Документ 8" };
            graph44Filldocuments8item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentCode8));
            graph44Filldocuments8item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentNumber8));
            graph44Filldocuments8item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentDate8));
            graph44Filldocuments8item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentAdditional7));
            graph44Filldocuments8item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentFormNumber7));
            graph44Filldocuments8item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentLawDate7));
            graph44Filldocuments8item.Items.Add(this.CreateMenuItemByParameter(ParameterType.CurrencyContract8));
            graph44Filldocuments.Items.Add(graph44Filldocuments8item);

            MenuItem graph44Filldocuments9item = new MenuItem { Header = "Документ 9" };
            graph44Filldocuments9item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentCode9));
            graph44Filldocuments9item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentNumber9));
            graph44Filldocuments9item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentDate9));
            graph44Filldocuments9item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentAdditional8));
            graph44Filldocuments9item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentFormNumber8));
            graph44Filldocuments9item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentLawDate8));
            graph44Filldocuments9item.Items.Add(this.CreateMenuItemByParameter(ParameterType.CurrencyContract9));
            graph44Filldocuments.Items.Add(graph44Filldocuments9item);

            MenuItem graph44Filldocuments10item = new MenuItem { Header = "Документ 10" };
            graph44Filldocuments10item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentCode10));
            graph44Filldocuments10item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentNumber10));
            graph44Filldocuments10item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentDate10));
            graph44Filldocuments10item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentAdditional9));
            graph44Filldocuments10item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentFormNumber9));
            graph44Filldocuments10item.Items.Add(this.CreateMenuItemByParameter(ParameterType.DocumentLawDate9));
            graph44Filldocuments10item.Items.Add(this.CreateMenuItemByParameter(ParameterType.CurrencyContract10));
            graph44Filldocuments.Items.Add(graph44Filldocuments10item);
            // PermitIndicator and CurrencyContractApplication are added directly to the documents
            // menu after Документ 10, so they sit below the ten submenus and inside none of them.
            graph44Filldocuments.Items.Add(this.CreateMenuItemByParameter(ParameterType.PermitIndicator));
            graph44Filldocuments.Items.Add(this.CreateMenuItemByParameter(ParameterType.CurrencyContractApplication));

            // At this point the documents menu holds twelve items, ten submenus plus two plain
            // entries. It is attached after the characteristics group and before column 40.
            cm.Items.Add(graph44Filldocuments);

            // Column 40 group: the IsСustomCost entry first, then the unsuffixed
            // PreviousDocumentMark and its suffixes 1 to 7, which makes eight mark entries and
            // nine items in all.
            MenuItem column40 = new MenuItem { Header = "Графа 40" };
            column40.Items.Add(this.CreateMenuItemByParameter(ParameterType.IsСustomCost));
            column40.Items.Add(this.CreateMenuItemByParameter(ParameterType.PreviousDocumentMark));
            column40.Items.Add(this.CreateMenuItemByParameter(ParameterType.PreviousDocumentMark1));
            column40.Items.Add(this.CreateMenuItemByParameter(ParameterType.PreviousDocumentMark2));
            column40.Items.Add(this.CreateMenuItemByParameter(ParameterType.PreviousDocumentMark3));
            column40.Items.Add(this.CreateMenuItemByParameter(ParameterType.PreviousDocumentMark4));
            column40.Items.Add(this.CreateMenuItemByParameter(ParameterType.PreviousDocumentMark5));
            column40.Items.Add(this.CreateMenuItemByParameter(ParameterType.PreviousDocumentMark6));
            column40.Items.Add(this.CreateMenuItemByParameter(ParameterType.PreviousDocumentMark7));
            cm.Items.Add(column40);

            // Excise marks group with three entries, the marks, their count and the series.
            MenuItem aktsizmarki= new MenuItem { Header = "Сведения об акцизных марках" };
            aktsizmarki.Items.Add(this.CreateMenuItemByParameter(ParameterType.ExciseMarkes));
            aktsizmarki.Items.Add(this.CreateMenuItemByParameter(ParameterType.ExciseMarkesCount));
            aktsizmarki.Items.Add(this.CreateMenuItemByParameter(ParameterType.ExciseSeries));
            cm.Items.Add(aktsizmarki);

            // Each additional-charge parameter is followed at once by its counterpart with suffix
            // 7, so the fourteen entries form seven interleaved pairs. For example,
            // AdditionalChargeMass is followed by AdditionalChargeMass7, and PaymentCode by
            // PaymentCode7.
            MenuItem additionalcharge = new MenuItem { Header = "ДТС. Доп. начисления" };
            additionalcharge.Items.Add(this.CreateMenuItemByParameter(ParameterType.AdditionalChargeTypeCode));
            additionalcharge.Items.Add(this.CreateMenuItemByParameter(ParameterType.AdditionalChargeTypeCode7));
            additionalcharge.Items.Add(this.CreateMenuItemByParameter(ParameterType.AdditionalChargeBasis));
            additionalcharge.Items.Add(this.CreateMenuItemByParameter(ParameterType.AdditionalChargeBasis7));
            additionalcharge.Items.Add(this.CreateMenuItemByParameter(ParameterType.AdditionalChargeCurrencyCode));
            additionalcharge.Items.Add(this.CreateMenuItemByParameter(ParameterType.AdditionalChargeCurrencyCode7));
            additionalcharge.Items.Add(this.CreateMenuItemByParameter(ParameterType.RateAdditionalChargeType));
            additionalcharge.Items.Add(this.CreateMenuItemByParameter(ParameterType.RateAdditionalChargeType7));
            additionalcharge.Items.Add(this.CreateMenuItemByParameter(ParameterType.AdditionalChargeMass));
            additionalcharge.Items.Add(this.CreateMenuItemByParameter(ParameterType.AdditionalChargeMass7));
            additionalcharge.Items.Add(this.CreateMenuItemByParameter(ParameterType.TotalAdditionalCharge));
            additionalcharge.Items.Add(this.CreateMenuItemByParameter(ParameterType.TotalAdditionalCharge7));
            additionalcharge.Items.Add(this.CreateMenuItemByParameter(ParameterType.PaymentCode));
            additionalcharge.Items.Add(this.CreateMenuItemByParameter(ParameterType.PaymentCode7));
            cm.Items.Add(additionalcharge);

            // These four code entries sit directly in cm between the additional charges group and
            // the dimensions group, with no submenu of their own.
            cm.Items.Add(this.CreateMenuItemByParameter(ParameterType.DopCode));
            cm.Items.Add(this.CreateMenuItemByParameter(ParameterType.PropertyCode));
            cm.Items.Add(this.CreateMenuItemByParameter(ParameterType.PropertyCode97));
            cm.Items.Add(this.CreateMenuItemByParameter(ParameterType.PropertyCode10));


            // Dimensions group with width, height, length and IM3141Radius. The header carries the
            // bracketed section number 31.1.
            var IM3141Itemes = new MenuItem { Header = "[31.1] Размеры"};
            IM3141Itemes.Items.Add(this.CreateMenuItemByParameter(ParameterType.DimensionsWidth));
            IM3141Itemes.Items.Add(this.CreateMenuItemByParameter(ParameterType.DimensionsHeight));
            IM3141Itemes.Items.Add(this.CreateMenuItemByParameter(ParameterType.DimensionsLength));
            IM3141Itemes.Items.Add(this.CreateMenuItemByParameter(ParameterType.IM3141Radius));
            cm.Items.Add(IM3141Itemes);

            // Traceable goods group with two entries, the serial number group and the traceable
            // goods unit, under a header with section number 31.15.
            var IM31 = new MenuItem { Header = "[31.15] Прослеживаемый товар" };
            IM31.Items.Add(this.CreateMenuItemByParameter(ParameterType.IM31SerialNumberGroup));
            IM31.Items.Add(this.CreateMenuItemByParameter(ParameterType.TraceableGoodsUnit));
            cm.Items.Add(IM31);

            // The balance group and the income document number entry are offered only in the
            // CSExpense view. For any other productsEditorView value neither is added, so these
            // ParameterType values never reach the chooser there.
            if (productsEditorView == ProductsEditorView.CSExpense)
            {
                MenuItem balanceMenu = new MenuItem { Header = "Остатки" };
                balanceMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.QtyRemainder));
                balanceMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.NettoRemainder));
                balanceMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.BruttoRemainder));
                balanceMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.InvoiceCostRemainder));
                balanceMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.QtyAfterWriteOff));
                balanceMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.NettoAfterWriteOff));
                balanceMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.BruttoAfterWriteOff));
                balanceMenu.Items.Add(this.CreateMenuItemByParameter(ParameterType.InvoiceCostAfterWriteOff));
                cm.Items.Add(balanceMenu);
                // IncomeDocumentNumber is a top-level entry placed after the balance submenu, not
                // inside it, and it shares the CSExpense condition.
                cm.Items.Add(this.CreateMenuItemByParameter(ParameterType.IncomeDocumentNumber));
            }

            // User fields come from settings at run time rather than from the fixed ParameterType
            // list, so their number and captions vary. An empty collection adds no submenu at all.
            var userFieldsSettings = Context.GetUserFields();
            if (userFieldsSettings.Count > 0)
            {
                MenuItem userFields = new MenuItem { Header = "Пользовательские поля" };
                foreach (var prop in userFieldsSettings)
                {
                    // Every user field column is looked up with the shared UserField parameter
                    // type plus the field's FieldName. One ParameterType value covers all user
                    // fields, and the name tells their columns apart.
                    GridColumn column = this.GetColumn(ParameterType.UserField, prop.FieldName);
                    // These items are built here rather than by CreateMenuItemByParameter. The
                    // header is the caption from settings, and Tag holds the GridColumn found
                    // above, which pairs the entry with its column.
                    MenuItem item = new MenuItem { Header = prop.Caption, Tag = column };
                    userFields.Items.Add(item);
                }
                cm.Items.Add(userFields);
            }
            // EntryDate and Rate906 are always the last two top-level entries, after the optional
            // balance and user field groups, whatever the view or settings.
            cm.Items.Add(this.CreateMenuItemByParameter(ParameterType.EntryDate));
            cm.Items.Add(this.CreateMenuItemByParameter(ParameterType.Rate906));

            // The menu is complete only at this point, so the chooser is created last. It gets the
            // grid and the finished menu, and the new instance replaces whatever
            // gridColumnsChooser held before.
            gridColumnsChooser = new GridColumnsChooser(grid, cm);
        }
    }
}
