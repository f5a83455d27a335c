/*
 * Stores import schemas and applies them to tables. A schema is a named list of fields, each
 * recording the parameter, key flag, width and expression of one column of an imported table.
 * SaveSchema rebuilds the fields from a table's columns in column order, then persists the schema
 * as added or modified depending on whether its ID is already stored. ApplySchema reads a schema
 * by name and copies its fields back onto a table's columns by position, so a schema fits only a
 * table with the same number of columns in the same order. Each database access opens and disposes
 * its own unit of work.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Settings;
using DALRETRO.Infrastructure.Import;

namespace DALRETRO.AppServices.Import
{
    /// <summary>
    /// Import schemas: which parameter each column of an imported table carries, stored by name.
    /// </summary>
    public class ImportSchema
    {
        /// <summary>
        /// Raised by ApplySchema once per column, with the whole percentage of columns done so far.
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;

        public static IList<SchemaName> SchemaList()
        {
            using (var unitOfWork = Context.SessionManager.UnitOfWork())
            {
                // ToList runs the query while the unit of work is still open, before it is
                // disposed.
                return unitOfWork.SchemaRepository().GetSchemas().ToList();
            }
        }

        /// <summary>
        /// Gives null when no schema has the name; names compare case-sensitively, and with
        /// duplicate names the first in the sequence wins.
        /// </summary>
        public static SchemaName FindByName(IEnumerable<SchemaName> schemas, string name)
        {
            return schemas.FirstOrDefault(s => s.Name == name);
        }

        /// <summary>
        /// Stores the schema. With a table, its fields are taken anew from the table's columns,
        /// one field per column.
        /// </summary>
        public static void SaveSchema(SchemaName schema, ExDataTable table)
        {
            if (table != null)
            {
                // Clearing first makes the fields mirror the table exactly; otherwise fields from
                // an earlier save would stay beside the new ones.
                schema.SchemaFields.Clear();
                foreach (var column in table.Columns.OfType<ExDataColumn>())
                {
                    var info = column.ParameterInfo;
                    // A column without parameter info is stored with ParameterType.None, index 0
                    // and no user field name; a column with an expression is stored as a
                    // calculated column, any other as a data column.
                    schema.SchemaFields.Add(new SchemaField
                    {
                        SchemaName = schema,
                        FieldName = column.ColumnName,
                        FieldType = info == null ? ParameterType.None : info.ParameterType,
                        UserFieldName = info?.UserFieldName,
                        IsKey = column.IsKey,
                        Index = info == null ? 0 : info.Index,
                        Width = column.Width,
                        Expression = column.ExpressionStr,
                        ColumnType = column.HasExpression ? ColumnTypeEnum.CalcColumn : ColumnTypeEnum.DataColumn
                    });
                }
                // With a null table the stored fields and start row are left as they are, and only
                // the save below runs.
                schema.StartRowImportIndex = table.StartRowImport;
            }

            using (var unitOfWork = Context.SessionManager.UnitOfWork())
            {
                var repository = unitOfWork.SchemaRepository();
                var id = schema.ID;
                // The state tells the repository whether to insert or update; an ID not found
                // among the stored schemas counts as a new schema.
                schema.State = repository.GetSchemas().Any(s => s.ID == id) ? PersistentState.Modified : PersistentState.Added;
                repository.SaveSchema(schema);
                unitOfWork.SaveChanges();
            }
        }

        public static void DeleteSchema(SchemaName schema)
        {
            using (var unitOfWork = Context.SessionManager.UnitOfWork())
            {
                schema.State = PersistentState.Deleted;
                unitOfWork.SchemaRepository().SaveSchema(schema);
                unitOfWork.SaveChanges();
            }
        }

        /// <summary>
        /// Gives the table's columns the parameters of the named schema, column by column. Returns
        /// null when there is no such schema or its column count differs from the table's.
        /// </summary>
        public SchemaName ApplySchema(string name, ExDataTable table)
        {
            SchemaName schema;
            using (var unitOfWork = Context.SessionManager.UnitOfWork())
            {
                schema = unitOfWork.SchemaRepository().GetSchemaByName(name);
            }
            if (schema == null) return null;

            var fields = schema.SchemaFields.ToList();
            var columns = table.Columns.OfType<ExDataColumn>().ToList();
            // Fields are paired with columns by position, so a different count means the schema
            // cannot fit; the table is then returned untouched.
            if (fields.Count != columns.Count) return null;

            for (int i = 0; i < columns.Count; i++)
            {
                var field = fields[i];
                // Each column gets a new ParameterInfo built from the field's type and index, with
                // the key flag set both on it and on the column.
                var info = ParameterInfo.Create(field.FieldType, field.Index);
                info.UserFieldName = field.UserFieldName;
                info.IsKey = field.IsKey;
                columns[i].ParameterInfo = info;
                columns[i].IsKey = field.IsKey;
                // Only calculated fields set an expression; a data column keeps whatever
                // expression it had.
                if (field.ColumnType == ColumnTypeEnum.CalcColumn)
                    columns[i].ExpressionStr = field.Expression;
                // A width of zero or less keeps the column's current width.
                if (field.Width > 0)
                    columns[i].Width = field.Width;

                // Integer percentage: with 3 columns the values are 100/3 = 33, 200/3 = 66 and
                // 300/3 = 100.
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs((i + 1) * 100 / columns.Count, null));
            }
            // The start row is set only after every column has been updated.
            table.StartRowImport = schema.StartRowImportIndex;

            return schema;
        }
    }
}
