/*
 * Drives the Word add-in: ribbon buttons, an update check served by a local HTTP listener, and the
 * pane's document, sharing and contact jobs. Unlike the Excel tests, each test constructs its own
 * Word instance and ThisAddIn over a new document, with its own fresh user, so nothing carries
 * between tests. The pane is reached through the single custom task pane and the ribbon through
 * Globals. CloudText reads back what the service stores, so results can be checked on both sides.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using OfficeInCloudWord2007;
using UILibrary;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

/// <summary>The Word jobs, each with the add-in started over a new document as the host starts it.</summary>
public class WordAddInTests
{
    readonly Word.Application m_App = new Word.Application();
    readonly ThisAddIn m_AddIn;
    readonly string m_User = Env.NewUser();
    /// <summary>
    /// Single also asserts that startup created exactly one task pane.
    /// </summary>
    MyGDocsForm Pane => (MyGDocsForm)m_AddIn.CustomTaskPanes.Single().Control;
    global::OfficeInCloudWord2007.OfficeInCloudWord2007 Ribbon => Globals.Ribbons.OfficeInCloudWord2007;
    string Text => m_App.ActiveDocument.Content.Text;

    /// <summary>
    /// A document is added before OnStartup, so the add-in starts over an open document.
    /// </summary>
    public WordAddInTests()
    {
        Directory.CreateDirectory(Env.Dir);
        m_App.Documents.Add();
        m_AddIn = new ThisAddIn(m_App);
        m_AddIn.OnStartup();
    }

    void LogIn()
    {
        Pane.m_UserName.Text = m_User;
        Pane.Login_Click(null, null);
    }

    /// <summary>Opens a saved document with the given text, logs in and saves it in the cloud.</summary>
    void InCloud(string text)
    {
        // Plain text is written under a .doc name and opened, so the document starts out holding
        // exactly that text.
        string path = Env.NewPath(".doc");
        File.WriteAllText(path, text);
        m_App.Documents.Open(path);
        LogIn();
        Pane.SaveInCloud_Click(null, null);
    }

    /// <summary>
    /// The stored entry is wrapped in a Document so that its content can be downloaded in doc form
    /// and read back as text.
    /// </summary>
    string CloudText() => new StreamReader(Env.Documents(m_User).Download(
        new Google.Documents.Document { AtomEntry = Pane.m_LocalView.m_DocInfo.m_DocEntry }, Google.Documents.Document.DownloadType.doc)).ReadToEnd();

    [Fact]
    public void RibbonLoadShowsPaneAndShowMakesItVisible()
    {
        var pane = m_AddIn.CustomTaskPanes.Single();
        Assert.Equal("Office in Cloud", pane.Title);
        pane.Visible = false;
        // The pane is hidden before each action, so only OnLoad or button1 can have made it
        // visible again.
        Ribbon.OnLoad();
        Assert.True(pane.Visible);
        pane.Visible = false;
        Ribbon.button1.PerformClick();
        Assert.True(m_AddIn.CustomTaskPanes.Single().Visible);
    }

    [Fact]
    public void AboutShowsTitleAndVersion()
    {
        var shown = Env.Answer(Env.Press(DialogResult.OK));
        Ribbon.button2.PerformClick();
        // Line breaks in the dialog text are normalised to \n so that the expected title and
        // version line match.
        Assert.Contains("OfficeInCloudWord2007\nVersion 1.0.0.0", shown.Result.Replace(Environment.NewLine, "\n"));
    }

    [Fact]
    public void CheckForUpdatesTellsOfNewerVersionOnly()
    {
        using (var server = new HttpListener())
        {
            server.Prefixes.Add("http://localhost:8765/");
            server.Start();
            foreach (var (newest, told) in new[] { ("1.2", "Version 1.2 of OfficeInCloudWord2007 is available"), ("1.0.0.0", "1.0.0.0 is up to date") })
            {
                var serving = Task.Run(() =>
                {
                    var context = server.GetContext();
                    Assert.Equal("/OfficeInCloudWord2007", context.Request.Url.AbsolutePath);
                    byte[] body = Encoding.UTF8.GetBytes(newest);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });
                var shown = Env.Answer(Env.Press(DialogResult.OK));
                Ribbon.button3.PerformClick();
                serving.Wait();
                Assert.Contains(told, shown.Result);
            }
        }
    }

    [Fact]
    public void LoginListsFoldersWithTheirDocumentsAndContacts()
    {
        var letter = Env.Documents(m_User).Upload(Env.NewFile(".doc", "letter"), "Letter.doc");
        Env.Documents(m_User).Upload(Env.NewFile(".xls", "1"), "Sheet.xls");
        // The letter's entry is tagged with the new folder, so the letter sits inside Letters.
        // GetNodeCount(true) counts child nodes too: 2 means Letters plus Letter.doc, so Sheet.xls
        // does not appear in the tree.
        Env.AddFolder(m_User, "Letters", letter.ResourceId);
        Env.AddContact(m_User, "Ann");
        LogIn();
        var tree = Pane.m_Tree.m_TreeView;
        Env.Until(() => tree.GetNodeCount(true) == 2 && Pane.ContactListBox.Items.Count == 1);
        Assert.Equal("Letters\\Letter.doc", tree.Nodes.Cast<TreeNode>().Single().Nodes[0].FullPath);
        Assert.Equal("Ann (ann@example.com)", Pane.ContactListBox.Items[0]);
    }

    [Fact]
    public void NeverSavedDocumentIsSavedUnderDocumentPathAndInCloud()
    {
        // The document has never been saved, so saving in the cloud must first save it as
        // Document1.docx under the add-in's document path, then upload the same text.
        m_App.Selection.TypeText("draft");
        LogIn();
        Pane.SaveInCloud_Click(null, null);
        Assert.Equal(Path.Combine(Utilities.Path.documentPath, "Document1.docx"), m_App.ActiveDocument.FullName);
        Assert.Equal("draft", File.ReadAllText(m_App.ActiveDocument.FullName));
        Assert.Equal("draft", CloudText());
    }

    [Fact]
    public void UpdateSendsCurrentText()
    {
        InCloud("first");
        // The selection stays at the start of the opened document, so the typed text is inserted
        // before "first".
        m_App.Selection.TypeText("second ");
        Pane.Update_Click(null, null);
        Assert.Equal("second first", CloudText());
    }

    [Fact]
    public void ConflictingUpdateIsMergedIntoDocument()
    {
        InCloud("base");
        // The server holds base and theirs as two paragraphs while the client adds mine before
        // base. Answering Yes merges them into mine, base, theirs, and the merged text is also
        // sent to the cloud.
        Env.ChangeInCloud(m_User, Pane.m_LocalView.m_DocInfo.m_RemoteId, Env.NewFile(".doc", "base\rtheirs"));
        m_App.Selection.TypeText("mine\r");
        var asked = Env.Answer(Env.Press(DialogResult.Yes));
        Pane.Update_Click(null, null);
        Assert.Contains("changed in the cloud", asked.Result);
        Assert.Equal("mine\rbase\rtheirs\r", Text);
        Assert.Equal(Text, CloudText());
    }

    [Fact]
    public void CloudDocumentOpensToDocxPath()
    {
        InCloud("cloud");
        Env.Until(() => Pane.m_Tree.m_TreeView.Nodes.Count == 1);
        Pane.m_Tree.m_TreeView.SelectedNode = Pane.m_Tree.m_TreeView.Nodes[0];
        string path = Env.NewPath(".docx");
        var dialog = Env.Answer(Env.SaveAs(path));
        Pane.Open_Click(null, null);
        dialog.Wait();
        Assert.Equal(path, m_App.ActiveDocument.FullName);
        Assert.Equal("cloud", Text);
        // Exactly one file with the chosen name or a name starting with it exists, so opening made
        // no extra copy beside it.
        Assert.Single(Directory.GetFiles(Env.Dir, Path.GetFileName(path) + "*"));
    }

    [Fact]
    public void ShareThenAccessListAndInviteLink()
    {
        Env.AddContact(m_User, "Bob");
        InCloud("x");
        Env.Until(() => Pane.ContactListBox.Items.Count == 1);
        Pane.ContactListBox.SetItemChecked(0, true);
        // Edit permission is ticked, so Bob is expected in the access list as a writer, not a
        // reader.
        Pane.m_EditPermission.Checked = true;
        Pane.ShareButton_Click(null, null);
        // The access list is read only on click, so the click is repeated on each poll until the
        // share appears.
        Env.Until(() => { Pane.AccessList_Click(null, null); return Pane.m_AclListBox.Items.Count == 1; });
        Assert.Equal("bob@example.com (writer)", Pane.m_AclListBox.Items[0]);
        Assert.Equal(Pane.m_LocalView.m_DocInfo.m_DocEntry.AlternateUri.Content, Pane.m_InviteUri.Text);
    }

    [Fact]
    public void AddContact()
    {
        LogIn();
        Pane.m_ContactName.Text = "Carl";
        Pane.m_ContactEmail.Text = "carl@example.com";
        Pane.AddContact_Click(null, null);
        Env.Until(() => Pane.ContactListBox.Items.Count == 1);
        Assert.Equal("Carl (carl@example.com)", Pane.ContactListBox.Items[0]);
    }

    [Fact]
    public void ContactIsInsertedAsSearchResult()
    {
        Env.AddContact(m_User, "Ann");
        LogIn();
        Env.Until(() => Pane.ContactListBox.Items.Count == 1);
        Pane.ContactListBox.SelectedIndex = 0;
        Pane.InsertResult_Click(null, null);
        // The inserted result puts the description label and the e-mail address on separate
        // paragraphs, and ends with a profile line whose mailto link is the document's only
        // hyperlink.
        Assert.Equal("Title: Ann\rDescription: \rann@example.com\rPublic profile: mailto:ann@example.com", Text);
        Assert.Equal("mailto:ann@example.com", m_App.ActiveDocument.Hyperlinks.Single().Address);
    }

    [Fact]
    public void ContactsNamedInTextAreHighlighted()
    {
        // The match ignores case: "ann lee" is highlighted for the contact Ann Lee, as the words
        // "ann " and "lee" (Word keeps the trailing space). Eve is not a contact, and Bob does not
        // appear in the text.
        Env.AddContact(m_User, "Ann Lee");
        Env.AddContact(m_User, "Bob");
        m_App.Selection.TypeText("Meet ann lee, then Eve.");
        LogIn();
        Env.Until(() => Pane.ContactListBox.Items.Count == 2);
        Pane.Highlight_Click(null, null);
        var highlighted = m_App.ActiveDocument.Words.Where(w => w.HighlightColorIndex == Word.WdColorIndex.wdYellow).Select(w => w.Text);
        Assert.Equal(new[] { "ann ", "lee" }, highlighted);
    }
}
