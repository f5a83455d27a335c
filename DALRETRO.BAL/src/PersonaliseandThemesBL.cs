/*
 * Passes theme add, update and fetch calls through IPersonaliseandThemes to a PersonaliseThemesDL,
 * returning results unchanged.
 */
using DALRETRO.DAL;
using DALRETRO.Core.Repository;
using DALRETRO.Core.Entity;


namespace DALRETRO.BAL
{
  public  class PersonaliseandThemesBL
    {
        IPersonaliseandThemes personaliseandThemes;
        public PersonaliseandThemesBL()
        {
            // The implementing class is spelled PersonaliseThemesDL, without the "and" in the
            // interface and entity names.
            personaliseandThemes = new PersonaliseThemesDL();
        }

        public bool AddTheme(PersonaliseandThemes _Theme)
        {
            return personaliseandThemes.AddTheme(_Theme);
        }

        public bool UpdateTheme(PersonaliseandThemes _Theme)
        {
            return personaliseandThemes.UpdateTheme(_Theme);
        }

        /// <summary>
        /// The lookup key is a user id, not a theme id, so a theme is fetched per user.
        /// </summary>
        public PersonaliseandThemes GetTheme(int UserId)
        {
            return personaliseandThemes.GetTheme(UserId);
        }
    }
}
