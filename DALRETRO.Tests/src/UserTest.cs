/*
 * Checks that logging in through the shared context sets a current user carrying the given name.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DALRETRO.Tests
{
	[TestClass]
	public class UserTest : BaseDbTest
	{
		[TestMethod]
		public void User_Login()
		{
			AppServices.Context.Login("Test", "test");

			Assert.IsNotNull(AppServices.Context.CurrentUser);
			Assert.AreEqual("Test", AppServices.Context.CurrentUser.Name);
		}
	}
}
