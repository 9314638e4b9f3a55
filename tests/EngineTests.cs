/*
 * Exercises the engine through an Excel view whose events a COE instance joins to a GDocs
 * connector. Each test builds a fresh workbook and view with Bind, usually under a new user, then
 * runs the sign-in, save, update, lookup or share jobs. It checks the view's document info or the
 * feeds the service returns.
 */
using System.Linq;
using CloudOfficeEngine;
using DataType;
using Google.Documents;
using Google.GData.Client;
using MyGDocsAddIn;
using RemoteConnector;
using Utilities;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

/// <summary>The rules that the jobs rest on, through the connector as COE joins it to a view's events.</summary>
public class EngineTests
{
    /// <summary>
    /// The workbook is saved to a fresh temp path first, so the view starts with a file on disk.
    /// The COE object is not kept: only its constructor's effect on the view is used. A null user
    /// skips login, for tests that sign in themselves.
    /// </summary>
    static ExcelLocalView Bind(string user)
    {
        var app = new Excel.Application();
        object m = System.Type.Missing;
        app.Workbooks.Add().SaveAs(Env.NewPath(".xlsx"), m, m, m, m, m, Excel.XlSaveAsAccessMode.xlNoChange, m, m, m, m, m);
        var view = new ExcelLocalView(app, new DbOperations());
        new COE(view, new GDocsConnector("tests"));
        if (user != null)
            view.DoLogin(new Credentials(user, "secret"));
        return view;
    }

    [Fact]
    public void SignInWithoutUserNameIsRefused()
    {
        var view = Bind(null);
        Assert.Throws<InvalidCredentialsException>(() => view.DoLogin(new Credentials("", "secret")));
        Assert.False(view.IsLoggedIn());
    }

    [Fact]
    public void UpdateOfStaleEntryIsRefused()
    {
        var view = Bind(Env.NewUser());
        view.DoSaveDocumentInCloud();
        // The entry from before the update is kept, then put back, so the second update sends an
        // out-of-date entry and the service refuses it.
        var stale = view.m_DocInfo.m_DocEntry;
        view.DoUpdateDocument();
        view.m_DocInfo.m_DocEntry = stale;
        Assert.Throws<GDataRequestException>(() => view.DoUpdateDocument());
    }

    [Fact]
    public void LookupOfUnregisteredPathLeavesRemoteIdNull()
    {
        // The remote id is preset so that the test shows the lookup clears it rather than merely
        // leaving it unset.
        var info = new DocumentInfo(Env.NewPath(".xlsx"), "never.xlsx") { m_RemoteId = "stale" };
        Bind(Env.NewUser()).DoLookupRemoteCopy(info);
        Assert.Null(info.m_RemoteId);
        Assert.Null(info.m_DocEntry);
    }

    [Fact]
    public void DocumentSharedWithAnotherUserIsListedForThatUser()
    {
        string other = Env.NewUser();
        var owner = Bind(Env.NewUser());
        owner.DoSaveDocumentInCloud();
        owner.DoShareDocumentsAsync(new[] { "Other (" + other + ")" }, LocalView.ILocalView.Permission.Read);
        var feed = new FeedWrapper<Document>();
        // Sharing is asynchronous, so the other user's view is rebuilt and its feed re-read on
        // every poll, up to 200 tries 50 ms apart.
        Env.Until(() => { Bind(other).DoGetDocuments(feed); return feed.m_Feed.Entries.Count() == 1; });
        Assert.Equal(owner.m_DocInfo.m_RemoteId, feed.m_Feed.Entries.Single().ResourceId);
        // A third, unrelated user reuses the same wrapper; an empty feed shows the share reached
        // only the named user.
        Bind(Env.NewUser()).DoGetDocuments(feed);
        Assert.Empty(feed.m_Feed.Entries);
    }
}
