/*
 * Builds the task pane with three tabs for login, documents and contacts, and turns each button
 * into calls on the host view, which forwards the jobs to the cloud. Logging in refreshes the
 * document tree and the contact list through the loaders passed in. Their callbacks may arrive on
 * other threads, so every change to those controls goes through ThreadSafeUI, and load counters
 * drop items from superseded loads. Most actions first check login and switch to the login tab if
 * needed; cloud actions also check that the active document has a remote copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DataType;
using Google.Contacts;
using Google.Documents;
using Google.GData.AccessControl;
using Google.GData.Client;
using LocalView;
using Utilities;

namespace UILibrary
{
    /// <summary>
    /// The task pane: the caller of every ILocalView job. The async loaders of documents and contacts
    /// are handed in by the add-in, since they are not on ILocalView.
    /// </summary>
    public class MyGDocsForm : UserControl
    {
        public ILocalView m_LocalView;
        public TabControl MyGDocsTabControl = new TabControl { Dock = DockStyle.Fill };
        public DocumentTree m_Tree = new DocumentTree();
        public ThreadSafeUI m_TS_UI;
        public TextBox m_UserName = new TextBox();
        public TextBox m_Password = new TextBox { UseSystemPasswordChar = true };
        /// <summary>"Name (email)" items; m_Contacts holds the contact of each.</summary>
        public CheckedListBox ContactListBox = new CheckedListBox { Width = 220, Height = 120 };
        public RadioButton m_ReadPermission = new RadioButton { Text = "Read", Checked = true };
        public RadioButton m_EditPermission = new RadioButton { Text = "Edit" };
        public ListBox m_AclListBox = new ListBox { Width = 220, Height = 60 };
        public TextBox m_InviteUri = new TextBox { Width = 220, ReadOnly = true };
        public TextBox m_ContactName = new TextBox();
        public TextBox m_ContactEmail = new TextBox();
        /// <summary>
        /// Kept in step with ContactListBox: both are cleared and added to together, so item i of
        /// the list is contact i here, which InsertResult_Click relies on.
        /// </summary>
        List<Contact> m_Contacts = new List<Contact>();
        /// <summary>
        /// Generation numbers of the latest document and contact loads. A callback whose captured
        /// number no longer matches belongs to a replaced load and is dropped. Both counters are
        /// read and written only under the lock on m_Contacts.
        /// </summary>
        int m_DocumentsLoad, m_ContactsLoad;
        Action<NotifyDelegate<Document>> m_GetDocumentsAsync;
        Action<NotifyDelegate<Contact>> m_GetContactsAsync;

        public MyGDocsForm(ILocalView view, Action<NotifyDelegate<Document>> getDocumentsAsync, Action<NotifyDelegate<Contact>> getContactsAsync)
        {
            m_LocalView = view;
            m_GetDocumentsAsync = getDocumentsAsync;
            m_GetContactsAsync = getContactsAsync;
            m_TS_UI = new ThreadSafeUI(this);
            Width = 250;
            // Tab order matters: index 0 is login and 1 is documents, the indexes that LoggedIn
            // and Login_Click select.
            AddTab("Login", new Label { Text = "User" }, m_UserName, new Label { Text = "Password" }, m_Password,
                NewButton("Login", Login_Click));
            AddTab("Documents", m_Tree.m_TreeView, NewButton("Save in cloud", SaveInCloud_Click), NewButton("Update", Update_Click),
                NewButton("Open", Open_Click), NewButton("Open in cloud", OpenInCloud_Click));
            AddTab("Contacts", ContactListBox, m_ReadPermission, m_EditPermission, NewButton("Share", ShareButton_Click),
                NewButton("Access list", AccessList_Click), m_AclListBox, m_InviteUri, NewButton("Insert", InsertResult_Click),
                NewButton("Highlight", Highlight_Click), new Label { Text = "Name" }, m_ContactName, new Label { Text = "Email" },
                m_ContactEmail, NewButton("Add contact", AddContact_Click));
            Controls.Add(MyGDocsTabControl);
        }

        void AddTab(string title, params Control[] controls)
        {
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, AutoScroll = true };
            panel.Controls.AddRange(controls);
            TabPage page = new TabPage(title);
            page.Controls.Add(panel);
            MyGDocsTabControl.TabPages.Add(page);
        }

        static Button NewButton(string text, EventHandler click)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += click;
            return button;
        }

        static void Tell(string message)
        {
            MessageBox.Show(message, "Office in Cloud");
        }

        /// <summary>An action asked before login goes to the login tab.</summary>
        bool LoggedIn()
        {
            if (!m_LocalView.IsLoggedIn())
            {
                m_TS_UI.SetTab(MyGDocsTabControl, 0);
            }
            return m_LocalView.IsLoggedIn();
        }

        /// <summary>Points m_DocInfo at the active document; false, and the user told, when it has no remote copy.</summary>
        bool InCloud()
        {
            // m_DocInfo is rebuilt only when it is missing or describes another file, for example
            // after the user switched to another document, so a known remote entry is kept
            // otherwise.
            if (m_LocalView.m_DocInfo == null || m_LocalView.m_DocInfo.m_FullName != m_LocalView.GetDocumentPath())
            {
                m_LocalView.UpdateDocumentInfo();
            }
            if (m_LocalView.m_DocInfo.m_DocEntry == null)
            {
                Tell("Save the document in the cloud first.");
            }
            return m_LocalView.m_DocInfo.m_DocEntry != null;
        }

        Document SelectedDocument()
        {
            // A node's Tag holds the Document it was built from; a node without one counts as no
            // selection.
            Document doc = m_Tree.m_TreeView.SelectedNode == null ? null : m_Tree.m_TreeView.SelectedNode.Tag as Document;
            if (doc == null || doc.Type == Document.DocumentType.Folder)
            {
                Tell("Select a document.");
                return null;
            }
            return doc;
        }

        public void Login_Click(object sender, EventArgs e)
        {
            try
            {
                m_LocalView.DoLogin(new Credentials(m_UserName.Text, m_Password.Text));
            }
            catch (Exception ex)
            {
                // On failure the pane stays on the login tab and nothing is loaded.
                Tell("Login failed: " + ex.Message);
                return;
            }
            m_TS_UI.SetTab(MyGDocsTabControl, 1);
            RefreshDocuments();
            RefreshContacts();
        }

        /// <summary>Items of a load that a newer one has replaced are left out, so a list never holds one twice.</summary>
        void RefreshDocuments()
        {
            int load;
            // Taking the new number under the lock means older callbacks see it before they add
            // anything. Example: a second refresh raises the count from 1 to 2, so items still
            // arriving for load 1 fail the check and are skipped.
            lock (m_Contacts) load = ++m_DocumentsLoad;
            // This is called from a UI handler, so it runs at once, before the new load can add
            // nodes.
            m_TS_UI.Invoke(m_Tree.m_TreeView.Nodes.Clear);
            m_GetDocumentsAsync(doc => m_TS_UI.Invoke(() =>
            {
                lock (m_Contacts) if (load == m_DocumentsLoad) m_Tree.AddDocument(doc, m_LocalView.DocumentType());
            }));
        }

        void RefreshContacts()
        {
            int load;
            lock (m_Contacts) load = ++m_ContactsLoad;
            // Both lists are cleared together to keep their indexes aligned.
            m_TS_UI.Invoke(() => { m_Contacts.Clear(); ContactListBox.Items.Clear(); });
            m_GetContactsAsync(contact => m_TS_UI.Invoke(() =>
            {
                lock (m_Contacts)
                    if (load == m_ContactsLoad)
                    {
                        m_Contacts.Add(contact);
                        ContactListBox.Items.Add(contact.Title + " (" + contact.Email + ")");
                    }
            }));
        }

        public void SaveInCloud_Click(object sender, EventArgs e)
        {
            if (LoggedIn())
            {
                m_LocalView.DoSaveDocumentInCloud();
                // Reloads the tree so that the newly uploaded document shows up.
                RefreshDocuments();
            }
        }

        /// <summary>When the cloud copy changed meanwhile, the user picks the side that wins, the copies are merged and sent again.</summary>
        public void Update_Click(object sender, EventArgs e)
        {
            if (!LoggedIn() || !InCloud())
            {
                return;
            }
            try
            {
                m_LocalView.DoUpdateDocument();
            }
            catch (GDataRequestException)
            {
                DialogResult answer = MessageBox.Show("The document was changed in the cloud. Where both changed it, keep your version (Yes) or the cloud's (No)?",
                    "Office in Cloud", MessageBoxButtons.YesNoCancel);
                if (answer == DialogResult.Cancel)
                {
                    return;
                }
                // The view's info is refreshed before its m_DocEntry is wrapped as the server side
                // of the merge.
                m_LocalView.UpdateDocumentInfo();
                Document server = new Document { AtomEntry = m_LocalView.m_DocInfo.m_DocEntry };
                m_LocalView.Merge(server, answer == DialogResult.Yes ? ILocalView.CollisionWinner.Client : ILocalView.CollisionWinner.Server);
                // Sends the merged content using the refreshed entry.
                m_LocalView.DoUpdateDocument();
            }
        }

        /// <summary>Downloads the selected document to a file that the user picks and opens it.</summary>
        public void Open_Click(object sender, EventArgs e)
        {
            Document doc = LoggedIn() ? SelectedDocument() : null;
            if (doc == null)
            {
                return;
            }
            string path;
            // The filter comes from the host's formats, and the document's title is offered as the
            // file name.
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = m_LocalView.SupportedFormats(), FileName = doc.Title })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                path = dialog.FileName;
            }
            DownloadInfo info = new DownloadInfo(doc, m_LocalView.DownloadType());
            m_LocalView.DoDownloadDocument(info);
            // A copy already open at the chosen path is closed first, so the host does not hold
            // the file that is about to be overwritten.
            if (m_LocalView.IsDocumentOpened(path))
            {
                m_LocalView.CloseDocument(path);
            }
            // DoSaveContent closes the new file stream, so the file is complete before the host
            // converts and opens it.
            CommonOperations.DoSaveContent(new FileStream(path, FileMode.Create), info.m_Stream);
            m_LocalView.CastContentToExtension(path, info.m_DownloadType);
            m_LocalView.DoOpenLocalCopy(path);
            m_LocalView.ActivateDocument(path);
        }

        public void OpenInCloud_Click(object sender, EventArgs e)
        {
            Document doc = LoggedIn() ? SelectedDocument() : null;
            if (doc != null)
            {
                // Only the title, resource id and entry of the selected document are known here;
                // no local path is given.
                m_LocalView.DoOpenDocumentInCloud(new DocumentInfo(null, doc.Title) { m_RemoteId = doc.ResourceId, m_DocEntry = doc.AtomEntry });
            }
        }

        public void ShareButton_Click(object sender, EventArgs e)
        {
            if (LoggedIn() && InCloud())
            {
                // CheckedItems are the "Name (email)" strings of the ticked contacts; Edit is sent
                // only when its button is chosen, otherwise Read.
                m_LocalView.DoShareDocumentsAsync(ContactListBox.CheckedItems,
                    m_EditPermission.Checked ? ILocalView.Permission.Edit : ILocalView.Permission.Read);
            }
        }

        /// <summary>Shows who the document is shared with, and the link to invite others.</summary>
        public void AccessList_Click(object sender, EventArgs e)
        {
            if (!LoggedIn() || !InCloud())
            {
                return;
            }
            // The handler writes the access list into shares.m_Feed, which is read right after.
            ShareInfoCollection shares = new ShareInfoCollection(m_LocalView.m_DocInfo.m_DocEntry);
            m_LocalView.DoGetDocumentAcl(shares);
            m_AclListBox.Items.Clear();
            foreach (AclEntry entry in shares.m_Feed.Entries)
            {
                // Each line shows who has access (the scope) and their role.
                m_AclListBox.Items.Add(entry.Scope.Value + " (" + entry.Role.Value + ")");
            }
            m_InviteUri.Text = m_LocalView.GetInviteUri();
        }

        public void AddContact_Click(object sender, EventArgs e)
        {
            if (LoggedIn())
            {
                m_LocalView.DoAddContact(new ContactInfo(m_ContactName.Text, m_ContactEmail.Text));
                RefreshContacts();
            }
        }

        /// <summary>Inserts the selected contact as a search result: its name, email and link.</summary>
        public void InsertResult_Click(object sender, EventArgs e)
        {
            if (LoggedIn() && ContactListBox.SelectedIndex >= 0)
            {
                // The selected index maps directly into m_Contacts because both lists are filled
                // in the same order.
                Contact contact = m_Contacts[ContactListBox.SelectedIndex];
                m_LocalView.InsertSearchResult(new string[] { contact.Title, contact.Email, contact.Id });
            }
        }

        /// <summary>Highlights each word of the name of every contact that the document's text names.</summary>
        public void Highlight_Click(object sender, EventArgs e)
        {
            if (!LoggedIn())
            {
                return;
            }
            string text = m_LocalView.GetContentText();
            foreach (Contact contact in m_Contacts)
            {
                // Case is ignored in the match. Example: a contact titled "Ann Lee" matches text
                // containing "ann lee", and "Ann" and "Lee" are then highlighted one at a time.
                // With the default empty text, no contact with a non-empty title matches.
                if (text.IndexOf(contact.Title, StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    foreach (string word in contact.Title.Split(' '))
                    {
                        m_LocalView.HighlightSmartTags(word);
                    }
                }
            }
        }
    }

    /// <summary>The folders and documents in the cloud; a document's node sits under its folder's.</summary>
    public class DocumentTree
    {
        public TreeView m_TreeView = new TreeView { Width = 220, Height = 200, HideSelection = false };

        /// <summary>Adds a folder, or a document of the given type; documents of other types are left out.</summary>
        public void AddDocument(Document doc, Document.DocumentType type)
        {
            // Folders always pass, so that documents inside them have a node to sit under.
            if (doc.Type != type && doc.Type != Document.DocumentType.Folder)
            {
                return;
            }
            // Only the first parent folder is used. Find searches the whole tree by node name,
            // which is each node's ResourceId. A document whose folder has no node yet is added at
            // the root.
            TreeNode[] parents = doc.ParentFolders.Count > 0 ? m_TreeView.Nodes.Find(doc.ParentFolders[0], true) : new TreeNode[0];
            TreeNodeCollection nodes = parents.Length > 0 ? parents[0].Nodes : m_TreeView.Nodes;
            nodes.Add(new TreeNode(doc.Title) { Name = doc.ResourceId, Tag = doc });
        }
    }

    /// <summary>Runs UI work on the UI thread, whatever thread asks for it.</summary>
    public class ThreadSafeUI
    {
        readonly Control m_Owner;

        public ThreadSafeUI(Control owner)
        {
            m_Owner = owner;
        }

        public void Invoke(Action action)
        {
            // From a worker thread the action is queued with BeginInvoke and runs later, in the
            // order queued; on the UI thread it runs at once.
            if (m_Owner.InvokeRequired)
            {
                m_Owner.BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        public void SetTab(TabControl tabControl, int index)
        {
            Invoke(() => tabControl.SelectedIndex = index);
        }
    }
}
