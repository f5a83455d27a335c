/*
 * Makes UserFieldsHelper report itself initialized with an empty field class, by writing its
 * private static fields through reflection, so products can be created without user field settings
 * from the database. It returns early when the helper is already initialized, so it never
 * overrides a setup made elsewhere. It has no restore step.
 */
using System.Reflection;
using DALRETRO.Domain.UserField;

namespace DALRETRO.Tests.Grouping
{
    /// <summary>
    /// Пустой набор пользовательских полей, чтобы создавать товары без настроек пользовательских
    /// полей из базы (как в FormatDTGroupingUnitTest).
    /// </summary>
    internal static class EmptyUserFields
    {
        public class Fields { }

        public static void Initialize()
        {
            if (UserFieldsHelper.IsInitialized)
                return;
            typeof(UserFieldsHelper).GetField("userFieldsType", BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, typeof(Fields));
            typeof(UserFieldsHelper).GetField("fields", BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, typeof(Fields).GetFields(BindingFlags.Instance | BindingFlags.Public));
            typeof(UserFieldsHelper).GetField("isInitialized", BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, true);
        }
    }
}
