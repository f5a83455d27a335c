namespace DALRETRO.AppServices.Grouping
{
    /// <summary>
    /// Решение, передавать ли в электронную копию документы со статусом "утратившие силу"
    /// </summary>
    public interface IVoidedDocumentsResolution
    {
        bool AllowAddVoidedDocuments();
    }
}
