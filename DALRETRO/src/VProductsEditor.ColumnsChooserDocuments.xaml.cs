/*
 * Builds the column menu for each kind of products editor and hands it, together with the grid, to
 * a GridColumnsChooser. Each InitColumnsChooser method creates a fresh ContextMenu and fills it
 * with entries from CreateMenuItemByParameter, in the order they should appear. Related entries
 * are grouped under submenus that carry only a header. When the application context reports any
 * user-defined fields, a submenu of them is added; those items are built directly, with the
 * matching grid column kept in Tag. All six methods end by storing a new chooser in the shared
 * gridColumnsChooser field, so the method that ran last decides which menu is in use.
 */
using DevExpress.Xpf.Grid;
using DALRETRO.Domain.Models.Settings;
using DALRETRO.Helpers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DALRETRO
{
    /// <summary>
    /// Логика взаимодействия для VProductsEditor.xaml
    /// </summary>
    public partial class VProductsEditor : UserControl
    {
        /// <summary>
        /// Builds the widest menu of the set. It has flat entries first, then submenus for weight,
        /// packages (with pallets nested inside), preferences, customs payments, car data, excise
        /// marks and the DTS charges. The optional user-field submenu follows, and two
        /// excise-weight entries come last. Menu position follows add order, so moving an Add call
        /// moves the entry.
        /// </summary>
        void InitColumnsChooserAuto()
        {
            ContextMenu contextMenu = new ContextMenu();

            // Position is offered only in this menu. The other kinds begin with Name,
            // ProductPosition or PMGoodNumber instead.
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.Position));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.Name));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.TnvedCode));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.CustomsCost));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.GoodsHSCode));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.GoodsAdditionalCode));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.LGotsCategory));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.OriginCountry));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.InvoiceCost));

            // The Header is overwritten after the item is created, so the menu shows the literal
            // caption given here instead of whatever the helper put there. The ExpressDT methods
            // get the same effect by passing the caption as a second argument.
            var PackagesCount = CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.PhysicalQty1);
            PackagesCount.Header = "Количество физического объема";
            contextMenu.Items.Add(PackagesCount);

            // The same header override as the item above. Both overrides must come after
            // CreateMenuItemByParameter returns, or the helper's own caption would win.
            var PackagingType = CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.PhysicalQtyUnit1);
            PackagingType.Header = "Единица измерения физического объема";
            contextMenu.Items.Add(PackagingType);

            // A submenu that holds only a header. Netto and Brutto show as its children instead of
            // at the top level, and the same pair is grouped this way in GoodsTS and
            // PurchaseInvoice.
            MenuItem weightMenu = new MenuItem() { Header = "Вес" };

            weightMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.Netto));
            weightMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.Brutto));

            contextMenu.Items.Add(weightMenu);

            // Four package entries go here directly, and the pallet submenu is added below them.
            // This makes the deepest branch three levels: context menu, packages, pallets.
            MenuItem packages = new MenuItem() { Header = "Грузовые места и упаковка" };
            packages.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.PackageMode));
            packages.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.PackingKindDescription));
            packages.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.PackKind));
            packages.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.PlacesCount));

            MenuItem palletsMenu = new MenuItem() { Header = "Сведения о поддонах и паллетах" };

            palletsMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.PalletWeight));
            palletsMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.PlacesOnPallet));
            palletsMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.PalletType));

            // The pallet submenu is added after the four package entries, so it appears as the
            // last child of the packages group.
            packages.Items.Add(palletsMenu);

            contextMenu.Items.Add(packages);

            // Four entries for the product's customs privilege: the privilege itself, its
            // currency, and its measure quantity and type.
            MenuItem privilegies = new MenuItem() { Header = "Преференции" };
            privilegies.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductCustomsPrivilege));
            privilegies.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductCustomsPrivilegeCurrency));
            privilegies.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductCustomsPrivilegeMeasureQuantity));
            privilegies.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductCustomsPrivilegeMeasureType));

            contextMenu.Items.Add(privilegies);

            // Four customs-payment entries. PurchaseInvoice builds a similar group but shows only
            // ProductTaxesTotalForKind in its menu.
            MenuItem taxes = new MenuItem() { Header = "Таможенные платежи" };

            taxes.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductTaxesTotalForKind));
            taxes.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductCustomsFeeCalculationForm));
            taxes.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductCustomsFeeRate));
            taxes.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductCustomsFeeSum));

            contextMenu.Items.Add(taxes);


            // Nineteen car entries. GoodsTNVEDCode appears here even though TnvedCode is already
            // at the top level, because the two are separate parameters with separate columns.
            MenuItem carMenu = new MenuItem() { Header = "Сведения об автомобиле" };
            carMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.IssueYear));
            carMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.EngineVolume));
            carMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.EngineKW));
            carMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.EngineHP));
            carMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.EngineVolumeRatio));
            carMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.EngineRatio5));
            carMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.W));
            carMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.L));
            carMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.H));
            carMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.Mass));
            carMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ChassisVIN));
            carMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.BodyVIN));
            carMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.CabinVIN));
            carMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.VIN));
            carMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.GoodsTNVEDCode));
            carMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.TransmisionType));
            carMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.WheelFormula));
            carMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.WheelCount));
            carMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.WheelType));
            contextMenu.Items.Add(carMenu);


            // Three excise-mark entries: the measure quantity, the measure type and the mark
            // number.
            MenuItem tabelMenu = new MenuItem() { Header = "Сведения об акцизных марках" };
            tabelMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExciseMarkMeasureQuantity));
            tabelMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExciseMarkMeasureType));
            tabelMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExciseMarkNumber));
            contextMenu.Items.Add(tabelMenu);


            // Fourteen DTS entries, covering cost, customs value, measures, import tax, Tbor, net
            // weight, preference and exclusion codes, and the tax base. All of them sit under one
            // header.
            MenuItem dtsMenu = new MenuItem() { Header = "ДТС. Доп. начисления" };
            dtsMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.DTSCost));
            dtsMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.DTSCustomsValue));
            dtsMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.DTSMeasureCount));
            dtsMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.DTSMeasureType));
            dtsMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.DTSImportTaxRate));
            dtsMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.DTSImportTaxRateCalculationForm));
            dtsMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.DTSImportTaxSum));
            dtsMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.DTSNetWeight));
            dtsMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.DTSPreferenceCode));
            dtsMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.DTSSumExclusionCode));
            dtsMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.DTSTaxBaseSum));
            dtsMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.DTSTborRate));
            dtsMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.DTSTborRateCalculationForm));
            dtsMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.DTSTborSum));
            contextMenu.Items.Add(dtsMenu);

            // The list is read from the application context each time this method runs, so a
            // rebuild picks up any fields added since. An empty list skips the whole block, and no
            // empty submenu is shown.
            List<UserFieldSettings> userFields = DALRETRO.AppServices.Context.GetUserFields();
            if (userFields.Count > 0)
            {
                MenuItem userFieldsMenu = new MenuItem() { Header = "Пользовательские поля" };

                foreach (UserFieldSettings userField in userFields)
                {
                    // Every user field shares the UserField parameter, and only the
                    // FieldName tells the columns apart. The grid column is found by that pair, so
                    // two settings with the same FieldName resolve to the same column.
                    var column = GetColumn(DALRETRO.Domain.Enum.ParameterType.UserField, userField.FieldName);
                    // These items do not go through CreateMenuItemByParameter. The caption comes
                    // from the settings, and the column found above is stored in Tag for the
                    // chooser to work with.
                    MenuItem item = new MenuItem() { Header = userField.Caption, Tag = column };

                    userFieldsMenu.Items.Add(item);
                }

                // The submenu is appended only after the loop, so it lands after the DTS group and
                // holds one item per setting, in list order. For example, settings captioned A and
                // B give two items, A then B.
                contextMenu.Items.Add(userFieldsMenu);
            }

            // These two entries are added after the conditional block. They always end the menu,
            // whether or not the user-field submenu exists.
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExciseWeightWithMark));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExciseWeightWithoutMark));

            // By this point every entry is in place. The assignment replaces any chooser stored by
            // an earlier call of this or another InitColumnsChooser method.
            gridColumnsChooser = new GridColumnsChooser(grid, contextMenu);
        }

        /// <summary>
        /// A shorter menu. Eleven flat entries are followed by submenus for quantity, weight and
        /// characteristics, then the optional user fields.
        /// </summary>
        void InitColumnsChooserGoodsTS()
        {
            ContextMenu contextMenu = new ContextMenu();


            // Name leads this menu because there is no Position entry. Item order here is the
            // order the user sees.
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.Name));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.TnvedCode));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.CustomsCost));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.OriginCountry));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.InvoiceCost));
            // The Product-prefixed parameters from here to ProductSTOrderId are offered as flat
            // entries in this menu alone.
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductTaxesPaymentsCode));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductPosition));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductId));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductIsOver));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductPartOfGtd));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductSTOrderId));

            // Groups the transport quantity with the goods count. PurchaseInvoice builds an
            // identical group.
            MenuItem countMenu = new MenuItem() { Header = "Количество" };

            countMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.QtyTransp));
            countMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductGoodsCount));
            contextMenu.Items.Add(countMenu);

            MenuItem weightMenu = new MenuItem() { Header = "Вес" };
            weightMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.Netto));
            weightMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.Brutto));

            contextMenu.Items.Add(weightMenu);

            // Description, characteristic, GoodsTNVEDCode and event type sit together under one
            // header instead of at the top level.
            MenuItem specMenu = new MenuItem() { Header = "Характеристики" };
            specMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductDescriptionOfGoods));
            specMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductCharacteristic));
            specMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.GoodsTNVEDCode));
            specMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductEventType));

            contextMenu.Items.Add(specMenu);


            // The same user-field block as in the other methods. The submenu is added only when
            // the context returns at least one setting, and each item's Tag holds the column found
            // by the UserField parameter and the field name.
            List<UserFieldSettings> userFields = DALRETRO.AppServices.Context.GetUserFields();
            if (userFields.Count > 0)
            {
                MenuItem userFieldsMenu = new MenuItem() { Header = "Пользовательские поля" };

                foreach (UserFieldSettings userField in userFields)
                {
                    GridColumn column = GetColumn(DALRETRO.Domain.Enum.ParameterType.UserField, userField.FieldName);
                    MenuItem item = new MenuItem() { Header = userField.Caption, Tag = column };

                    userFieldsMenu.Items.Add(item);
                }

                contextMenu.Items.Add(userFieldsMenu);
            }
            // Nothing is added after the user-field submenu here. When it exists, it is the last
            // entry.
            gridColumnsChooser = new GridColumnsChooser(grid, contextMenu);

        }

        /// <summary>
        /// The only menu with no fixed submenus. Nine flat entries are followed by the optional
        /// user fields.
        /// </summary>
        void InitColumnsChooserNomenclature()
        {
            ContextMenu contextMenu = new ContextMenu();

            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.Name));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.TnvedCode));
            // BalanceCount is offered only in this menu.
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.BalanceCount));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductGoodsCount));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductDescriptionOfGoods));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductEventType));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.GoodsTNVEDCode));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductTaxesPaymentsCode));

            // The last fixed entry. Anything added after it and before the user-field block would
            // appear above that submenu.
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductCharacteristic));


            // The user-field submenu is built exactly as in the other methods. It is skipped when
            // the list is empty.
            List<UserFieldSettings> userFields = DALRETRO.AppServices.Context.GetUserFields();
            if (userFields.Count > 0)
            {
                MenuItem userFieldsMenu = new MenuItem() { Header = "Пользовательские поля" };

                foreach (UserFieldSettings userField in userFields)
                {
                    GridColumn column = GetColumn(DALRETRO.Domain.Enum.ParameterType.UserField, userField.FieldName);
                    MenuItem item = new MenuItem() { Header = userField.Caption, Tag = column };

                    userFieldsMenu.Items.Add(item);
                }

                contextMenu.Items.Add(userFieldsMenu);
            }

            // This replaces the shared chooser with one built from the flat menu above.
            gridColumnsChooser = new GridColumnsChooser(grid, contextMenu);

        }

        /// <summary>
        /// A menu of flat entries for sender and recipient data. Three of them get their captions
        /// through the second argument of CreateMenuItemByParameter.
        /// </summary>
        void InitColumnsChooserExpressDT()
        {
            ContextMenu contextMenu = new ContextMenu();
            // The caption is passed into the helper here, not assigned to Header afterwards as the
            // Auto menu does for its physical-quantity entries.
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.IndividualInvoice, "Инд. накладная"));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.Consignor, "Инд. отправитель (ИО)"));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.OriginCountry));
            // Region, city and street-house fields for the consignor follow the consignor entry.
            // The consignee fields below mirror them and add a country.
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ConsignorRegion));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ConsignorCity));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ConsignorStreetHouse));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.Consignee, "Инд. получатель (ИП)"));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ConsigneeCountry));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ConsigneeRegion));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ConsigneeCity));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ConsigneeStreetHouse));

            // The optional user fields come after the consignee block. This makes them the last
            // entry of this menu when present.
            List<UserFieldSettings> userFields = DALRETRO.AppServices.Context.GetUserFields();
            if (userFields.Count > 0)
            {
                MenuItem userFieldsMenu = new MenuItem() { Header = "Пользовательские поля" };

                foreach (UserFieldSettings userField in userFields)
                {
                    GridColumn column = GetColumn(DALRETRO.Domain.Enum.ParameterType.UserField, userField.FieldName);
                    MenuItem item = new MenuItem() { Header = userField.Caption, Tag = column };

                    userFieldsMenu.Items.Add(item);
                }

                contextMenu.Items.Add(userFieldsMenu);
            }


            // This builds the chooser from the menu and overwrites the field shared with the other
            // methods.
            gridColumnsChooser = new GridColumnsChooser(grid, contextMenu);
        }

        /// <summary>
        /// Eight flat entries are followed by ten document groups, each with a name, number and
        /// date. Group 1 uses the unsuffixed parameters, and groups 2 to 10 use the ones ending in
        /// their own number. Then come the place-score entry and the optional user fields.
        /// </summary>
        void InitColumnsChooserExpressDT2()
        {
            ContextMenu contextMenu = new ContextMenu();
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.IndividualInvoice, "Инд. накладная"));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.TnvedCode));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.Name));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.QtyTransp));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.Brutto));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.Netto));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.InvoiceCost));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductPackagingType));


            // Group 1 maps to ExpressDTDocName, ExpressDTDocNumber and ExpressDTDocDate with no
            // suffix.
            MenuItem doc1 = new MenuItem() { Header = "Документ 1" };
            doc1.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocName));
            doc1.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocNumber));
            doc1.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocDate));
            contextMenu.Items.Add(doc1);

            // From here on, group N uses the parameters suffixed N. For example, group 2 uses
            // ExpressDTDocName2, ExpressDTDocNumber2 and ExpressDTDocDate2. A new group needs its
            // own triple of parameters.
            MenuItem doc2 = new MenuItem() { Header = "Документ 2" };
            doc2.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocName2));
            doc2.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocNumber2));
            doc2.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocDate2));
            contextMenu.Items.Add(doc2);

            MenuItem doc3 = new MenuItem() { Header = "Документ 3" };
            doc3.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocName3));
            doc3.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocNumber3));
            doc3.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocDate3));
            contextMenu.Items.Add(doc3);

            MenuItem doc4 = new MenuItem() { Header = "Документ 4" };
            doc4.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocName4));
            doc4.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocNumber4));
            doc4.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocDate4));
            contextMenu.Items.Add(doc4);

            MenuItem doc5 = new MenuItem() { Header = "Документ 5" };
            doc5.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocName5));
            doc5.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocNumber5));
            doc5.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocDate5));
            contextMenu.Items.Add(doc5);

            MenuItem doc6 = new MenuItem() { Header = "Документ 6" };
            doc6.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocName6));
            doc6.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocNumber6));
            doc6.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocDate6));
            contextMenu.Items.Add(doc6);

            MenuItem doc7 = new MenuItem() { Header = "Документ 7" };
            doc7.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocName7));
            doc7.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocNumber7));
            doc7.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocDate7));
            contextMenu.Items.Add(doc7);

            MenuItem doc8 = new MenuItem() { Header = "Документ 8" };
            doc8.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocName8));
            doc8.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocNumber8));
            doc8.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocDate8));
            contextMenu.Items.Add(doc8);

            MenuItem doc9 = new MenuItem() { Header = "Документ 9" };
            doc9.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocName9));
            doc9.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocNumber9));
            doc9.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocDate9));
            contextMenu.Items.Add(doc9);

            MenuItem doc10 = new MenuItem() { Header = "Документ 10" };
            doc10.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocName10));
            doc10.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocNumber10));
            doc10.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ExpressDTDocDate10));
            contextMenu.Items.Add(doc10);

            // Added after all ten document groups, so it follows them in the menu and precedes the
            // user-field submenu.
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductExpressDTPlaceScore));

            // The user-field submenu is built as elsewhere, and only when the settings list has
            // entries.
            List<UserFieldSettings> userFields = DALRETRO.AppServices.Context.GetUserFields();
            if (userFields.Count > 0)
            {
                MenuItem userFieldsMenu = new MenuItem() { Header = "Пользовательские поля" };

                foreach (UserFieldSettings userField in userFields)
                {
                    GridColumn column = GetColumn(DALRETRO.Domain.Enum.ParameterType.UserField, userField.FieldName);
                    MenuItem item = new MenuItem() { Header = userField.Caption, Tag = column };

                    userFieldsMenu.Items.Add(item);
                }

                contextMenu.Items.Add(userFieldsMenu);
            }

            gridColumnsChooser = new GridColumnsChooser(grid, contextMenu);
        }

        /// <summary>
        /// Six flat entries are followed by submenus for quantity, weight and characteristics, then
        /// the optional user fields.
        /// </summary>
        void InitColumnsChooserPurchaseInvoice()
        {
            ContextMenu contextMenu = new ContextMenu();

            // PMGoodNumber and PMGoodDescription lead this menu. The PM entries appear only in
            // purchase-invoice menus.
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.PMGoodNumber));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.PMGoodDescription));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.TnvedCode));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.Name));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.InvoiceCost));
            contextMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.PMLineCostNative));


            // Quantity group, the same as in GoodsTS.
            MenuItem countMenu = new MenuItem() { Header = "Количество" };

            countMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.QtyTransp));
            countMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductGoodsCount));
            contextMenu.Items.Add(countMenu);

            // Weight group, holding Netto and then Brutto.
            MenuItem weightMenu = new MenuItem() { Header = "Вес" };
            weightMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.Netto));
            weightMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.Brutto));

            contextMenu.Items.Add(weightMenu);

            // GoodsTNVEDCode and OriginCountry are children of this submenu, not top-level entries
            // as in the GoodsTS and Auto menus.
            MenuItem specMenu = new MenuItem() { Header = "Характеристики" };
            specMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.PMBuyerProductName));

            specMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductEventType));
            specMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductGoodBarCode));
            specMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductSKUProdBuh));
            specMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.GoodsTNVEDCode));
            specMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.OriginCountry));



            MenuItem docMenu = new MenuItem();
            docMenu.Header = "Документы";
            docMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.PMIndividualInvoice));
            docMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.DTD));
            docMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.InvoiceDeclarationNumberOrFakeId));
            docMenu.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.PMEventType));



            MenuItem taxes = new MenuItem();
            taxes.Header = "Таможенные платежи";
            taxes.Items.Add(CreateMenuItemByParameter(DALRETRO.Domain.Enum.ParameterType.ProductTaxesTotalForKind));

            // Appended after the weight group. This makes it the last fixed entry before the
            // user-field submenu.
            contextMenu.Items.Add(specMenu);

            // User fields are read again here, so this menu reflects the settings as they are when
            // this method runs.
            List<UserFieldSettings> userFields = DALRETRO.AppServices.Context.GetUserFields();

            if (userFields.Count > 0)
            {
                MenuItem userFieldsMenu = new MenuItem() { Header = "Пользовательские поля" };

                foreach (UserFieldSettings userField in userFields)
                {
                    // The column is resolved by the shared UserField parameter together
                    // with the field's own name, the same way as in the other kinds.
                    GridColumn column = GetColumn(DALRETRO.Domain.Enum.ParameterType.UserField, userField.FieldName);
                    MenuItem item = new MenuItem() { Header = userField.Caption, Tag = column };

                    userFieldsMenu.Items.Add(item);
                }
                contextMenu.Items.Add(userFieldsMenu);
            }

            // The finished menu and the grid go to a new chooser, which replaces the one held in
            // the shared field.
            gridColumnsChooser = new GridColumnsChooser(grid, contextMenu);
        }



    }
}
