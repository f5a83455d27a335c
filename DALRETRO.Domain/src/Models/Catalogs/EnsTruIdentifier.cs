namespace DALRETRO.Domain.Models.Catalogs
{
	/// <summary>
	/// Идентификатор товара по ЕНС ТРУ
	/// </summary>
	public class EnsTruIdentifier : EntityBase
	{
		private string identifier;
		private string name;
		private string comment;

		/// <summary>
		/// Идентификатор товара по ЕНС ТРУ
		/// </summary>
		public string Identifier
		{
			get { return identifier; }
			set
			{
				// Each setter raises its notification only when the value really changes.
				if (identifier == value) return;
				identifier = value;
				OnPropertyChanged("Identifier");
			}
		}

		/// <summary>
		/// Наименование товара по ЕНС ТРУ
		/// </summary>
		public string Name
		{
			get { return name; }
			set
			{
				if (name == value) return;
				name = value;
				OnPropertyChanged("Name");
			}
		}

		/// <summary>
		/// Описание идентификатора
		/// </summary>
		public string Comment
		{
			get { return comment; }
			set
			{
				if (comment == value) return;
				comment = value;
				OnPropertyChanged("Comment");
			}
		}

		/// <summary>
		/// копирует значения из переданного идентификатора
		/// </summary>
		/// <param name="ensTruIdentifier"></param>
		public void Assign(EnsTruIdentifier ensTruIdentifier)
		{
			// ID is copied too, so the target becomes the same catalog entry. Each changed field
			// raises its own notification.
			ID = ensTruIdentifier.ID;
			Identifier = ensTruIdentifier.Identifier;
			Name = ensTruIdentifier.Name;
			Comment = ensTruIdentifier.Comment;
		}
	}
}
