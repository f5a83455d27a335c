/*
 * Builds the column-header context menu for the import window's grid view. It empties the view's
 * ColumnMenuCustomizations and refills it with buttons, each tagged with a ParameterInfo for one
 * import parameter and wired to the shared item_ItemClick handler. Related parameters are grouped
 * into BarSubItem submenus, and some of those hold further submenus, while a few buttons sit
 * directly at the top level. Two AddMenuItem overloads create the fixed buttons: one appends to
 * the view and the other to a submenu. User-defined fields come from Context and get their own
 * submenu only when any exist. The order of the Add calls sets the order in which entries are
 * appended.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Grid;
using DALRETRO.AppServices;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Settings;
using DALRETRO.Infrastructure.Import;
using System.Collections.Generic;

namespace DALRETRO.Import
{
    public partial class ImportWindow
    {
        #region Constructor and Destructor

        /// <summary>
        /// Rebuilds the whole column menu in one pass. A group joins the menu only through a
        /// view.ColumnMenuCustomizations.Add call or by being linked into another group's
        /// ItemLinks. That is why each group is filled with its buttons, and any nested submenu is
        /// linked, before the group itself is added.
        /// </summary>
        private void InitColumnMenu()
        {
            // Clearing first means a repeated call rebuilds the customizations instead of
            // appending a second copy of every entry after the first.
            view.ColumnMenuCustomizations.Clear();

            RemovePopupMenuItems();

            // These ten parameters go straight onto the top level through the TableView overload.
            // Each becomes a single button captioned with the header that
            // GetHeaderNameByParameterType returns for it.
            AddMenuItem(view, ParameterType.ProductModel);
            AddMenuItem(view, ParameterType.GoodsModelRu);
            AddMenuItem(view, ParameterType.InvoiceCost);
            AddMenuItem(view, ParameterType.GoodsCustomsPayments);
            AddMenuItem(view, ParameterType.GoodsFromRegistryName);
            AddMenuItem(view, ParameterType.OwnSign);
            AddMenuItem(view, ParameterType.InventorySign);
            AddMenuItem(view, ParameterType.Cost);
            AddMenuItem(view, ParameterType.OriginCountry);
            AddMenuItem(view, ParameterType.DocumentBypass);

            // The submenu caption is literal Russian text set here, while each button inside still
            // takes its caption from the header lookup because no title is passed.
            BarSubItem itemQuantityGroup = new BarSubItem { Content = "Количество" };
            AddMenuItem(itemQuantityGroup, ParameterType.QtyTransp);
            AddMenuItem(itemQuantityGroup, ParameterType.DocumentQuantity);
            AddMenuItem(itemQuantityGroup, ParameterType.AdditionalQuantity);
            AddMenuItem(itemQuantityGroup, ParameterType.DocumentQuantity1);
            AddMenuItem(itemQuantityGroup, ParameterType.DocumentQuantity2);
            AddMenuItem(itemQuantityGroup, ParameterType.DocumentQuantity3);
            // The quantity group is added only after all six of its buttons are linked, so it
            // joins the menu already complete.
            view.ColumnMenuCustomizations.Add(itemQuantityGroup);

            // Weight group: gross, additional mass and net, appended after the quantity group.
            BarSubItem itemWeightGroup = new BarSubItem { Content = "Вес" };
            AddMenuItem(itemWeightGroup, ParameterType.Brutto);
            AddMenuItem(itemWeightGroup, ParameterType.AdditionalMass);
            AddMenuItem(itemWeightGroup, ParameterType.Netto);
            view.ColumnMenuCustomizations.Add(itemWeightGroup);

            // Cargo and packaging group. Its eight buttons are linked first and the pallet submenu
            // after them, so the pallet submenu ends up as the last entry inside this group.
            BarSubItem itemCargoAndPackagingGroup = new BarSubItem { Content = "Грузовые места и упаковка" };
            AddMenuItem(itemCargoAndPackagingGroup, ParameterType.TransportTicket);
            AddMenuItem(itemCargoAndPackagingGroup, ParameterType.PackingView);
            AddMenuItem(itemCargoAndPackagingGroup, ParameterType.PackCount);
            AddMenuItem(itemCargoAndPackagingGroup, ParameterType.PackageMark);
            AddMenuItem(itemCargoAndPackagingGroup, ParameterType.AdditionalUnitId);
            AddMenuItem(itemCargoAndPackagingGroup, ParameterType.AdditionalUnitQuantity);
            AddMenuItem(itemCargoAndPackagingGroup, ParameterType.ContainerQuantity);
            AddMenuItem(itemCargoAndPackagingGroup, ParameterType.ContainersOwner);

            // The pallet submenu is never added to the view itself; it reaches the menu only as a
            // child of the cargo group.
            BarSubItem palletGroup = new BarSubItem { Content = "Сведения о поддонах и паллетах" };
            AddMenuItem(palletGroup, ParameterType.PalletePack);
            AddMenuItem(palletGroup, ParameterType.PalleteQuantity);
            AddMenuItem(palletGroup, ParameterType.PalleteDescription);

            // Linking must happen before the cargo group is added below, so the cargo group enters
            // the customizations with the pallet submenu already inside it.
            itemCargoAndPackagingGroup.ItemLinks.Add(palletGroup);
            view.ColumnMenuCustomizations.Add(itemCargoAndPackagingGroup);

            // Called at this point in the sequence, so any entries it appends to the
            // customizations follow the cargo group and come before the preferences group.
            InitContainersMenu();

            // Preferences group: goods preferences together with the document recipient's name,
            // address and foreign flag.
            BarSubItem itemPreferentialGroup = new BarSubItem { Content = "Преференции" };
            AddMenuItem(itemPreferentialGroup, ParameterType.GoodsPreferences);
            AddMenuItem(itemPreferentialGroup, ParameterType.DocumentRecipientName);
            AddMenuItem(itemPreferentialGroup, ParameterType.DocumentRecipientAddress);
            AddMenuItem(itemPreferentialGroup, ParameterType.DocumentRecipientForeign);
            AddMenuItem(itemPreferentialGroup, ParameterType.GoodsPreferences);
            view.ColumnMenuCustomizations.Add(itemPreferentialGroup);

            BarSubItem itemPaymentGroup = new BarSubItem { Content = "Таможенные платежи" };
            // AddCustomsPaymentMenuItems receives the new, still empty submenu. The submenu is
            // added to the view only after that call returns.
            AddCustomsPaymentMenuItems(itemPaymentGroup);
            view.ColumnMenuCustomizations.Add(itemPaymentGroup);

            // Dimensions group for sheet 31.1: length, width, height and volume, in that order.
            BarSubItem itemSheet31 = new BarSubItem { Content = "[31.1] Размеры" };
            AddMenuItem(itemSheet31, ParameterType.DimensionsLength);
            AddMenuItem(itemSheet31, ParameterType.DimensionsWidth);
            AddMenuItem(itemSheet31, ParameterType.DimensionsHeight);
            AddMenuItem(itemSheet31, ParameterType.Sheet31SizeVolume);
            view.ColumnMenuCustomizations.Add(itemSheet31);

            // Characteristics group: seventeen description, manufacturer, unloading and FTS
            // parameters, followed by one nested submenu.
            BarSubItem itemDescriptionGroup = new BarSubItem { Content = "Характеристики" };
            AddMenuItem(itemDescriptionGroup, ParameterType.Name);
            AddMenuItem(itemDescriptionGroup, ParameterType.GoodyName);
            AddMenuItem(itemDescriptionGroup, ParameterType.Manufacturer);
            AddMenuItem(itemDescriptionGroup, ParameterType.ManufacturerNameRus);
            AddMenuItem(itemDescriptionGroup, ParameterType.ManufacturerCountry);
            AddMenuItem(itemDescriptionGroup, ParameterType.ManufacturerAddress);
            AddMenuItem(itemDescriptionGroup, ParameterType.ManufacturerINN);
            AddMenuItem(itemDescriptionGroup, ParameterType.ManufacturerOGRN);
            AddMenuItem(itemDescriptionGroup, ParameterType.ManufacturerDocCode);
            AddMenuItem(itemDescriptionGroup, ParameterType.ManufacturerDocNumber);
            AddMenuItem(itemDescriptionGroup, ParameterType.ManufacturerDocDate);
            AddMenuItem(itemDescriptionGroup, ParameterType.ManufacturerDocSigner);
            AddMenuItem(itemDescriptionGroup, ParameterType.UnloadingDate);
            AddMenuItem(itemDescriptionGroup, ParameterType.UnloadingNumber);
            AddMenuItem(itemDescriptionGroup, ParameterType.FTSGodName);
            AddMenuItem(itemDescriptionGroup, ParameterType.FTSGodNumber);
            AddMenuItem(itemDescriptionGroup, ParameterType.FTSGodDate);
            // The traceable-goods submenu is linked after the seventeen buttons above, so it
            // appears as the last entry of the characteristics group.
            BarSubItem igisGroup = new BarSubItem { Content = "Прослеживаемый товар" };
            AddMenuItem(igisGroup, ParameterType.IgisCode);
            AddMenuItem(igisGroup, ParameterType.IgisCase);
            // Linked before the characteristics group is added to the view, for the same reason as
            // the pallet submenu.
            itemDescriptionGroup.ItemLinks.Add(igisGroup);
            view.ColumnMenuCustomizations.Add(itemDescriptionGroup);

            // "Документ N" takes DocumentCodeN, DocumentNumberN, DocumentDateN and
            // DocumentPresentingDateN; its other three fields are unsuffixed for "Документ 1" and
            // take suffix N-1 after it. Each of the ten submenus holds the same seven fields in
            // the same order.
            BarSubItem itemDocumentGroup = new BarSubItem { Content = "Документы" };
            BarSubItem itemDocument1Group = new BarSubItem { Content = "Документ 1" };
            AddMenuItem(itemDocument1Group, ParameterType.DocumentCode1);
            AddMenuItem(itemDocument1Group, ParameterType.DocumentNumber1);
            AddMenuItem(itemDocument1Group, ParameterType.DocumentDate1);
            AddMenuItem(itemDocument1Group, ParameterType.DocumentPresentingDate1);
            AddMenuItem(itemDocument1Group, ParameterType.DocumentRecipientId);
            AddMenuItem(itemDocument1Group, ParameterType.DocumentSignOriginOriginal);
            AddMenuItem(itemDocument1Group, ParameterType.DocumentSignOriginCurrent);
            BarSubItem itemDocument2Group = new BarSubItem { Content = "Документ 2" };
            AddMenuItem(itemDocument2Group, ParameterType.DocumentCode2);
            AddMenuItem(itemDocument2Group, ParameterType.DocumentNumber2);
            AddMenuItem(itemDocument2Group, ParameterType.DocumentDate2);
            AddMenuItem(itemDocument2Group, ParameterType.DocumentPresentingDate2);
            AddMenuItem(itemDocument2Group, ParameterType.DocumentRecipientId1);
            AddMenuItem(itemDocument2Group, ParameterType.DocumentSignOriginOriginal1);
            AddMenuItem(itemDocument2Group, ParameterType.DocumentSignOriginCurrent1);
            BarSubItem itemDocument3Group = new BarSubItem { Content = "Документ 3" };
            AddMenuItem(itemDocument3Group, ParameterType.DocumentCode3);
            AddMenuItem(itemDocument3Group, ParameterType.DocumentNumber3);
            AddMenuItem(itemDocument3Group, ParameterType.DocumentDate3);
            AddMenuItem(itemDocument3Group, ParameterType.DocumentPresentingDate3);
            AddMenuItem(itemDocument3Group, ParameterType.DocumentRecipientId2);
            AddMenuItem(itemDocument3Group, ParameterType.DocumentSignOriginOriginal2);
            AddMenuItem(itemDocument3Group, ParameterType.DocumentSignOriginCurrent2);
            BarSubItem itemDocument4Group = new BarSubItem { Content = "Документ 4" };
            AddMenuItem(itemDocument4Group, ParameterType.DocumentCode4);
            AddMenuItem(itemDocument4Group, ParameterType.DocumentNumber4);
            AddMenuItem(itemDocument4Group, ParameterType.DocumentDate4);
            AddMenuItem(itemDocument4Group, ParameterType.DocumentPresentingDate4);
            AddMenuItem(itemDocument4Group, ParameterType.DocumentRecipientId3);
            AddMenuItem(itemDocument4Group, ParameterType.DocumentSignOriginOriginal3);
            AddMenuItem(itemDocument4Group, ParameterType.DocumentSignOriginCurrent3);
            BarSubItem itemDocument5Group = new BarSubItem { Content = "Документ 5" };
            AddMenuItem(itemDocument5Group, ParameterType.DocumentCode5);
            AddMenuItem(itemDocument5Group, ParameterType.DocumentNumber5);
            AddMenuItem(itemDocument5Group, ParameterType.DocumentDate5);
            AddMenuItem(itemDocument5Group, ParameterType.DocumentPresentingDate5);
            AddMenuItem(itemDocument5Group, ParameterType.DocumentRecipientId4);
            AddMenuItem(itemDocument5Group, ParameterType.DocumentSignOriginOriginal4);
            AddMenuItem(itemDocument5Group, ParameterType.DocumentSignOriginCurrent4);
            BarSubItem itemDocument6Group = new BarSubItem { Content = "Документ 6" };
            AddMenuItem(itemDocument6Group, ParameterType.DocumentCode6);
            AddMenuItem(itemDocument6Group, ParameterType.DocumentNumber6);
            AddMenuItem(itemDocument6Group, ParameterType.DocumentDate6);
            AddMenuItem(itemDocument6Group, ParameterType.DocumentPresentingDate6);
            AddMenuItem(itemDocument6Group, ParameterType.DocumentRecipientId5);
            AddMenuItem(itemDocument6Group, ParameterType.DocumentSignOriginOriginal5);
            AddMenuItem(itemDocument6Group, ParameterType.DocumentSignOriginCurrent5);
            BarSubItem itemDocument7Group = new BarSubItem { Content = "Документ 7" };
            AddMenuItem(itemDocument7Group, ParameterType.DocumentCode7);
            AddMenuItem(itemDocument7Group, ParameterType.DocumentNumber7);
            AddMenuItem(itemDocument7Group, ParameterType.DocumentDate7);
            AddMenuItem(itemDocument7Group, ParameterType.DocumentPresentingDate7);
            AddMenuItem(itemDocument7Group, ParameterType.DocumentRecipientId6);
            AddMenuItem(itemDocument7Group, ParameterType.DocumentSignOriginOriginal6);
            AddMenuItem(itemDocument7Group, ParameterType.DocumentSignOriginCurrent6);
            BarSubItem itemDocument8Group = new BarSubItem { Content = "Документ 8" };
            AddMenuItem(itemDocument8Group, ParameterType.DocumentCode8);
            AddMenuItem(itemDocument8Group, ParameterType.DocumentNumber8);
            AddMenuItem(itemDocument8Group, ParameterType.DocumentDate8);
            AddMenuItem(itemDocument8Group, ParameterType.DocumentPresentingDate8);
            AddMenuItem(itemDocument8Group, ParameterType.DocumentRecipientId7);
            AddMenuItem(itemDocument8Group, ParameterType.DocumentSignOriginOriginal7);
            AddMenuItem(itemDocument8Group, ParameterType.DocumentSignOriginCurrent7);
            BarSubItem itemDocument9Group = new BarSubItem { Content = "Документ 9" };
            AddMenuItem(itemDocument9Group, ParameterType.DocumentCode9);
            AddMenuItem(itemDocument9Group, ParameterType.DocumentNumber9);
            AddMenuItem(itemDocument9Group, ParameterType.DocumentDate9);
            AddMenuItem(itemDocument9Group, ParameterType.DocumentPresentingDate9);
            AddMenuItem(itemDocument9Group, ParameterType.DocumentRecipientId8);
            AddMenuItem(itemDocument9Group, ParameterType.DocumentSignOriginOriginal8);
            AddMenuItem(itemDocument9Group, ParameterType.DocumentSignOriginCurrent8);
            BarSubItem itemDocument10Group = new BarSubItem { Content = "Документ 10" };
            AddMenuItem(itemDocument10Group, ParameterType.DocumentCode10);
            AddMenuItem(itemDocument10Group, ParameterType.DocumentNumber10);
            AddMenuItem(itemDocument10Group, ParameterType.DocumentDate10);
            AddMenuItem(itemDocument10Group, ParameterType.DocumentPresentingDate10);
            AddMenuItem(itemDocument10Group, ParameterType.DocumentRecipientId9);
            AddMenuItem(itemDocument10Group, ParameterType.DocumentSignOriginOriginal9);
            AddMenuItem(itemDocument10Group, ParameterType.DocumentSignOriginCurrent9);
            // The ten document submenus are linked in numeric order, and only after every one of
            // them has been filled.
            itemDocumentGroup.ItemLinks.Add(itemDocument1Group);
            itemDocumentGroup.ItemLinks.Add(itemDocument2Group);
            itemDocumentGroup.ItemLinks.Add(itemDocument3Group);
            itemDocumentGroup.ItemLinks.Add(itemDocument4Group);
            itemDocumentGroup.ItemLinks.Add(itemDocument5Group);
            itemDocumentGroup.ItemLinks.Add(itemDocument6Group);
            itemDocumentGroup.ItemLinks.Add(itemDocument7Group);
            itemDocumentGroup.ItemLinks.Add(itemDocument8Group);
            itemDocumentGroup.ItemLinks.Add(itemDocument9Group);
            itemDocumentGroup.ItemLinks.Add(itemDocument10Group);
            // These two date parameters sit directly in the Документы group, after the ten
            // numbered submenus, rather than inside any one document.
            AddMenuItem(itemDocumentGroup, ParameterType.DocumentFoundPresentedDate);
            AddMenuItem(itemDocumentGroup, ParameterType.DocumentFoundManufactureDate);
            view.ColumnMenuCustomizations.Add(itemDocumentGroup);

            // Box 40 group. These are the only calls here that pass explicit captions, so
            // GetHeaderNameByParameterType is not consulted for these nine buttons. For example,
            // G40Qty shows "Количество" whatever header the lookup would give.
            BarSubItem itemGTD40Group = new BarSubItem { Content = "Графа 40" };
            AddMenuItem(itemGTD40Group, ParameterType.G40DocCode, "Код документа");
            AddMenuItem(itemGTD40Group, ParameterType.G40NumDT, "№ ДТ");
            AddMenuItem(itemGTD40Group, ParameterType.G40NumProduct, "№ товара");
            AddMenuItem(itemGTD40Group, ParameterType.G40Country, "Страна таможни");
            AddMenuItem(itemGTD40Group, ParameterType.G40NettoWriteOff, "Масса нетто для списания");
            AddMenuItem(itemGTD40Group, ParameterType.G40Netto, "Масса нетто");
            AddMenuItem(itemGTD40Group, ParameterType.G40Qty, "Количество");
            AddMenuItem(itemGTD40Group, ParameterType.G40Unit, "Единица измерения");
            AddMenuItem(itemGTD40Group, ParameterType.G40Tnved, "Код ТНВЭД");
            view.ColumnMenuCustomizations.Add(itemGTD40Group);

            // Vehicle group: eighteen car parameters such as passport, VIN, body, chassis and
            // engine numbers, colour, category, masses and sale-record day, month and year.
            BarSubItem itemCarGroup = new BarSubItem { Content = "Автомобили" };
            AddMenuItem(itemCarGroup, ParameterType.PassportNumber);
            AddMenuItem(itemCarGroup, ParameterType.ModelAutomobile);
            AddMenuItem(itemCarGroup, ParameterType.VinCode);
            AddMenuItem(itemCarGroup, ParameterType.BodyNumber);
            AddMenuItem(itemCarGroup, ParameterType.ChassisNumber);
            AddMenuItem(itemCarGroup, ParameterType.VehicleColor);
            AddMenuItem(itemCarGroup, ParameterType.VehicleCategory);
            AddMenuItem(itemCarGroup, ParameterType.YearOfConstruct);
            AddMenuItem(itemCarGroup, ParameterType.EnergyValue);
            AddMenuItem(itemCarGroup, ParameterType.VehicleToUnladenMass);
            AddMenuItem(itemCarGroup, ParameterType.VehicleAllowedWeight);
            AddMenuItem(itemCarGroup, ParameterType.VehicleSaleRecM);
            AddMenuItem(itemCarGroup, ParameterType.VehicleSaleRecD);
            AddMenuItem(itemCarGroup, ParameterType.VehicleSaleRecY);
            AddMenuItem(itemCarGroup, ParameterType.VehicleWeightDifferenceTare);
            AddMenuItem(itemCarGroup, ParameterType.VehicleWeightDifferenceBrand);
            AddMenuItem(itemCarGroup, ParameterType.VehicleFSET);
            AddMenuItem(itemCarGroup, ParameterType.EngineNumber);
            view.ColumnMenuCustomizations.Add(itemCarGroup);

            // DutyRate, ReleaseDate and GoodsRef are top-level buttons. They are placed after the
            // car group rather than with the first ten top-level entries, so they are appended
            // further down the collection.
            AddMenuItem(view, ParameterType.DutyRate);

            AddMenuItem(view, ParameterType.ReleaseDate);
            AddMenuItem(view, ParameterType.GoodsRef);

            // Excise marks group: the mark codes, the mark count and the count of marks flagged as
            // false.
            BarSubItem itemExciseGroup = new BarSubItem { Content = "Сведения об акцизных марках" };
            AddMenuItem(itemExciseGroup, ParameterType.ExciseCodeBrands);
            AddMenuItem(itemExciseGroup, ParameterType.ExciseCountBrands);
            AddMenuItem(itemExciseGroup, ParameterType.ExciseCountFalseBrands);
            view.ColumnMenuCustomizations.Add(itemExciseGroup);

            // User fields are inserted between the excise group and the additional-charges group.
            // When Context reports no fields, nothing is added at this position.
            AddChooserUserFields();

            // Additional-charges group with fourteen customs-payment parameters, appended after
            // everything else in the menu.
            BarSubItem itemCustomsPaymentsGroup = new BarSubItem { Content = "ДТС. Доп. начисления" };
            AddMenuItem(itemCustomsPaymentsGroup, ParameterType.CustomsPaymentCod);
            AddMenuItem(itemCustomsPaymentsGroup, ParameterType.CustomsPaymentName);
            AddMenuItem(itemCustomsPaymentsGroup, ParameterType.CustomsPaymentSum);
            AddMenuItem(itemCustomsPaymentsGroup, ParameterType.CustomsPaymentRate);
            AddMenuItem(itemCustomsPaymentsGroup, ParameterType.CustomsPaymentBase);
            AddMenuItem(itemCustomsPaymentsGroup, ParameterType.CustomsPaymentMethod);
            AddMenuItem(itemCustomsPaymentsGroup, ParameterType.CustomsPaymentMult);
            AddMenuItem(itemCustomsPaymentsGroup, ParameterType.CustomsPaymentQual);
            AddMenuItem(itemCustomsPaymentsGroup, ParameterType.CustomsPaymentUnit);
            AddMenuItem(itemCustomsPaymentsGroup, ParameterType.CustomsPaymentCount);
            AddMenuItem(itemCustomsPaymentsGroup, ParameterType.CustomsPaymentFactStateCode);
            AddMenuItem(itemCustomsPaymentsGroup, ParameterType.CustomsPaymentFactCurrencyCode);
            AddMenuItem(itemCustomsPaymentsGroup, ParameterType.CustomsPaymentRateDoc);
            AddMenuItem(itemCustomsPaymentsGroup, ParameterType.CustomsPaymentBaseFT);
            view.ColumnMenuCustomizations.Add(itemCustomsPaymentsGroup);
        }

        /// <summary>
        /// Adds one "Пользовательские поля" submenu with one button per user field that Context
        /// returns, in the order of that list. Unlike the fixed parameters, each button's
        /// ParameterInfo is built directly instead of through ParameterInfo.Create.
        /// </summary>
        void AddChooserUserFields()
        {
            // Queried on every rebuild, so the submenu reflects the user fields Context reports at
            // the time InitColumnMenu runs.
            List<UserFieldSettings> userFields = Context.GetUserFields();
            // With zero fields the submenu is skipped entirely, so this method never adds an empty
            // "Пользовательские поля" entry.
            if (userFields.Count > 0)
            {
                BarSubItem itemUserFieldGroup = new BarSubItem { Content = "Пользовательские поля" };
                foreach (UserFieldSettings field in userFields)
                {
                    // Every button carries ParameterType.GoodsUserField and is told apart only by
                    // UserFieldName, with the field's type carried along and AllowMerge set to
                    // false. For example, two configured fields give one submenu with two buttons
                    // whose tags share a parameter type but differ in UserFieldName and
                    // UserFieldType; the caption shown is each field's Caption.
                    BarButtonItem item = new BarButtonItem
                    {
                        Content = field.Caption,
                        Tag = new ParameterInfo()
                        {
                            ParameterType = ParameterType.GoodsUserField,
                            UserFieldName = field.FieldName,
                            AllowMerge = false,
                            UserFieldType = field.FieldType
                        }
                    };
                    // Shares item_ItemClick with every fixed-parameter button, so the tag is what
                    // distinguishes a user-field button from the others when it is clicked.
                    item.ItemClick += item_ItemClick;
                    itemUserFieldGroup.ItemLinks.Add(item);
                }
                // Added only inside the count check, so the submenu exists in the menu only when
                // at least one field was linked into it.
                view.ColumnMenuCustomizations.Add(itemUserFieldGroup);
            }
        }

        /// <summary>
        /// Top-level variant: creates one button for pt and appends it directly to the
        /// customizations of the view passed in. A null or empty title falls back to
        /// GetHeaderNameByParameterType(pt), and any other title replaces the lookup. The view
        /// parameter shadows the window's view field, and every call here passes that same field.
        /// </summary>
        void AddMenuItem(TableView view, ParameterType pt, string title = "")
        {
            // The tag comes from ParameterInfo.Create(pt) with no index argument, unlike the
            // submenu overload below.
            BarButtonItem item = new BarButtonItem
            {
                Content = string.IsNullOrEmpty(title) ? GetHeaderNameByParameterType(pt) : title,
                Tag = ParameterInfo.Create(pt)
            };
            // Routes the button to the same handler as every other entry in the menu.
            item.ItemClick += item_ItemClick;
            // Appended at the end of the collection, so a top-level button's place depends only on
            // when this call runs relative to the group Add calls.
            view.ColumnMenuCustomizations.Add(item);
        }

        /// <summary>
        /// Submenu variant: works like the top-level overload, but links the button into the given
        /// BarSubItem and passes index on to ParameterInfo.Create. The parameter is named
        /// itemQuantityGroup, yet it receives every group in this file. Every call in
        /// InitColumnMenu leaves index at its default of 0.
        /// </summary>
        void AddMenuItem(BarSubItem itemQuantityGroup, ParameterType pt, string title = "", int index = 0)
        {
            // The caption follows the same rule as the top-level overload: an explicit title wins,
            // otherwise the header lookup for pt is used.
            BarButtonItem item = new BarButtonItem
            {
                Content = string.IsNullOrEmpty(title) ? GetHeaderNameByParameterType(pt) : title,
                Tag = ParameterInfo.Create(pt, index)
            };
            // Every button, top-level or nested, reaches the same item_ItemClick, and the tag set
            // above is what tells the buttons apart.
            item.ItemClick += item_ItemClick;
            // Linking into ItemLinks rather than the view keeps the button inside the submenu. It
            // reaches the menu only once that submenu is itself added to the view or linked into a
            // parent group.
            itemQuantityGroup.ItemLinks.Add(item);
        }
        #endregion
    }

}
