using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.FSRegistry
{
    public static partial class FSRegistryContext
    {
        #region ДТ/ПТ

        /// <summary>
        /// The rows of an expense whose party came into the store by a PT receipt (a receipt with
        /// IsPT set), each with the receipt row of that party. A row without a DT number or a
        /// goods number, or an expense without a store, finds none.
        /// </summary>
        public static Dictionary<Product, Guid> GetReceiptPTProductsFromFSExpense(SqlConnection connection, FSExpense document)
        {
            return GetReceiptParties(connection, document)
                .Where(p => p.Value.IsPT)
                .ToDictionary(p => p.Key, p => p.Value.RecordId);
        }

        /// <summary>
        /// Marks every row of an expense with the kind of receipt its party came by: "ПТ" for a
        /// PT receipt, "ДТ" for a receipt from a DT, an empty string when the party is not in the
        /// registry.
        /// </summary>
        public static void RecalcReceiptType(FSExpense document)
        {
            Dictionary<Product, ReceiptParty> parties;
            using (var connection = new SqlConnection(Context.SessionManager.Connection.ConnectionString))
            {
                connection.Open();
                parties = GetReceiptParties(connection, document);
            }

            foreach (var product in document.Items)
            {
                product.ReceiptType = parties.TryGetValue(product, out ReceiptParty party) ? (party.IsPT ? "ПТ" : "ДТ") : string.Empty;
            }
        }

        private class ReceiptParty
        {
            public Guid RecordId;
            public bool IsPT;
        }

        /// <summary>
        /// The receipt record of the party of every row of the expense that has one in the
        /// expense's store.
        /// </summary>
        private static Dictionary<Product, ReceiptParty> GetReceiptParties(SqlConnection connection, FSExpense document)
        {
            var result = new Dictionary<Product, ReceiptParty>();
            string storeCode = document.FreeStore?.Code;
            if (string.IsNullOrWhiteSpace(storeCode)) return result;

            const string sql = @"
select r.Dimensions_NumDT, r.Dimensions_GoodyNum, r.Dimensions_Identifier, r.RecordId,
       case when exists (select 1 from Documents.FSReceipt d where d.HeaderID = r.RecorderId and d.IsPT = 1) then 1 else 0 end
from Registries.FSParts r
where r.MovementKind = 0 and upper(rtrim(r.Dimensions_StoreCode)) = upper(rtrim(@storeCode))";

            var receipts = new Dictionary<string, ReceiptParty>();
            using (var command = new SqlCommand(sql, connection))
            {
                command.Parameters.AddWithValue("@storeCode", storeCode);
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string key = PartyKey(reader.IsDBNull(0) ? null : reader.GetString(0), reader.GetInt32(1), reader.IsDBNull(2) ? null : reader.GetString(2));
                        if (receipts.ContainsKey(key)) continue;
                        receipts[key] = new ReceiptParty { RecordId = reader.GetGuid(3), IsPT = reader.GetInt32(4) == 1 };
                    }
                }
            }

            foreach (var product in document.Items)
            {
                if (string.IsNullOrWhiteSpace(product.FSNumDT) || !product.FSGoodyNum.HasValue) continue;
                if (receipts.TryGetValue(PartyKey(product.FSNumDT, product.FSGoodyNum.Value, product.FSIdentifier), out ReceiptParty party))
                    result[product] = party;
            }
            return result;
        }

        #endregion
    }
}
