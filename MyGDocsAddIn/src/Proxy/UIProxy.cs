/*
 * Exposes the add-in's form and local view as a MarshalByRefObject so that another process can
 * drive them over .NET remoting. Each method goes through Globals.ThisAddIn.m_MyGDocsForm and
 * either runs a form handler, calls a local-view Do* method synchronously, or reads counts from
 * form controls. DoDownloadDocument and GetCurrentDocumentAcl read the local view's m_DocInfo, so
 * document info must be loaded first.
 */
using System;
using Google.Contacts;
using Google.Documents;
using DataType;
using System.IO;
using System.Linq;
using Google.GData.AccessControl;

namespace MyGDocsAddIn.Proxy
{
    public class UIProxy : MarshalByRefObject
    {

        /// <summary>
        /// Returns the single instance created when the type is initialised. The private
        /// constructor prevents any other instance in this process.
        /// </summary>
        internal static UIProxy Instance
        {
            get
            {
                return m_UIProxy;
            }
        }

        private static UIProxy m_UIProxy = new UIProxy();
        

        private UIProxy()
        {
        }

        /// <summary>
        /// Activator.GetObject only builds a client proxy for the TCP endpoint on port 9999.
        /// Nothing connects until the first method call, which fails if no server is listening.
        /// </summary>
        public static UIProxy GetRemoteInstance()
        {
            return Activator.GetObject(typeof(UIProxy), "tcp://localhost:9999/UIProxy") as UIProxy;
        }

        public void DoUILogin()
        {
            // Runs the form's login click handler with a null sender and null event arguments.
            Globals.ThisAddIn.m_MyGDocsForm.Login_Click(null, null);
        }

        public void DoLogin(string UserName, string Password)
        {
            Globals.ThisAddIn.m_MyGDocsForm.m_LocalView.DoLogin(new DataType.Credentials(UserName, Password));
        }

        public void DoUploadDocument()
        {
            Globals.ThisAddIn.m_MyGDocsForm.m_LocalView.DoSaveDocumentInCloud();
        }

        /// <summary>
        /// Downloads the current document as xls into info.m_Stream, then writes it to path,
        /// replacing any existing file, and closes the stream.
        /// </summary>
        public void DoDownloadDocument(string path)
        {
            Google.Documents.Document.DownloadType type = Google.Documents.Document.DownloadType.xls;
            Document doc = new Document();
            doc.AtomEntry = Globals.ThisAddIn.m_MyGDocsForm.m_LocalView.m_DocInfo.m_DocEntry;
            DownloadInfo info = new DownloadInfo(doc, type);
            Globals.ThisAddIn.m_MyGDocsForm.m_LocalView.DoDownloadDocument(info);

            FileInfo fInfo = new FileInfo(path);
            FileStream FileToSave = fInfo.Open(FileMode.Create
                                                , FileAccess.ReadWrite
                                                , FileShare.ReadWrite);
            Utilities.CommonOperations.DoSaveContent(FileToSave, info.m_Stream);
            FileToSave.Close();
        }

        public void DoUpdateDocument()
        {
            Globals.ThisAddIn.m_MyGDocsForm.m_LocalView.DoUpdateDocument();
        }

        /// <summary>
        /// Fills the feed synchronously through the contacts event, then counts the entries the
        /// handler put into it.
        /// </summary>
        public long GetContactsCount()
        {
            FeedWrapper<Contact> feed = new FeedWrapper<Contact>();
            Globals.ThisAddIn.m_MyGDocsForm.m_LocalView.DoGetContacts(feed);
            return feed.m_Feed.Entries.Count();
        }

        public long GetDocumentsCount()
        {
            FeedWrapper<Document> feed = new FeedWrapper<Document>();
            Globals.ThisAddIn.m_MyGDocsForm.m_LocalView.DoGetDocuments(feed);
            return feed.m_Feed.Entries.Count();
        }

        public UILibrary.MyGDocsForm GetUIAccessPoint()
        {
            return Globals.ThisAddIn.m_MyGDocsForm;
        }

        public long ContactItemsCount()
        {
            return Globals.ThisAddIn.m_MyGDocsForm.ContactListBox.Items.Count;
        }

        public long TreeNodesCount()
        {
            return Globals.ThisAddIn.m_MyGDocsForm.m_Tree.m_TreeView.GetNodeCount(true);
        }

        /// <summary>
        /// Each title found in ContactListBox is set to Val. Titles that are not in the list (index
        /// -1) are skipped.
        /// </summary>
        public void CheckItem(string[] itemsTitle, bool Val)
        {
            for (int i = 0; i < itemsTitle.Length; i++)
            {
                int itemIndex = Globals.ThisAddIn.m_MyGDocsForm.ContactListBox.Items.IndexOf(itemsTitle[i]);
                if (itemIndex != -1)
                {
                    Globals.ThisAddIn.m_MyGDocsForm.ContactListBox.SetItemChecked(itemIndex, Val);
                }
            }
        }

        public void ShareDoc()
        {
            Globals.ThisAddIn.m_MyGDocsForm.ShareButton_Click(null, null);
        }

        /// <summary>
        /// Fetches the ACL synchronously and returns each entry's scope value, in feed order.
        /// </summary>
        public string[] GetCurrentDocumentAcl()
        {
            ShareInfoCollection shares = new ShareInfoCollection(Globals.ThisAddIn.m_MyGDocsForm.m_LocalView.m_DocInfo.m_DocEntry);
            Globals.ThisAddIn.m_MyGDocsForm.m_LocalView.DoGetDocumentAcl(shares);
            string[] result = new string[shares.m_Feed.Entries.Count()];
            for (int i = 0; i < result.Length; i++)
            {
                AclEntry entry = shares.m_Feed.Entries[i] as AclEntry;
                result[i] = entry.Scope.Value;
            }
            return result;
        }

        /// <summary>
        /// Switches MyGDocsTabControl to tab Val through the form's m_TS_UI helper.
        /// </summary>
        public void SetTab(int Val)
        {
            Globals.ThisAddIn.m_MyGDocsForm.m_TS_UI.SetTab(Globals.ThisAddIn.m_MyGDocsForm.MyGDocsTabControl, Val);
        }


    }
}
