/*
 * Entered document with icon type, document type, number, issuing country, dates and comment.
 * Setters raise PropertyChanged only on real changes, and they also notify StringValue or
 * CommentValue when those depend on the field. Setting DocumentCode or IssueCountry updates the
 * matching ID, GetDocumentStatus rates expiry against today, and Assign copies another document
 * through the setters.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using DALRETRO.Domain.Enum;
using DALRETRO.Domain.Models.Catalogs;

namespace DALRETRO.Domain.Models.Document
{
	public class Document : EntityBase
	{
		public Document()
		{
			// Set on the backing field, so construction raises no notification.
			iconType = 1;
		}

		private int iconType;
		public int IconType
		{
			get { return iconType; }
			set
			{
				if (iconType == value) return;
				iconType = value;
				OnPropertyChanged("IconType");
			}
		}

		private Guid? documentCodeID;
		public Guid? DocumentCodeID
		{
			get { return documentCodeID; }
			set
			{
				if (documentCodeID == value) return;
				documentCodeID = value;
				OnPropertyChanged("DocumentCodeID");
			}
		}

		private string number;
		public string Number
		{
			get { return number; }
			set
			{
				if (number == value) return;
				number = value;
				OnPropertyChanged("Number");
				// StringValue uses number and is refreshed here, as with Name, Date, StopDate and
				// DocumentCode. StartDate is not part of it.
				OnPropertyChanged("StringValue");
			}
		}

		private Guid? issueCountryID;
		public Guid? IssueCountryID
		{
			get { return issueCountryID; }
			set
			{
				if (issueCountryID == value) return;
				issueCountryID = value;
				OnPropertyChanged("IssueCountryID");
			}
		}

		private Country issueCountry;
		[NotMapped]
		public Country IssueCountry
		{
			get { return issueCountry; }
			set
			{
				if (issueCountry == value) return;
				issueCountry = value;
				// Assigning a country sets IssueCountryID and assigning null clears it. Setting
				// IssueCountryID alone leaves IssueCountry as it was.
				IssueCountryID = issueCountry != null ? issueCountry.ID : (Guid?)null;
				OnPropertyChanged("IssueCountry");
			}
		}

		private string name;
		public string Name
		{
			get { return name; }
			set
			{
				if (name == value) return;
				name = value;
				OnPropertyChanged("Name");
				OnPropertyChanged("StringValue");
			}
		}

		private DateTime? date;
		public DateTime? Date
		{
			get { return date; }
			set
			{
				if (date == value) return;
				date = value;
				OnPropertyChanged("Date");
				OnPropertyChanged("StringValue");
			}
		}

		private DateTime? startDate;
		public DateTime? StartDate
		{
			get { return startDate; }
			set
			{
				if (startDate == value) return;
				startDate = value;
				OnPropertyChanged("StartDate");
			}
		}
		
		private DateTime? stopDate;
		public DateTime? StopDate
		{
			get { return stopDate; }
			set
			{
				if (stopDate == value) return;
				stopDate = value;
				OnPropertyChanged("StopDate");
				OnPropertyChanged("StringValue");
			}
		}

		private string comment;
		public string Comment
		{
			get { return comment; }
			set
			{
				if (comment == value) return;
				comment = value;
				OnPropertyChanged("Comment");
				OnPropertyChanged("CommentValue");
			}
		}

		private DocumentCode documentCode;
		[NotMapped]
		public DocumentCode DocumentCode
		{
			get { return documentCode; }
			set
			{
				if (documentCode == value) return;
				documentCode = value;
				// Same pairing as IssueCountry: the ID follows the object, never the other way
				// round.
				DocumentCodeID = documentCode != null ? documentCode.ID : (Guid?)null;
				OnPropertyChanged("DocumentCode");
				OnPropertyChanged("StringValue");
			}
		}

		[NotMapped]
		public DocumentIconType DocumentIconType
		{
			get { return (DocumentIconType)IconType; }
			set
			{
				// Raised even when IconType already held this value and its own setter stayed
				// silent.
				IconType = (int)value;
				OnPropertyChanged("DocumentIconType");
			}
		}

		[NotMapped]
		public string StringValue
		{
			get
			{
				// Code "01", number "15", a Date and name "Contract" give "[01] №15 от <date> -
				// Contract", and a StopDate inserts "до <stop date>". Dates use dd.MM.yyyy, and
				// missing parts become empty text.
				var codeStr = DocumentCode != null ? DocumentCode.Code : "";
				var dateStr = date != null ? date.Value.ToString("dd.MM.yyyy") : "";
				var stopStr = stopDate != null ? stopDate.Value.ToString("dd.MM.yyyy") : "";
				if (stopStr.Length > 0)
					return String.Format("[{0}] №{1} от {2} до {3} - {4}", codeStr, number, dateStr, stopStr, name);
				else
					return String.Format("[{0}] №{1} от {2} - {3}", codeStr, number, dateStr, name);
			}
		}

		[NotMapped]
		public string CommentValue
		{
			get
			{
				if (String.IsNullOrEmpty(comment))
					return "";
				else
					return "(" + comment + ")";
			}
		}

		public DocumentStatus GetDocumentStatus(int noticeExpirationDocumentsInDays)
		{
			var now = System.DateTime.Today.Date;
			// With 5 notice days, a StopDate before today gives Error and one from today to 5 days
			// ahead gives Warning. A StopDate 6 days ahead, or no StopDate, leads only to the
			// document type check.
			var noticeDate = now.AddDays(noticeExpirationDocumentsInDays);

			// Документ просрочен
			if (stopDate != null && stopDate.Value < now)
				return DocumentStatus.Error;
			// Документ просрочен через определённое кол-во дней по настройкам
			if (stopDate != null && stopDate.Value <= noticeDate)
				return DocumentStatus.Warning;
			// Вид документа неактуален
			if (DocumentCode != null)
				if (DocumentCode.StopDate != null)
					if (DocumentCode.StopDate.Value < now)
						return DocumentStatus.Error;
			return DocumentStatus.Actual;
		}

		/// <summary>
		/// Order matters. The DocumentCode setter overwrites the just-copied DocumentCodeID from
		/// doc's object whenever that object differs from the current one, and IssueCountry does
		/// the same to IssueCountryID. So if this document had a country and doc has none, the
		/// copied ID ends up null.
		/// </summary>
		public void Assign(Document doc)
		{
			DocumentIconType = doc.DocumentIconType;
			DocumentCodeID = doc.DocumentCodeID;
			Number = doc.Number;
			Name = doc.Name;
			Date = doc.Date;
			StartDate = doc.StartDate;
			StopDate = doc.StopDate;
			Comment = doc.Comment;
			DocumentCode = doc.DocumentCode;
			IssueCountryID = doc.IssueCountryID;
			IssueCountry = doc.IssueCountry;
		}
	}
}
