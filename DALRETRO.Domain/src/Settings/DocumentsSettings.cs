using DALRETRO.Domain.Enum;

namespace DALRETRO.Domain.Settings
{
    /// <summary>
    /// Document settings of the user: how many days before expiry a document is announced, and whether a copy keeps the document name.
    /// </summary>
    public class DocumentsSettings : BaseSettings
    {
        public DocumentsSettings(SessionManager sessionManager) : base(sessionManager, SettingsSection.NoticeSection)
        { }

        private int noticeExpirationDocumentsInDays;
        public int NoticeExpirationDocumentsInDays
        {
            get { return noticeExpirationDocumentsInDays; }
            set
            {
                if (noticeExpirationDocumentsInDays == value)
                    return;
                noticeExpirationDocumentsInDays = value;
                OnPropertyChanged("NoticeExpirationDocumentsInDays");
            }
        }

        private bool copyDocumentNameEnabled;
        public bool CopyDocumentNameEnabled
        {
            get { return copyDocumentNameEnabled; }
            set
            {
                if (copyDocumentNameEnabled == value)
                    return;
                copyDocumentNameEnabled = value;
                OnPropertyChanged("CopyDocumentNameEnabled");
            }
        }
    }
}
