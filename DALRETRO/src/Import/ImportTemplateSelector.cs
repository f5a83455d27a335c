/*
 * Chooses the WPF cell template for each cell of an import grid column from the kind of parameter
 * the column holds. SelectTemplate reads the column's ExDataColumn from its Tag and looks at
 * ParameterInfo.ParameterType. It maps that type to a resource key and resolves the key with
 * FindResource, starting from the owning GridControl, so the templates must be defined where that
 * grid can reach them. Several parameter types share one template. Any type not listed, or a
 * column without ParameterInfo, gets the plain string template.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using DALRETRO.Domain.Enum;
using DALRETRO.Infrastructure.Import;

namespace DALRETRO.Import
{
    public class ImportTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The grid passes EditGridCellData here; any other item type makes this cast throw
            // InvalidCastException. The column's Tag is expected to hold the ExDataColumn
            // describing it.
            var cellData = (EditGridCellData)item;
            var dCol = (ExDataColumn)cellData.Column.Tag;

            // Templates are looked up from the grid that owns the column. A column not parented by
            // a GridControl falls through to the base selector, which returns null, so the default
            // presentation is used.
            if ((cellData.Column.Parent as GridControl) is GridControl gridControl)
            {
                if (dCol.ParameterInfo != null)
                {
                    // The switch has no default branch, so a ParameterType not named below leaves
                    // it and reaches the string template after it. For example, InvoiceCurrency
                    // returns currencyTemplate, while a type not listed returns stringTemplate.
                    switch (dCol.ParameterInfo.ParameterType)
                    {
                        case ParameterType.BoolRestriction:
                            // FindResource throws if the key is not found in the grid's resources,
                            // its ancestors' resources or the application resources. Each key here
                            // must therefore be defined, and as a DataTemplate for the cast to
                            // succeed.
                            return (DataTemplate)gridControl.FindResource("restrictionSignTemplate");

                        case ParameterType.Country:
                        case ParameterType.TransportAction:
                        case ParameterType.ArrivalDeparture:
                        case ParameterType.MotorVehicleType:
                        case ParameterType.MotorVehicleType2:
                        case ParameterType.MotorVehicleType3:
                        case ParameterType.TransportType:
                        case ParameterType.TransportNationalityType:
                        case ParameterType.InvoiceOwnerForm:
                        case ParameterType.Border:
                        case ParameterType.DealNatureAgreement:
                        case ParameterType.DealNatureNotValue:
                            // Twelve different reference types share countryTemplate, so changing
                            // that template changes the cells of all of them.
                            return (DataTemplate)gridControl.FindResource("countryTemplate");

                        case ParameterType.Currency:
                        case ParameterType.InvoiceCurrency:
                            return (DataTemplate)gridControl.FindResource("currencyTemplate");

                        case ParameterType.Unit:
                        case ParameterType.Measurement:
                        case ParameterType.CatalogFreeInput:
                        case ParameterType.AdditionalQuantityMeasurement:
                            return (DataTemplate)gridControl.FindResource("unitTemplate");

                        case ParameterType.PackageRestriction:
                            return (DataTemplate)gridControl.FindResource("isPackingTemplate");

                        case ParameterType.PackageType:
                        case ParameterType.TransportPackageType:
                        case ParameterType.SupplierPackType:
                        case ParameterType.InvoiceTransportPackType:
                            return (DataTemplate)gridControl.FindResource("packingViewTemplate");

                        case ParameterType.PreferenceSbor:
                            return (DataTemplate)gridControl.FindResource("preferenceSborTemplate");

                        case ParameterType.PreferenceDuty:
                            return (DataTemplate)gridControl.FindResource("preferenceDutyTemplate");

                        case ParameterType.PreferenceExcise:
                            return (DataTemplate)gridControl.FindResource("preferenceExciseTemplate");

                        case ParameterType.PreferenceNDS:
                            return (DataTemplate)gridControl.FindResource("preferenceNDSTemplate");

                        case ParameterType.EnergyEdIzm:
                            return (DataTemplate)gridControl.FindResource("energyEdIzmTemplate");

                        case ParameterType.DTC:
                            return (DataTemplate)gridControl.FindResource("tnvedTemplate");

                        case ParameterType.DocPresented:
                        case ParameterType.PermissionDoc:
                        case ParameterType.AccCustBasisDoc:
                        case ParameterType.AccDocumentCode:
                        case ParameterType.LicenseDocument:
                        case ParameterType.DocumentCertificate:
                        case ParameterType.DocumentAdmission:
                        case ParameterType.AccountingDocument:
                        case ParameterType.DigitCode:
                        case ParameterType.PreviousDocument:
                        case ParameterType.ManufacturerDeclaration:
                        case ParameterType.SupportingDocument:
                            // Twelve document-related types share presentedDocumentCodeTemplate;
                            // adding a type to this group needs only a new case label.
                            return (DataTemplate)gridControl.FindResource("presentedDocumentCodeTemplate");

                        case ParameterType.TransportIdentity:
                            return (DataTemplate)gridControl.FindResource("transportMarkTemplate");

                        case ParameterType.PreferenceProcedure:
                            return (DataTemplate)gridControl.FindResource("procedureTemplate");

                        case ParameterType.EnsTruIdentifier:
                            return (DataTemplate)gridControl.FindResource("ensTruIdentifierTemplate");

                        case ParameterType.SkuDimensionSize:
                            return (DataTemplate)gridControl.FindResource("dimensionsUnitTemplate");

                        case ParameterType.UnitMarked:
                            return (DataTemplate)gridControl.FindResource("traceableGoodsUnitTemplate");

                        case ParameterType.ContainerSize:
                            return (DataTemplate)gridControl.FindResource("containerSizeTemplate");

                        case ParameterType.ContainerType:
                            return (DataTemplate)gridControl.FindResource("containerTypeTemplate");

                        case ParameterType.ContainerFullIndicator:
                            // This key, unlike the others, has no Template suffix, so the resource
                            // must be declared under exactly this name.
                            return (DataTemplate)gridControl.FindResource("containerFullIndicator");
                    }
                }
                // Reached both when ParameterInfo is null and when the switch matched no case,
                // making stringTemplate the fallback for every grid-owned column.
                return (DataTemplate)gridControl.FindResource("stringTemplate");
            }
            return base.SelectTemplate(item, container);
        }
    }
}
