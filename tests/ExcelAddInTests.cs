/*
 * Drives the Excel add-in end to end, from the pane and through a UIProxy that acts as another
 * client. ExcelHost starts one Excel instance with the add-in, and every test in the class shares
 * it, so pane and login state carry from test to test. ByName runs the tests in name order, which
 * puts the A_ test first, while no one is logged in yet. Most other tests start with InCloud under
 * a new user. Env supplies users, temp files, service-side changes and answers to the dialogs the
 * add-in raises.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DataType;
using MyGDocsAddIn;
using MyGDocsAddIn.Proxy;
using UILibrary;
using Utilities;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

/// <summary>Excel with the add-in started once, as the host starts it.</summary>
public class ExcelHost
{
    public readonly Excel.Application App = new Excel.Application();

    /// <summary>
    /// Env.Dir is created here too, before any workbook is saved into it. A workbook is added
    /// before OnStartup, so the add-in starts over an open workbook.
    /// </summary>
    public ExcelHost()
    {
        Directory.CreateDirectory(Env.Dir);
        App.Workbooks.Add();
        new ThisAddIn(App).OnStartup();
    }
}

/// <summary>The Excel jobs, from the pane and from another client through UIProxy.</summary>
[TestCaseOrderer("ByName", "Tests")]
public class ExcelAddInTests : IClassFixture<ExcelHost>
{
    readonly Excel.Application m_App;
    /// <summary>
    /// The tests check that this is a transparent remoting proxy that returns the same pane, so
    /// calls through it cross the remoting boundary as an outside client's would.
    /// </summary>
    readonly UIProxy m_Proxy = UIProxy.GetRemoteInstance();
    MyGDocsForm Pane => Globals.ThisAddIn.m_MyGDocsForm;

    public ExcelAddInTests(ExcelHost host) { m_App = host.App; }

    /// <summary>
    /// Row and column are 1-based on the workbook's active sheet: Cell(wb, 20 + 2, 41) is AO22.
    /// </summary>
    static Excel.Range Cell(Excel.Workbook wb, int row, int column) => (Excel.Range)((Excel.Worksheet)wb.ActiveSheet).Cells[row, column];

    /// <summary>Opens a saved workbook with the given A1, logs in as a new user and saves it in the cloud.</summary>
    Excel.Workbook InCloud(string user, string a1)
    {
        object m = System.Type.Missing;
        m_App.Workbooks.Add().SaveAs(Env.NewPath(".xlsx"), m, m, m, m, m, Excel.XlSaveAsAccessMode.xlNoChange, m, m, m, m, m);
        Cell(m_App.ActiveWorkbook, 1, 1).Value2 = a1;
        // The pane's user box is filled as well, so that later pane-driven logins such as
        // DoUILogin and Login_Click act for this user.
        Pane.m_UserName.Text = user;
        m_Proxy.DoLogin(user, "secret");
        m_Proxy.DoUploadDocument();
        return m_App.ActiveWorkbook;
    }

    /// <summary>
    /// By name order this test runs first, before any login on the shared add-in. An action then
    /// must switch the pane back to tab 0. DoUILogin with the empty user box fails, and its message
    /// box is answered with OK.
    /// </summary>
    [Fact]
    public void A_ActionBeforeLoginGoesToLoginTab_AndRefusedLoginIsShown()
    {
        m_Proxy.SetTab(1);
        Pane.SaveInCloud_Click(null, null);
        Assert.Equal(0, Pane.MyGDocsTabControl.SelectedIndex);
        // The dialog blocks the call that shows it, so the answering task is started before the
        // call.
        var shown = Env.Answer(Env.Press(DialogResult.OK));
        m_Proxy.DoUILogin();
        Assert.Contains("Login failed", shown.Result);
        Assert.False(Pane.m_LocalView.IsLoggedIn());
    }

    [Fact]
    public void StartShowsPaneAndServesUIProxy()
    {
        var pane = Globals.ThisAddIn.CustomTaskPanes.Single();
        Assert.Equal("Office in Cloud", pane.Title);
        Assert.True(pane.Visible);
        Assert.Same(Pane, pane.Control);
        Assert.True(System.Runtime.Remoting.RemotingServices.IsTransparentProxy(m_Proxy));
        Assert.Same(Pane, m_Proxy.GetUIAccessPoint());
    }

    [Fact]
    public void LoginListsDocumentsFoldersAndContacts()
    {
        string user = Env.NewUser();
        InCloud(user, "x");
        Env.AddFolder(user, "Reports");
        Env.Documents(user).Upload(Env.NewFile(".doc", "letter"), "Letter.doc");
        Env.AddContact(user, "Ann");
        m_Proxy.DoUILogin();
        // Listing fills the tree and the contact list asynchronously, so the test polls before
        // counting. The three documents are the uploaded workbook, Letter.doc and the Reports
        // folder.
        Env.Until(() => m_Proxy.TreeNodesCount() == 2 && m_Proxy.ContactItemsCount() == 1);
        Assert.Equal(3, m_Proxy.GetDocumentsCount());
        Assert.Equal(1, m_Proxy.GetContactsCount());
        Assert.Equal("Ann (ann@example.com)", Pane.ContactListBox.Items[0]);
    }

    [Fact]
    public void SaveInCloudRegistersLocalCopy()
    {
        string user = Env.NewUser();
        var wb = InCloud(user, "x");
        var info = new DocumentInfo(wb.FullName, wb.Name);
        // A fresh DbOperations finds the registration from the workbook's full path alone, so the
        // record does not live only in the view.
        new DbOperations().DoLookupRemoteCopy(info);
        Assert.Equal(Env.Documents(user).GetDocuments().Entries.Single().ResourceId, info.m_RemoteId);
    }

    [Fact]
    public void UpdateOfReopenedWorkbookFindsItsRemoteCopy()
    {
        var wb = InCloud(Env.NewUser(), "v1");
        string path = wb.FullName;
        Cell(wb, 1, 1).Value2 = "v2";
        // Close(true) saves v2, and the reopened workbook is then edited to v3 without saving. The
        // downloaded copy reads v3, so an update from the pane sends the workbook's current
        // contents, and it still finds the remote copy after the reopen.
        wb.Close(true, null, null);
        Cell(m_App.Workbooks.Open(path), 1, 1).Value2 = "v3";
        Pane.Update_Click(null, null);
        string copy = Env.NewPath(".xls");
        m_Proxy.DoDownloadDocument(copy);
        Assert.Equal("v3", Cell(m_App.Workbooks.Open(copy), 1, 1).Value2);
        Cell(m_App.Workbooks.Open(path), 1, 1).Value2 = "v4";
        m_Proxy.DoUpdateDocument();
        m_Proxy.DoDownloadDocument(copy);
        Assert.Equal("v4", Cell(m_App.Workbooks.Open(copy), 1, 1).Value2);
    }

    [Fact]
    public void ConflictingUpdateIsMergedWithServerOrClientWinning()
    {
        string user = Env.NewUser();
        var wb = InCloud(user, "base");
        // First pass: the other client sets A1 to server, A2 and AO22, and the client sets A1 to
        // client and A3. Answering No keeps A1 from the server. The second pass uses rows 4 and
        // 24, so the first pass's cells stay put, and Yes keeps the client's A1. Every pass
        // expects both sides' one-sided cells to survive the merge.
        foreach (var (answer, a1, row) in new[] { (DialogResult.No, "server", 2), (DialogResult.Yes, "client", 4) })
        {
            string other = Env.NewPath(".xlsx");
            File.Copy(wb.FullName, other);
            // The other client's edit is made in a separate Excel instance and pushed to the
            // service with ChangeInCloud, so the add-in's workbook sees it only through the update
            // conflict.
            var theirs = new Excel.Application().Workbooks.Open(other);
            Cell(theirs, 1, 1).Value2 = "server";
            Cell(theirs, row, 1).Value2 = "server only";
            Cell(theirs, 20 + row, 41).Value2 = "server far";
            theirs.Save();
            Env.ChangeInCloud(user, Pane.m_LocalView.m_DocInfo.m_RemoteId, other);
            Cell(wb, 1, 1).Value2 = "client";
            Cell(wb, 3, 1).Value2 = "client only";
            var asked = Env.Answer(Env.Press(answer));
            Pane.Update_Click(null, null);
            Assert.Contains("changed in the cloud", asked.Result);
            Assert.Equal(new object[] { a1, "server only", "client only", "server far" },
                new[] { (1, 1), (row, 1), (3, 1), (20 + row, 41) }.Select(c => Cell(wb, c.Item1, c.Item2).Value2));
        }
    }

    [Fact]
    public void CloudDocumentOpensToXlsxPath()
    {
        InCloud(Env.NewUser(), "cloud");
        Pane.Login_Click(null, null);
        Env.Until(() => m_Proxy.TreeNodesCount() == 1);
        Pane.m_Tree.m_TreeView.SelectedNode = Pane.m_Tree.m_TreeView.Nodes[0];
        string path = Env.NewPath(".xlsx");
        // The save dialog is answered on its own thread with the chosen path; waiting on the task
        // surfaces any failure to find its controls.
        var dialog = Env.Answer(Env.SaveAs(path));
        Pane.Open_Click(null, null);
        dialog.Wait();
        Assert.Equal(path, m_App.ActiveWorkbook.FullName);
        Assert.Equal("cloud", Cell(m_App.ActiveWorkbook, 1, 1).Value2);
    }

    [Fact]
    public void ShareWithCheckedContactsThenAccessListAndInviteLink()
    {
        string user = Env.NewUser();
        Env.AddContact(user, "Bob");
        Env.AddContact(user, "Eve");
        InCloud(user, "x");
        Pane.Login_Click(null, null);
        Env.Until(() => m_Proxy.ContactItemsCount() == 2);
        // Items are matched by their shown text, "Name (email)".
        m_Proxy.CheckItem(new[] { "Bob (bob@example.com)" }, true);
        m_Proxy.ShareDoc();
        // Sharing completes asynchronously, so the ACL is polled until it holds one entry.
        Env.Until(() => m_Proxy.GetCurrentDocumentAcl().Length == 1);
        Assert.Equal("bob@example.com", m_Proxy.GetCurrentDocumentAcl()[0]);
        Pane.AccessList_Click(null, null);
        Assert.Equal("bob@example.com (reader)", Pane.m_AclListBox.Items[0]);
        // The invite box shows the document entry's alternate link.
        Assert.Equal(Pane.m_LocalView.m_DocInfo.m_DocEntry.AlternateUri.Content, Pane.m_InviteUri.Text);
    }

    [Fact]
    public void AddContact()
    {
        m_Proxy.DoLogin(Env.NewUser(), "secret");
        Pane.m_ContactName.Text = "Carl";
        Pane.m_ContactEmail.Text = "carl@example.com";
        Pane.AddContact_Click(null, null);
        // The contact list refreshes asynchronously; a fresh user has no other contacts, so one
        // item means Carl arrived.
        Env.Until(() => m_Proxy.ContactItemsCount() == 1);
        Assert.Equal(1, m_Proxy.GetContactsCount());
    }

    [Fact]
    public void ContactIsInsertedAsSearchResult()
    {
        string user = Env.NewUser();
        Env.AddContact(user, "Ann");
        var wb = InCloud(user, "");
        Pane.Login_Click(null, null);
        Env.Until(() => m_Proxy.ContactItemsCount() == 1);
        Pane.ContactListBox.SelectedIndex = 0;
        Pane.InsertResult_Click(null, null);
        // The result fills column A, rows 1 to 3, and the mailto line becomes the sheet's only
        // hyperlink.
        Assert.Equal(new object[] { "Title: Ann", "Description: ann@example.com", "mailto:ann@example.com" }, new[] { 1, 2, 3 }.Select(r => Cell(wb, r, 1).Value2));
        Assert.Equal("mailto:ann@example.com", ((Excel.Worksheet)wb.ActiveSheet).Hyperlinks.Single().Address);
    }
}
