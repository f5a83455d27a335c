/*
 * Builds the complete column set of the products grid for the DT format by appending columns to
 * grid.Columns in a fixed sequence, then passes the finished set to SetReadOnlyColumns. Most
 * columns come from CreateColumn keyed by a ParameterType value, added directly or through the
 * AddColumn and AddInvisibleColumn helpers. A group of four excise parameters depends on
 * IsFSExpenseFormatDT, and a trailing group is created and then hidden. Because each Add appends,
 * the order of calls is the order of the columns in the collection, so moving a call moves its
 * column and shifts the index of every later one.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using DALRETRO.Domain;
using DALRETRO.Domain.Enum;

namespace DALRETRO
{
    /// <summary>
    /// Логика взаимодействия для VProductsEditor.xaml
    /// </summary>
    public partial class VProductsEditor : UserControl
    {
        /// <summary>
        /// Nothing here removes columns already in grid.Columns, so the columns built by this
        /// method are appended after any that exist when it runs.
        /// </summary>
        private void CreateFormatDTColumns()
        {
            //VAT и все что до него - так же как и в стандартной матрице
            grid.Columns.Add(CreateColumn(ParameterType.Position, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.Article, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_EMPLOYEE_NAME, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_EMPLOYEE_POSITION, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.TnvedCode, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.Name, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_FULL_NAME_OF_GOODS_EN, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.ProductBrand, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.ProductModel, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.OriginCountry, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.InvoiceCostCurrency, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.QtyTranspUnit, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.QtyTransp, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.Cost, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_GOODS_COST, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.InvoiceCost, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_COST_INVOICE_WITH_INS, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_ADDITIONAL_COSTS, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_UNIT_PRICE_WITHOUT_COSTS, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_COST_WITHOUT_COSTS, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_OTHER_COST, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_INSURANCE_COST, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_INSURANCE_COST_RUB, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_PREFERENTIAL_DUTY, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.DutySum, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_VAT_DUTY_SUM, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_AMOUNT_WITHOUT_PREFERENTIAL_DUTY, "", ""));
            
            //VAT
            grid.Columns.Add(CreateColumn(ParameterType.NDSRate, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.NDSSum, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_VAT_TOTAL, "", ""));
            
            // The four excise parameters are added only when IsFSExpenseFormatDT is true. When it
            // is false, the grid gets no column for them at all rather than a hidden one, and
            // CM_SALES_TAX_RATE lands right after CM_VAT_TOTAL at index 30. When it is true,
            // whatever AddInvisibleColumn appends sits between those two and pushes every later
            // column further along.
            if (IsFSExpenseFormatDT)
            {
                AddInvisibleColumn(ParameterType.CM_EXCISE_RATE);
                AddInvisibleColumn(ParameterType.CM_EXCISE);
                AddInvisibleColumn(ParameterType.CM_EXCISE_ADDITIONAL_QUANTITY);
                AddInvisibleColumn(ParameterType.CM_EXCISE_ADDITIONAL_QUANTITY_MEASURE);
            }
            // The sales tax columns follow the VAT and optional excise columns in both variants,
            // so their place relative to CM_VAT_TOTAL does not depend on the flag, even though
            // their index does.
            grid.Columns.Add(CreateColumn(ParameterType.CM_SALES_TAX_RATE, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_SALES_TAX_TOTAL, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_SALES_TAX, "", ""));
            
            // License, certificate, procedure and preceding-document columns come first, then
            // invoice, contract, party and transport fields, each appended in the order written.
            grid.Columns.Add(CreateColumn(ParameterType.CM_LICENSE_NUM, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_REGNUMBER, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_LICENSE_ISSUE_DATE, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_LICENSE_VALID_DATE, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_CERTIFICATE_NUM, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_EEC_TARIFF_QUOTA, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_CUSTOM_PROCEDURE, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_PREVDOC_CODE, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_PREVDOC_NUMBER, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_PREVDOC_DATE, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_2ND_CODE_INTERNAL, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TYPE_TRANSACTION, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_SECOND_TRANSACTION, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_DATE_ARRIVAL_DOCS, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_DESCRIPTION_GOODS, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_NOTE_BUYERS, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.InvoiceNumber, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.InvoiceDate, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.G44ContractName, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.G44ContractDate, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_SELLER_NAME, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_BUYER_NAME, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.Manufacturer, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_PLACE_OF_LOADING, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TRANSPORT_DOC_NUM, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TRANSPORT_DOC_DATE, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_EXPORT_COUNTRY, "", ""));
            // CM_ORIGIN_COUNTRY is a separate parameter from the OriginCountry column added near
            // the start, so the grid carries both as distinct columns.
            grid.Columns.Add(CreateColumn(ParameterType.CM_ORIGIN_COUNTRY, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.PackCount, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.PackingView, "", ""));
            //CM_PACKAGE_TOTAL_AMOUNT justa gap id
            
            grid.Columns.Add(CreateColumn(ParameterType.CM_DEAL_SUBTYPE, "", ""));

            // This is the only CreateColumn call in the method with a non-empty second argument: a
            // Russian text telling the user to enter the MNR codes separated by commas, so the
            // cell holds a list within one string.
            grid.Columns.Add(CreateColumn(ParameterType.MnrAstana, "Код МНР в ИС Кеден (через запятую)", ""));

            // The marking columns run in the written sequence, with CM_MARKING_GROUP_1, _2 and _3
            // each followed by its own fields. A new marking column lands wherever its call is
            // placed within this run.
            grid.Columns.Add(CreateColumn(ParameterType.CM_MARKING_GROUP_1, "", ""));

            grid.Columns.Add(CreateColumn(ParameterType.CM_MARKING_NAME_GOODS_OFFICIAL, "", ""));

            grid.Columns.Add(CreateColumn(ParameterType.CM_MARKING_GROUP_2, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_MARKING_REPEAT_CODE_INTERNAL, "", ""));


            grid.Columns.Add(CreateColumn(ParameterType.CM_MARKING_CODE_UKTZED, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_MARKING_GROUP_3, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_MARKING_PACKAGE_QUANTITY, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_MARKING_PACKAGE_TYPE, "", ""));
            
            grid.Columns.Add(CreateColumn(ParameterType.CM_MARKING_CODE_ICS_KIZ, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_MARKING_NUMBER_VERIFY_MEANS, "", ""));
            
            grid.Columns.Add(CreateColumn(ParameterType.CM_MARKING_DATE_VERIFY_MEANS, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_MARKING_CODE_ICS_AKP, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_MARKING_GROUPMARK_ID, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_MARKING_OFICIAL_TYPE_ID, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_MARKING_OFICIAL_VETSERTIFICATE_NUMBER, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_MARKING_OFICIAL_VETSERTIFICATE_DATE, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_MARKING_MARK_TYPE_CODE_ID, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_MARKING_ADDITIONAL_CATEGORY_CODE, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_MARKING_LOCATION_ID, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_MARKING_LOCATION_ADDRESS, "", ""));
                
            grid.Columns.Add(CreateColumn(ParameterType.CM_MARKING_PRODUCTION_CAT, "", ""));
                

            #region колонки для ФС
            // The four contract columns are added unconditionally, unlike the excise group above,
            // so they exist in both IsFSExpenseFormatDT variants.
            grid.Columns.Add(CreateColumn(ParameterType.CM_SUPPLIER_CONTRACT_NUM, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_SUPPLIER_CONTRACT_NUM_DATE, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_BUYER_CONTRACT_NUM_DATE, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_BUYER_CONTRACT_NUM, "", ""));
            #endregion

            #region учет перемещений из РФ

            // This region appends 49 unconditional columns covering permit, document, operator,
            // signer, owner, carrier, transport and recipient details. ContainerNumber sits among
            // them between CM_TROFR_SEAL_NUMBER and CM_TROFR_NOTE, so it takes that position even
            // though it lacks the CM_TROFR_ prefix.
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_PERMIT_NUMBER, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_PERMIT_DATE, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_PRIORITY_CODE, "", ""));

            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_DOCTYPE_CODE, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_BASICDOCTYPE_ID, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_BASICDOC_NUMBER_DATE, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_DOC_NUMBER_DATE, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_POLICY, "", ""));

            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_PARTY_NUMBER, "", ""));

            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_ACCURANCY, "", ""));

            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_VETERINARY_CERTIFICATE, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_VETERINARY_CERTIFICATE_DATE, "", ""));

            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_KIND, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_ASSESSMENT_DATE, "", ""));

            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_AEO_NUMBER, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_AEO_NAME, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_AEO_INN, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_AEO_OGRN, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_AEO_ADDRESS, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_AEO_COUNTRY_CODE, "", ""));

            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_SIGNER_TYPE, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_PENSPECIAGREEMENT_REQUIRED, "", ""));

            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_SIGNER_FULLNAME, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_SIGNER_POSITION, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_SIGNER_PHONE, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_SIGNER_EMAIL, "", ""));

            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_OWNER_FULLNAME, "", ""));

            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_INTERNATIONAL_RELEASE_NUMBER, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_INTERNATIONAL_RELEASE_DATE, "", ""));

            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_CARRIER_NAME, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_CARRIER_INN, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_CARRIER_ADDRESS, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_VEHICLE_NUMBER, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_DRIVER_FULLNAME, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_TRANSPORT_DOC_NUMBER, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_TRANSPORT_DOC_DATE, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_DEPARTURE_COUNTRY_CODE, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_DESTINATION_COUNTRY_CODE, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_CUSTOMS_OFFICE_CODE, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_GROSS_WEIGHT, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_NET_WEIGHT, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_SEAL_NUMBER, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.ContainerNumber, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_NOTE, "", ""));

            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_RECIPIENT_NAME, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_RECIPIENT_INN, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_RECIPIENT_ADDRESS, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_SENDER_NAME, "", ""));
            grid.Columns.Add(CreateColumn(ParameterType.CM_TROFR_SENDER_INN, "", ""));

            #endregion

            // The source-tracking columns are built in three steps (create, set Visible to false,
            // add), so each one enters the collection already hidden. They remain in grid.Columns
            // after CM_TROFR_SENDER_INN, and they shift the index of everything added after them.
            var catalogItemIdColumn = CreateColumn(ParameterType.CM_CATALOG_ITEM_ID, "", "");
            catalogItemIdColumn.Visible = false;
            grid.Columns.Add(catalogItemIdColumn);
            var sourceDocumentIdColumn = CreateColumn(ParameterType.CM_SOURCE_DOCUMENT_ID, "", "");
            sourceDocumentIdColumn.Visible = false;
            grid.Columns.Add(sourceDocumentIdColumn);
            var sourceRowNumberColumn = CreateColumn(ParameterType.CM_SOURCE_ROW_NUMBER, "", "");
            sourceRowNumberColumn.Visible = false;
            grid.Columns.Add(sourceRowNumberColumn);
            var sourceFileNameColumn = CreateColumn(ParameterType.CM_SOURCE_FILE_NAME, "", "");
            sourceFileNameColumn.Visible = false;
            grid.Columns.Add(sourceFileNameColumn);
            // CM_IMPORT_BATCH_ID goes through AddInvisibleColumn instead of the explicit
            // three-step pattern above. Either way, its place in the sequence is right after
            // CM_SOURCE_FILE_NAME.
            AddInvisibleColumn(ParameterType.CM_IMPORT_BATCH_ID);

            // The 18 DT-specific parameters from DTGoodsNumeric to CM_DT_FEE_PAYMENT_METHOD are
            // appended through AddColumn after the hidden tracking columns, so in collection order
            // they follow those hidden columns.
            AddColumn(ParameterType.DTGoodsNumeric);
            AddColumn(ParameterType.CM_DT_DECLARATION_NUMBER);
            AddColumn(ParameterType.Procedure);
            AddColumn(ParameterType.ProcPrevDT);
            AddColumn(ParameterType.CM_DT_PREFERENCE_CODE);
            AddColumn(ParameterType.CM_DT_QUOTA_CODE);
            AddColumn(ParameterType.CustomsCost);
            AddColumn(ParameterType.CM_DT_STATISTICAL_VALUE);
            AddColumn(ParameterType.Brutto);
            AddColumn(ParameterType.Netto);
            AddColumn(ParameterType.TnvedUnitQty);
            AddColumn(ParameterType.TnvedUnit);
            AddColumn(ParameterType.CM_DT_VALUATION_METHOD);
            AddColumn(ParameterType.CM_DT_DUTY_PAYMENT_METHOD);
            AddColumn(ParameterType.CM_DT_VAT_PAYMENT_METHOD);
            AddColumn(ParameterType.CM_DT_EXCISE_PAYMENT_METHOD);
            AddColumn(ParameterType.Sbor);
            AddColumn(ParameterType.CM_DT_FEE_PAYMENT_METHOD);

            // Unlike every other column here, this one is built directly as a GridColumn bound
            // through FieldName to the row property IsWarning. ShowInColumnChooser set to false
            // keeps it out of the column chooser, so a user cannot bring it into view from there.
            var headerWarningColumn = new GridColumn()
            {
                Name = "clmIsWarning",
                FieldName = "IsWarning",
                ShowInColumnChooser = false,
                
            };
            grid.Columns.Add(headerWarningColumn);
            // Visible is switched off after the Add rather than before it, as with the
            // source-tracking columns; the result is the same: a column that is in the collection
            // but hidden.
            headerWarningColumn.Visible = false;

            // Placing this call last means it runs once the whole column set is in place,
            // including the hidden columns and the warning column, using the isReadOnly value
            // current at this moment.
            SetReadOnlyColumns(isReadOnly);
        }
    }
}
