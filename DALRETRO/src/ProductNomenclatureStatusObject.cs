namespace DALRETRO
{
    /// <summary>
    /// Значение списка колонки "статус в номенклатурном справочнике" (ValueMember — Status)
    /// </summary>
    public class ProductNomenclatureStatusObject
    {
        /// <summary>
        /// Товар есть в номенклатурном справочнике
        /// </summary>
        public bool Status { get; set; }

        public override string ToString()
        {
            return Status ? "Есть в справочнике" : "Нет в справочнике";
        }
    }
}
