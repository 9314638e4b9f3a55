/*
 * Carries out each remote job against Google Documents and Contacts through the GData client.
 * Login builds one set of request settings shared by the documents and contacts requests, and
 * every other handler uses those requests, so Login must run first. Each handler reads its inputs
 * from the event argument and writes the service's answer back into it.
 */
using System.Diagnostics;
using System.IO;
using DataType;
using Google.Contacts;
using Google.Documents;
using Google.GData.AccessControl;
using Google.GData.Client;

namespace RemoteConnector
{
    /// <summary>Does each job of the view over the Google Data client, as the user who logged in.</summary>
    public class GDocsConnector : IRemoteConnector
    {
        readonly string m_AppName;
        DocumentsRequest m_Documents;
        ContactsRequest m_Contacts;

        public GDocsConnector(string appName)
        {
            m_AppName = appName;
        }

        public void Login(object sender, Credentials e)
        {
            // Both requests are built from the same settings, so documents and contacts act as the
            // same user; a later Login replaces both.
            RequestSettings settings = new RequestSettings(m_AppName, e.m_User, e.m_Password);
            m_Documents = new DocumentsRequest(settings);
            m_Contacts = new ContactsRequest(settings);
        }

        public void GetContacts(object sender, FeedWrapper<Contact> e)
        {
            e.m_Feed = m_Contacts.GetContacts();
        }

        public void GetDocuments(object sender, FeedWrapper<Document> e)
        {
            e.m_Feed = m_Documents.GetDocuments();
        }

        public void GetFolders(object sender, FeedWrapper<Document> e)
        {
            e.m_Feed = m_Documents.GetFolders();
        }

        public void UploadDocument(object sender, DocumentInfo e)
        {
            e.m_DocEntry = m_Documents.Upload(e.m_FullName, e.m_Name);
            // The remote id is kept so that LookForDocument can fetch this entry again later.
            e.m_RemoteId = e.m_DocEntry.ResourceId;
        }

        /// <summary>Sends the file's content; the service refuses it when e.m_DocEntry is stale.</summary>
        public void UpdateDocument(object sender, DocumentInfo e)
        {
            // FileShare.ReadWrite lets the file be read while the host keeps it open for writing.
            using (FileStream content = new FileStream(e.m_FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // The returned entry replaces the one sent, so the next update starts from the
                // server's current version.
                e.m_DocEntry = m_Documents.Update(e.m_DocEntry, content);
            }
        }

        public void DownloadDocument(object sender, DownloadInfo e)
        {
            e.m_Stream = m_Documents.Download(e.m_Document, e.m_DownloadType);
        }

        public void ShareDocument(object sender, ShareInfoCollection e)
        {
            // There is one insert per access entry, so an empty feed shares with no one.
            foreach (AclEntry entry in e.m_Feed.Entries)
            {
                m_Documents.Insert(e.m_DocEntry, entry);
            }
        }

        public void GetDocumentAcl(object sender, ShareInfoCollection e)
        {
            e.m_Feed = m_Documents.GetAcl(e.m_DocEntry);
        }

        public void LookForDocument(object sender, DocumentInfo e)
        {
            e.m_DocEntry = m_Documents.Get(e.m_RemoteId);
        }

        public void OpenDocumentInCloud(object sender, DocumentInfo e)
        {
            // Hands the entry's web address to the shell, which opens it in the default browser.
            Process.Start(e.m_DocEntry.AlternateUri.Content);
        }

        public void AddContact(object sender, ContactInfo e)
        {
            m_Contacts.Insert(new Contact { Title = e.m_Name, Email = e.m_Email });
        }
    }
}
