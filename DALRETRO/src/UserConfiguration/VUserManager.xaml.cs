/*
 * A user-management panel that shows every user from the session's user manager in a grid and
 * opens modal dialogs to create a user, set a password or edit properties. Refresh clears and
 * refills the observable list that backs the grid. The create and properties handlers call Refresh
 * after a confirmed dialog and then move the focus back to the affected row. Dialogs are owned by
 * OwnerWindow, which the hosting code assigns.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DALRETRO.AppServices;

namespace DALRETRO.UserConfiguration
{
	public partial class VUserManager : UserControl
	{
		public VUserManager()
		{
			InitializeComponent();
			// Skipped in the designer so that no session or user-manager access happens while the
			// XAML is being designed.
			if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this) == false)
			{
				this.grid.ItemsSource = this.list;
				this.Refresh();
			}
		}

		/// <summary>
		/// This instance stays the grid's ItemsSource for the panel's lifetime, so Refresh changes
		/// its contents and never replaces it.
		/// </summary>
		private readonly ObservableCollection<UserInfo> list = new ObservableCollection<UserInfo>();

		public Window OwnerWindow;

		public void Refresh()
		{
			// The clear and refill are batched between Begin/EndDataUpdate, and the finally block
			// ends the batch even if GetAllUsers throws.
			this.grid.BeginDataUpdate();
			try
			{
				list.Clear();

				Context.SessionManager.UserManager.GetAllUsers().ForEach(user =>
				{
					var info = new UserInfo(user);
					list.Add(info);
				});
			}
			finally
			{
				this.grid.EndDataUpdate();
			}
		}

		private void bCreateUser_Click(object sender, RoutedEventArgs e)
		{
			var wnd = new CreateUserWindow { Owner = this.OwnerWindow };
			if (wnd.ShowDialog() == true)
			{
				Context.SessionManager.UserManager.CreateUser(
					wnd.eName.Text.Trim(),
					(Domain.Models.Authorize.Role) wnd.eRole.SelectedItem,
					wnd.ePassword.Password,
					wnd.chkIsAllowEditSpr.IsChecked == true
				);
				Refresh();
				// The row is found again by its trimmed name. If several users share the name, the
				// first one wins. If none matches, FirstOrDefault yields null and no row is
				// focused.
				this.view.FocusedRow = this.list.FirstOrDefault(u => u.Name == wnd.eName.Text.Trim());
				this.grid.Focus();
				this.view.Focus();
			}
		}

		private void bCreatePassword_Click(object sender, RoutedEventArgs e)
		{
			// A missing focused row, or one that is not a UserInfo, shows the warning and returns
			// without opening a dialog.
			var info = this.view.FocusedRow as UserInfo;
			if (info == null)
			{
				DevExpress.Xpf.Core.DXMessageBox.Show(this, "Выберите пользователя.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				this.view.Focus();
				return;
			}
			var wnd = new CreatePasswordWindow(info, false) { Owner = this.OwnerWindow };
			if (wnd.ShowDialog() == true)
			{
				DevExpress.Xpf.Core.DXMessageBox.Show(this.OwnerWindow, "Пароль установлен успешно!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
		}

		private void bProperties_Click(object sender, RoutedEventArgs e)
		{
			var info = this.view.FocusedRow as UserInfo;
			if (info == null)
			{
				DevExpress.Xpf.Core.DXMessageBox.Show(this, "Выберите пользователя.", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				this.view.Focus();
				return;
			}
			var wnd = new UserPropertiesWindow(info) { Owner = this.OwnerWindow };
			if (wnd.ShowDialog() == true)
			{
				Refresh();
				// The row is matched by user ID because Refresh built new UserInfo objects, so the
				// old info reference is no longer in the list.
				this.view.FocusedRow = this.list.FirstOrDefault(u => u.User.ID.Equals(info.User.ID));
				this.grid.Focus();
				this.view.Focus();
			}
		}
	}
}
