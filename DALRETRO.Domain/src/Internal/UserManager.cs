/*
 * Handles login and logout, user and role administration, and password hashing, reading and
 * writing through short-lived units of work from the session. Login looks up the user, checks the
 * salted MD5 hash and the active flag, then creates a Session row keyed by the SQL Server process
 * id (@@spid) of the session's connection. It stores CurrentUser and CurrentSession, which
 * IsUserLoggedIn and Logout rely on. Session cleanup runs raw SQL on session.Connection, so that
 * connection must be open. Before it inserts a new row, it removes rows whose process is no longer
 * connected to the database and rows that reuse the same spid.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Authorize;
using DALRETRO.Domain.Repository;

namespace DALRETRO.Domain.Internal
{
	public class UserManager : IUserManager
	{
		private readonly SessionManager session;

		public UserManager(SessionManager session)
		{
			this.session = session;
		}

		/// <summary>
		/// An unknown name throws, a wrong password returns false, and a blocked user throws. True
		/// is returned only after a Session row is created.
		/// </summary>
		public bool Login(string userName, string openPassword)
		{
			User user;

			using (IUnitOfWork unitOfWork = session.UnitOfWork())
			{
				// The user is first found by name alone, because the stored hash is salted with
				// the user's ID and cannot be computed without it.
				User user1 = unitOfWork.UserRepository().GetAllUsers().FirstOrDefault(u => u.Name == userName);

				if (user1 == null)
				{
					throw new Exception(string.Format("Не найден пользователь с именем \"{0}\".", userName));
				}

				string password = GetHashMD5(user1.ID, openPassword);

				var users = unitOfWork.UserRepository().GetAllUsers().Where(u => u.Name == userName && u.Password == password).ToList();

				if (users.Count == 0)
				{
					return false;
				}

				user = users[0];

				if (user == null)
				{
					return false;
				}

				// The user named "Test" is exempt from the blocked check.
				if (user.Name != "Test" && user.IsActive == false)
				{
					throw new Exception(string.Format("User {0} заблокирован!", user.Name));
				}
			}			

			user.State = PersistentState.Unchanged;
			CurrentSession = CreateSession(user);

			if (CurrentSession != null)
			{
				CurrentUser = user;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Any exception from Login becomes false, with its message in error; a wrong password also
		/// gives false but leaves error empty.
		/// </summary>
		public bool TryLogin(string userName, string openPassword, out string error)
		{
			try
			{
				error = "";
				return Login(userName, openPassword);
			}
			catch (Exception ex)
			{
				error = ex.Message;
				return false;
			}
		}

		/// <summary>
		/// Works without a prior login as well, because CloseSession ignores a null session.
		/// </summary>
		public void Logout()
		{
			CloseSession(CurrentSession);
			CurrentSession = null;
			CurrentUser = null;
		}

		public bool IsUserLoggedIn { get { return CurrentUser != null; } }

		public void CheckForuserLogin()
		{
			if (CurrentUser == null)
			{
				throw new Exception("USER was not LOGGED in SYSTEM!!");
			}
		}

		public List<User> GetUsers()
		{
			using (IUnitOfWork unitOfWork = session.UnitOfWork())
			{
				return unitOfWork
					.UserRepository()
					.GetAllUsers()
					.Where(u => u.IsActive == true)
					.OrderBy(u => u.Name)
					.ToList();
			}
		}

		public User CurrentUser { get; set; }
		public Session CurrentSession { get; set; }

		private int GetCurrentSessionId()
		{
			int id = 0;
			using (var cmd = session.Connection.CreateCommand())
			{
				cmd.CommandType = System.Data.CommandType.Text;
				cmd.CommandText = "select @@spid";

				using (var r = cmd.ExecuteReader())
				{
					if (r.Read())
					{
						id = (short)r[0];
					}

					return id;
				}
			}
		}

		/// <summary>
		/// The order matters: clear dead sessions, then clear rows left on this same spid, then
		/// insert this login's row and save it.
		/// </summary>
		private Session CreateSession(User user)
		{
			Session result;

			using (var unitOfWork = session.UnitOfWork())
			{
				var repoSession = unitOfWork.GenericRepository<Session>();

				CloseInactiveSessions(unitOfWork);

				var sessionId = GetCurrentSessionId();
				// A spid can be reused after a disconnect, so rows already holding it belong to an
				// earlier connection and are removed first.
				CloseSelfSessions(sessionId);

				result = new Session
					{
						Spid = sessionId,
						UserId = user.ID
					};

				repoSession.SaveObject(result);
				unitOfWork.SaveChanges();
			}
			return result;
		}

		/// <summary>
		/// Removes every Session row, together with its dependent rows, whose SPID equals the given
		/// process id.
		/// </summary>
		private void CloseSelfSessions(int sessionId)
		{
			var sql = "select ID from Users.Sessions where SPID = @SPID";

			using (var cmd = session.Connection.CreateCommand())
			{
				cmd.CommandType = System.Data.CommandType.Text;
				cmd.CommandText = sql;

				cmd.Parameters.Add("@SPID", System.Data.SqlDbType.Int);
				cmd.Parameters["@SPID"].Value = sessionId;

				using (var r = cmd.ExecuteReader())
				{
					while (r.Read())
					{
						var id = (Guid)r[0];
						DeleteSession(id);
					}
				}
			}
		}

		private void CloseSession(Session currentSession)
		{
			if (currentSession == null)
			{
				return;
			}
			DeleteSession(currentSession.ID);
		}

		/// <summary>
		/// Dependent TempProducts and LockDocuments rows go before the Sessions row. The two
		/// unparameterised deletes also purge orphaned lock rows for every session, not only this
		/// one.
		/// </summary>
		private void DeleteSession(Guid id)
		{
			ExecuteSql("delete from Documents.TempProducts where SessionID = @ID", id);
			ExecuteSql("delete from Users.LockDocuments where SessionID = @ID", id);

			ExecuteSql("delete from Users.LockDocuments where DocHeaderID is null");
			ExecuteSql("delete from Users.LockDocuments where SessionID is null");

			ExecuteSql("delete from Users.Sessions where ID = @ID", id);
		}

		private void ExecuteSql(string sql)
		{
			using (var cmd = session.Connection.CreateCommand())
			{
				cmd.CommandType = System.Data.CommandType.Text;
				cmd.CommandText = sql;
				cmd.ExecuteNonQuery();
			}
		}
		private void ExecuteSql(string sql, Guid id)
		{
			using (var cmd = session.Connection.CreateCommand())
			{
				cmd.CommandType = System.Data.CommandType.Text;
				cmd.CommandText = sql;

				cmd.Parameters.Add("@ID", System.Data.SqlDbType.UniqueIdentifier);
				cmd.Parameters["@ID"].Value = id;

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// A stored session counts as inactive when its Spid is not among the live processes for
		/// this database. For example, if spids 52 and 57 are live, a row with Spid 61 is closed
		/// and a row with Spid 52 is kept. Rows with a null Spid are never closed.
		/// </summary>
		private void CloseInactiveSessions(IUnitOfWork unitOfWork)
		{
			var spidList = new List<short>();

			// Only spids of 50 and above are read, and only those whose database name matches
			// session.Database, or an empty string when that is null.
			var sql = "select spid from  master.sys.sysprocesses where spid >= 50 and db_name(dbid) = @Database";

			using (var cmd = session.Connection.CreateCommand())
			{
				cmd.CommandType = System.Data.CommandType.Text;
				cmd.CommandText = sql;

				cmd.Parameters.Add("@Database", System.Data.SqlDbType.NVarChar, 128);
				cmd.Parameters["@Database"].Value = session.Database ?? string.Empty;

				using (var r = cmd.ExecuteReader())
				{
					while (r.Read())
					{
						spidList.Add((short)r[0]);
					}
				}
			}

			var inactiveSessions = unitOfWork.GenericRepository<Session>()
				.GetAll()
				.Where(tmpSession => tmpSession.Spid != null && !spidList.Contains((short)tmpSession.Spid));

			foreach (var inactiveSession in inactiveSessions)
			{
				CloseSession(inactiveSession);
			}
			unitOfWork.SaveChanges();
		}

		/// <summary>
		/// Hashes the UTF-16 bytes of the input and returns 32 uppercase hex characters, two per
		/// byte, so a byte of 10 becomes "0A".
		/// </summary>
		public string CalculateMD5Hash(string input)
		{
			var md5 = MD5.Create();
			var inputBytes = Encoding.Unicode.GetBytes(input);
			var hash = md5.ComputeHash(inputBytes);
			var sb = new StringBuilder();

			for (int i = 0; i < hash.Length; i++)
			{
				sb.Append(hash[i].ToString("X2"));
			}

			return sb.ToString();
		}

		/// <summary>
		/// Each role is marked Unchanged before it is returned.
		/// </summary>
		public List<Role> GetRoles()
		{
			using (IUnitOfWork unitOfWork = session.UnitOfWork())
			{
				List<Role> roles = unitOfWork
					.GenericRepository<Role>()
					.GetAll()
					.ToList();

				foreach (Role role in roles)
				{
					role.State = PersistentState.Unchanged;
				}
				return roles;
			}

		}

		public List<User> GetAllUsers()
		{
			using (IUnitOfWork unitOfWork = session.UnitOfWork())
			{
				return unitOfWork.UserRepository().GetAllUsers();
			}
		}

		/// <summary>
		/// A name that is null or only whitespace throws; otherwise the name is matched exactly,
		/// with no trimming.
		/// </summary>
		public User GetUserByName(string name)
		{
			if (name == null || name.Trim().Length == 0)
			{
				throw new ArgumentException("name is empty", "name");
			}

			using (IUnitOfWork unitOfWork = session.UnitOfWork())
			{
				return unitOfWork.UserRepository().SingleOrDefault(user => user.Name == name);
			}

		}

		public bool IsUserExists(string name)
		{
			if (name == null || name.Trim().Length == 0)
			{
				throw new ArgumentException("name is empty", "name");
			}
			return (GetUserByName(name) != null);
		}

		/// <summary>
		/// The name is trimmed before the duplicate check and before it is stored. The password
		/// hash uses the ID the new User already holds, so that ID must stay the same when saved,
		/// or Login will never match.
		/// </summary>
		public User CreateUser(string name, Role role, string password, bool isAllowEditSpr)
		{
			if (role == null)
			{
				throw new ArgumentNullException("role", "role is null");
			}

			if (name == null || name.Trim().Length == 0)
			{
				throw new Exception("Не задано имя пользователя.");
			}

			name = name.Trim();

			if (IsUserExists(name))
			{
				throw new Exception(string.Format("Пользователь с именем \"{0}\" уже существует.", name));
			}

			var user = new User();
			string passwordHash = GetHashMD5(user.ID, password);

			user.Name = name;
			user.IsActive = true;
			user.Password = passwordHash;
			user.IsAllowEditSpr = isAllowEditSpr;

			using (IUnitOfWork unitOfWork = session.UnitOfWork())
			{
				var roleLink = new RoleLink
					{
						RoleID = role.ID,
						UserID = user.ID
					};

				unitOfWork.UserRepository().SaveObject(user);
				unitOfWork.GenericRepository<RoleLink>().SaveObject(roleLink);
				unitOfWork.SaveChanges();
			}
			return user;
		}

		public void CreatePassword(User user, string password)
		{
			if (user == null)
			{
				throw new ArgumentNullException("user", "user is null");
			}
			string passwordHash = GetHashMD5(user.ID, password);
			user.Password = passwordHash;
			user.State = PersistentState.Modified;
			using (IUnitOfWork unitOfWork = session.UnitOfWork())
			{
				unitOfWork.UserRepository().SaveObject(user);
				unitOfWork.SaveChanges();
			}
		}

		public List<User> GetAllActiveAdmins()
		{
			return GetAllUsers()
				.Where(u => u.IsAdmin() && u.IsActive == true)
				.ToList();
		}

		/// <summary>
		/// Only the first RoleLink is replaced, so user.RoleLinks must contain at least one entry
		/// or First throws. The old link is marked Deleted, and a new link to the given role is
		/// saved in the same unit.
		/// </summary>
		public void UpdateUser(User user, string name, Role role, bool isDisabled, bool isAllowEditSpr)
		{
			if (user == null)
			{
				throw new ArgumentNullException("user", "user is null");
			}

			user.Name = name;
			user.IsActive = !isDisabled;
			user.IsAllowEditSpr = isAllowEditSpr;

			RoleLink oldRoleLink = user.RoleLinks.First();

			oldRoleLink.State = PersistentState.Deleted;

			var roleLink = new RoleLink
				{
					RoleID = role.ID,
					UserID = user.ID
				};

			user.State = PersistentState.Modified;
			using (IUnitOfWork unitOfWork = session.UnitOfWork())
			{
				unitOfWork.UserRepository().SaveObject(user);
				unitOfWork.GenericRepository<RoleLink>().SaveObject(oldRoleLink);
				unitOfWork.GenericRepository<RoleLink>().SaveObject(roleLink);
				unitOfWork.SaveChanges();
			}
		}

		/// <summary>
		/// Null passwords hash as empty. Both the ID text and the password are lowercased, so
		/// "Secret" and "SECRET" give the same hash.
		/// </summary>
		public string GetHashMD5(Guid id, string password)
		{
			if (password == null)
			{
				password = string.Empty;
			}

			// The salt is the lowercase GUID text, placed before the lowercased password, followed
			// by a fixed suffix.
			var n = id.ToString().ToLower() + password.ToLower() + "testString";

			return CalculateMD5Hash(n);
		}

	}
}
