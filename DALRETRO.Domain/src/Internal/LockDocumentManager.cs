/*
 * Manages per-session edit locks on documents, stored as LockDocument rows that pair a document ID
 * with a session ID. Locking and unlocking both call CheckIsLockingDocumet first. They then delete
 * the session's temporary products for the document with direct SQL, and finally add or remove the
 * current session's lock row through a unit of work. A lock's owner is found by following the lock
 * to its session and the session to its user.
 */
namespace DALRETRO.Domain.Internal
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using DALRETRO.Domain.Models.Documents;
	using DALRETRO.Domain.Repository;
	using Models.Authorize;

	public class LockDocumentManager : ILockDocumentManager
	{
		private readonly SessionManager sessionManager;

		public LockDocumentManager(SessionManager sessionManager)
		{
			this.sessionManager = sessionManager;
		}

		/// <summary>
		/// Returns false when another session's lock resolves to a user. Returns true when the
		/// current session already holds a lock, in which case no second row is added, or after a
		/// new lock is saved.
		/// </summary>
		public bool LockDocument(DocHeader document)
		{
			string msg;
			string userName;
			if (this.CheckIsLockingDocumet(document, out msg, out userName))
			{
				return false;
			}

			using (var unitOfWork = this.sessionManager.UnitOfWork())
			{
				this.ClearTmpProducts(document.ID, this.sessionManager.UserManager.CurrentSession.ID);
				var rep = unitOfWork.GenericRepository<LockDocument>();
				var curSession = this.sessionManager.UserManager.CurrentSession;
				if (curSession == null)
				{
					throw new Exception("Отсутствует сессия пользователя");
				}

				if (rep.GetSingle(d => d.DocHeaderId == document.ID && d.SessionId == curSession.ID) != null)
				{
					return true;
				}

				var lockDocument = new LockDocument
					                   {
						                   ID = Guid.NewGuid(),
						                   DocHeaderId = document.ID,
						                   SessionId = curSession.ID
					                   };
				rep.SaveObject(lockDocument);
				unitOfWork.SaveChanges();

				return true;
			}
		}

		public bool UnlockDocument(DocHeader document)
		{
			string msg;
			string userName;
			// With isSelf set, any lock on the document counts, including the current session's
			// own. If no lock resolves to a user, nothing is cleared or deleted.
			if (!this.CheckIsLockingDocumet(document, out msg, out userName, true))
			{
				return false;
			}

			using (var unitOfWork = this.sessionManager.UnitOfWork())
			{
				this.ClearTmpProducts(document.ID, this.sessionManager.UserManager.CurrentSession.ID);
				var rep = unitOfWork.GenericRepository<LockDocument>();
				var curSession = this.sessionManager.UserManager.CurrentSession;
				if (curSession == null)
				{
					throw new Exception("Отсутствует сессия пользователя");
				}

				var lockDocument = rep.GetSingle(d => d.DocHeaderId == document.ID && d.SessionId == curSession.ID);
				if (lockDocument != null)
				{
					lockDocument.Delete();
					rep.SaveObject(lockDocument);
					unitOfWork.SaveChanges();
					return true;
				}

				// Reached when only another session holds the lock, and the temporary products
				// have already been cleared by this point.
				return false;
			}
		}

		/// <summary>
		/// Deletes at once through the session manager's connection, not through the unit of work.
		/// It runs even when the lock already exists or is not found.
		/// </summary>
		private void ClearTmpProducts(Guid docId, Guid sessionId)
		{
			using (var command = this.sessionManager.Connection.CreateCommand())
			{
				command.CommandType = CommandType.Text;
				command.CommandText = "delete from Documents.TempProducts where DocumentID = @DocumentID and SessionID = @SessionID";
				command.Parameters.Add("@DocumentID", SqlDbType.UniqueIdentifier);
				command.Parameters.Add("@SessionID", SqlDbType.UniqueIdentifier);

				command.Parameters["@DocumentID"].Value = docId;
				command.Parameters["@SessionID"].Value = sessionId;

				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Returns true only when a matching lock leads to an existing session that has a user ID,
		/// and that user exists; message and userName then carry the user's name. A lock whose
		/// session or user is missing counts as unlocked. With isSelf false, the current session's
		/// own lock is skipped.
		/// </summary>
		public bool CheckIsLockingDocumet(DocHeader document, out string message, out string userName, bool isSelf = false)
		{
			message = "";
			userName = "";
			using (var unitOfWork = this.sessionManager.UnitOfWork())
			{
				var rep = unitOfWork.GenericRepository<LockDocument>();
				var repSession = unitOfWork.GenericRepository<Session>();
				var repUser = unitOfWork.GenericRepository<User>();
				var res = isSelf
					? rep.GetSingle(d => d.DocHeaderId == document.ID)
					: rep.GetSingle(d => d.DocHeaderId == document.ID && d.SessionId != this.sessionManager.UserManager.CurrentSession.ID);
				if (res != null)
				{
					if (res.SessionId.HasValue)
					{
						var session = repSession.GetById(res.SessionId.Value);
						if (session != null)
						{
							if (session.UserId.HasValue)
							{
								var user = repUser.GetById(session.UserId.Value);
								if (user != null)
								{
									message = $"{user.Name} заблокировал документ";
									userName = user.Name;
									return true;
								}
							}
						}
					}
				}

				return false;
			}
		}
	}
}
