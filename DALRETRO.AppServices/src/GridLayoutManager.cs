/*
 * Stores and reads a grid layout as an XML string per current user and scheme number. Each call
 * opens its own unit of work and disposes it before returning, and SetData updates the user's
 * existing row for the scheme or creates a new one.
 */
using System.Linq;
using DALRETRO.Domain.Models.Settings;

namespace DALRETRO.AppServices
{
    /// <summary>
    /// Раскладки таблиц (XML) текущего пользователя по номеру схемы
    /// </summary>
    public class GridLayoutManager
    {
        /// <summary>
        /// Раскладка схемы <paramref name="schemeId"/> или null
        /// </summary>
        public string GetData(int schemeId)
        {
            // Only the current user's layouts are searched, so another user's layout for the same
            // scheme is never returned.
            var userId = Context.CurrentUser.ID;
            using (var unitOfWork = Context.SessionManager.UnitOfWork())
            {
                return unitOfWork.GenericRepository<GridLayout>()
                    .GetAll(g => g.UserID == userId && g.SсhemeID == schemeId)
                    .Select(g => g.XMLData)
                    .FirstOrDefault();
            }
        }

        /// <summary>
        /// Сохранить раскладку схемы <paramref name="schemeId"/>
        /// </summary>
        public void SetData(int schemeId, string data)
        {
            var user = Context.CurrentUser;
            using (var unitOfWork = Context.SessionManager.UnitOfWork())
            {
                var repository = unitOfWork.GenericRepository<GridLayout>();
                var layout = repository.GetSingle(g => g.UserID == user.ID && g.SсhemeID == schemeId);
                // First save for this user and scheme: a new row linked to the user object.
                if (layout == null)
                    layout = new GridLayout { User = user, SсhemeID = schemeId };

                layout.XMLData = data;
                repository.SaveObject(layout);
                // Commits before the unit of work is disposed at the end of the block.
                unitOfWork.SaveChanges();
            }
        }
    }
}
