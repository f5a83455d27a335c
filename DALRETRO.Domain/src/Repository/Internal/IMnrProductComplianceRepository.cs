using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.Domain.Repository.Internal
{
    /// <summary>
    /// Gives read access to the product non-compliance catalog once it is loaded.
    /// </summary>
    public interface IMnrProductComplianceRepository
    {
        /// <summary>
        /// Получить загруженный каталог несоответствий
        /// </summary>
        MnrProductComplianceCatalog GetMnrProductComplianceCatalog();
    }
}
