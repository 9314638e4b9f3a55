/*
 * Plain holders passed as event arguments between the host view and the remote connector. The
 * caller fills the inputs, the handler writes its results into the same object, and the caller
 * reads them after the event returns. Only the constructors set fields, and nothing here checks or
 * copies them.
 */
using System.IO;
using Google.Documents;
using Google.GData.AccessControl;
using Google.GData.Client;
using Google.GData.Documents;

namespace DataType
{
    public class Credentials
    {
        public string m_User;
        public string m_Password;

        public Credentials(string user, string password)
        {
            m_User = user;
            m_Password = password;
        }
    }

    /// <summary>The feed that a handler fills.</summary>
    public class FeedWrapper<T>
    {
        public Feed<T> m_Feed;
    }

    /// <summary>A local document and, once known, its remote copy.</summary>
    public class DocumentInfo
    {
        public string m_FullName;
        public string m_Name;
        /// <summary>
        /// Set from the new entry's ResourceId after an upload, or by a local lookup; null when the
        /// document has no registered remote copy.
        /// </summary>
        public string m_RemoteId;
        public DocumentEntry m_DocEntry;

        public DocumentInfo(string fullName, string name)
        {
            m_FullName = fullName;
            m_Name = name;
        }
    }

    public class DownloadInfo
    {
        public Document m_Document;
        public Document.DownloadType m_DownloadType;
        /// <summary>
        /// Null until the download handler fills it with the content.
        /// </summary>
        public Stream m_Stream;

        public DownloadInfo(Document document, Document.DownloadType type)
        {
            m_Document = document;
            m_DownloadType = type;
        }
    }

    /// <summary>The access list of a document: the entries to add, or those read.</summary>
    public class ShareInfoCollection
    {
        public DocumentEntry m_DocEntry;
        /// <summary>
        /// Starts empty, so a share job with no entries inserts nothing; reading the access list
        /// replaces it.
        /// </summary>
        public AclFeed m_Feed = new AclFeed();

        public ShareInfoCollection(DocumentEntry entry)
        {
            m_DocEntry = entry;
        }
    }

    public class ContactInfo
    {
        public string m_Name;
        public string m_Email;

        public ContactInfo(string name, string email)
        {
            m_Name = name;
            m_Email = email;
        }
    }
}
