/*
 * Connects a local view to a remote connector by subscribing the connector's handlers to the
 * view's events, so each request the view raises runs directly on the connector. The engine keeps
 * no fields; the links live on the view's events.
 */
using LocalView;
using RemoteConnector;
using Google.Documents;
using Google.Contacts;
using DataType;

namespace CloudOfficeEngine
{
    public class COE
    {
        /// <summary>
        /// Constructor to bond the LocalView to the RemoteConnector
        /// </summary>
        /// <param name="lv">LocalView instance</param>
        /// <param name="rc">RemoteConnector instance</param>
        public COE(ILocalView lv, IRemoteConnector rc)
        {
            // Each += adds one more subscription, so a second engine built on the same view would
            // run each handler twice.
            lv.Login += rc.Login;
            lv.GetContacts += rc.GetContacts;
            lv.GetDocuments += rc.GetDocuments;
            lv.GetFolders += rc.GetFolders;
            lv.UploadDocument += rc.UploadDocument;
            lv.UpdateDocument += rc.UpdateDocument;
            lv.DownloadDocument += rc.DownloadDocument;
            lv.ShareDocument += rc.ShareDocument;
            lv.LookForDocument += rc.LookForDocument;
            lv.OpenDocumentInCloud += rc.OpenDocumentInCloud;
            lv.GetDocumentAcl += rc.GetDocumentAcl;
            lv.AddContact += rc.AddContact;
        }
    }
}
