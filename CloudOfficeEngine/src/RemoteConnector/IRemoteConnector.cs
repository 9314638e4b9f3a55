/*
 * Lists the handlers a remote service must supply, one for each host-view event. Each handler
 * matches that event's EventHandler signature so it can be subscribed directly, and each works on
 * the argument object in place, returning nothing to the raiser.
 */
using DataType;
using Google.Contacts;
using Google.Documents;

namespace RemoteConnector
{
    /// <summary>The remote side of each ILocalView event; COE subscribes each handler to the event of its name.</summary>
    public interface IRemoteConnector
    {
        void Login(object sender, Credentials e);
        void GetContacts(object sender, FeedWrapper<Contact> e);
        void GetDocuments(object sender, FeedWrapper<Document> e);
        void GetFolders(object sender, FeedWrapper<Document> e);
        void UploadDocument(object sender, DocumentInfo e);
        void UpdateDocument(object sender, DocumentInfo e);
        void DownloadDocument(object sender, DownloadInfo e);
        void ShareDocument(object sender, ShareInfoCollection e);
        void GetDocumentAcl(object sender, ShareInfoCollection e);
        void LookForDocument(object sender, DocumentInfo e);
        void OpenDocumentInCloud(object sender, DocumentInfo e);
        void AddContact(object sender, ContactInfo e);
    }
}
