/*
 * Defines what a host application must offer the cloud pane: state about its active document, the
 * jobs it raises for the remote side, and operations on its own open documents. The pane calls a
 * Do* method, the host raises the matching event with an argument object, and results come back in
 * that object's fields. m_DocInfo is the shared state: the pane refreshes it through
 * UpdateDocumentInfo and reads its m_DocEntry to decide whether the document is in the cloud.
 */
using System;
using System.Collections;
using DataType;
using Google.Contacts;
using Google.Documents;

namespace LocalView
{
    /// <summary>
    /// A host's view of its active document. Each event is a job for the remote side (COE subscribes
    /// the connector); the Do* methods raise them, the others work on the host's documents.
    /// </summary>
    public abstract class ILocalView
    {
        /// <summary>
        /// The pane maps the user's Yes to Client and No to Server before calling Merge.
        /// </summary>
        public enum CollisionWinner { Client, Server }
        public enum Permission { Read, Edit }

        /// <summary>
        /// Null until the first UpdateDocumentInfo; while m_DocEntry is null the document has no
        /// remote copy, and the pane refuses cloud-only actions.
        /// </summary>
        public DocumentInfo m_DocInfo;

        public abstract event EventHandler<Credentials> Login;
        public abstract event EventHandler<FeedWrapper<Contact>> GetContacts;
        public abstract event EventHandler<FeedWrapper<Document>> GetDocuments;
        public abstract event EventHandler<FeedWrapper<Document>> GetFolders;
        public abstract event EventHandler<DocumentInfo> UploadDocument;
        public abstract event EventHandler<DocumentInfo> UpdateDocument;
        public abstract event EventHandler<DownloadInfo> DownloadDocument;
        public abstract event EventHandler<ShareInfoCollection> ShareDocument;
        public abstract event EventHandler<ShareInfoCollection> GetDocumentAcl;
        public abstract event EventHandler<DocumentInfo> LookForDocument;
        public abstract event EventHandler<DocumentInfo> OpenDocumentInCloud;
        public abstract event EventHandler<ContactInfo> AddContact;

        public abstract string GetDocumentPath();
        public abstract string GetDocumentName();
        public abstract void DoLogin(Credentials cred);
        public abstract bool IsLoggedIn();
        public abstract void DoGetContacts(FeedWrapper<Contact> feed);
        public abstract void DoGetDocuments(FeedWrapper<Document> feed);
        public abstract void DoSaveDocumentInCloud();
        public abstract void DoUpdateDocument();
        public abstract void UpdateDocumentInfo();
        public abstract void DoLookupRemoteCopy(DocumentInfo info);
        public abstract void Merge(Document dt, CollisionWinner winner);
        public abstract void DoDownloadDocument(DownloadInfo info);
        /// <summary>
        /// The pane passes the checked contact items, each a string of the form "Name (email)",
        /// with the permission chosen by its radio buttons.
        /// </summary>
        public abstract void DoShareDocumentsAsync(IEnumerable users, Permission perm);
        public abstract void DoGetDocumentAcl(ShareInfoCollection info);
        public abstract string GetInviteUri();
        public abstract void DoOpenDocumentInCloud(DocumentInfo info);
        public abstract void DoOpenLocalCopy(string filePath);
        public abstract bool IsDocumentOpened(string path);
        public abstract void CloseDocument(string path);
        public abstract void ActivateDocument(string path);
        public abstract string SupportedFormats();
        /// <summary>
        /// Besides folders, the pane's tree keeps only documents of this type.
        /// </summary>
        public abstract Document.DocumentType DocumentType();
        public abstract Document.DownloadType DownloadType();
        public abstract void CastContentToExtension(string docPath, Document.DownloadType type);
        /// <summary>
        /// Receives the selected contact's name, email and id, in that order.
        /// </summary>
        public abstract void InsertSearchResult(string[] results);
        public abstract void DoAddContact(ContactInfo contact);

        /// <summary>The document's text; empty where the host has none to offer.</summary>
        public virtual string GetContentText() { return ""; }

        public virtual void HighlightSmartTags(string s) { }
    }
}
