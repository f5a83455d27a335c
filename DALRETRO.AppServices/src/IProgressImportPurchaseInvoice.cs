namespace DALRETRO.AppServices
{
    /// <summary>
    /// Progress of a batch import or merge of declarations: percent, step name and the user's
    /// cancel request.
    /// </summary>
    public interface IProgressImportPurchaseInvoice
    {
        bool IsCancel { get; set; }

        void Refresh(int percent);

        void RefreshStep(string stepName);
    }
}
