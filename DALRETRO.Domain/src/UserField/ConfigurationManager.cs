/*
 * Loads all UserFieldSettings rows once, when constructed, and exposes them as a list.
 */
using System.Collections.Generic;
using System.Linq;
using DALRETRO.Domain.Models.Settings;
using DALRETRO.Domain.Repository.Internal;

namespace DALRETRO.Domain.UserField
{
	public class ConfigurationManager
	{
		private readonly List<UserFieldSettings> settings;

		public ConfigurationManager(SessionManager sessionManager)
		{
			var unitOfWork = sessionManager.UnitOfWork();

			// The list is read once, so later changes in the database are not seen by this
			// instance.
			this.settings = unitOfWork.GenericRepository<UserFieldSettings>().GetAll().ToList();
		}

		public List<UserFieldSettings> Settings { get { return settings; } }
	}
}
