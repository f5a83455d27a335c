/*
 * Declares a disposable contract to add, update and read theme settings, with reads keyed by user
 * id.
 */
namespace DALRETRO.Core.Repository
{
    using DALRETRO.Core.Entity;
    using System;

    public interface IPersonaliseandThemes : IDisposable
    {
        bool AddTheme(PersonaliseandThemes _Theme);
        bool UpdateTheme(PersonaliseandThemes _Theme);
        /// <summary>
        /// Takes a user id, not a theme id.
        /// </summary>
        PersonaliseandThemes GetTheme(int UserId);
    }
}
