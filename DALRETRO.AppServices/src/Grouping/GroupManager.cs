/*
 * Hands out one FormatDTGroupManager per FormatDt, created on first request and looked up by
 * reference identity.
 */
using System.Runtime.CompilerServices;
using DALRETRO.Domain.Models.Documents;

namespace DALRETRO.AppServices.Grouping
{
    /// <summary>
    /// Менеджер группировки документа: один на документ, пока документ жив
    /// </summary>
    public static class GroupManager
    {
        /// <summary>
        /// Weak keys: an entry lives only as long as its document, so no manager keeps its document
        /// alive.
        /// </summary>
        private static readonly ConditionalWeakTable<FormatDt, FormatDTGroupManager> managers = new ConditionalWeakTable<FormatDt, FormatDTGroupManager>();

        public static FormatDTGroupManager GetGroupManager(FormatDt document)
        {
            return managers.GetValue(document, d => new FormatDTGroupManager(d));
        }
    }
}
