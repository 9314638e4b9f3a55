/*
 * Connects the Word add-in to the cloud. The constructor stores the host application and registers
 * itself in Globals. On Startup it builds a WordLocalView over DbOperations, hands that view and a
 * GDocsConnector to a COE, starts an UpdateChecker, and shows the pane for the active window.
 * CreateRibbonObjects also publishes the ribbons through Globals.
 */
using System;
using System.Linq;
using CloudOfficeEngine;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;
using RemoteConnector;
using UILibrary;
using Utilities;
using Word = Microsoft.Office.Interop.Word;

namespace OfficeInCloudWord2007
{
    /// <summary>The Word add-in: binds the document view to the cloud and shows a task pane per window.</summary>
    public class ThisAddIn : AddIn
    {
        public Word.Application Application;
        public UpdateChecker m_updateChecker;
        private WordLocalView m_LocalView;

        public ThisAddIn(Word.Application application)
        {
            Application = application;
            Globals.ThisAddIn = this;
            // makePaneVisible uses m_LocalView, which is only set in ThisAddIn_Startup, so the
            // pane must not be requested before the host raises Startup.
            Startup += ThisAddIn_Startup;
        }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            m_LocalView = new WordLocalView(Application, new DbOperations());
            new COE(m_LocalView, new GDocsConnector(Properties.Settings.Default.AppId));
            m_updateChecker = new UpdateChecker(Properties.Settings.Default.UpdateLocation);
            makePaneVisible(Application.ActiveWindow);
        }

        protected override OfficeRibbon[] CreateRibbonObjects()
        {
            OfficeRibbon[] ribbons = { new OfficeInCloudWord2007() };
            Globals.Ribbons = new ThisRibbonCollection(ribbons);
            return ribbons;
        }

        /// <summary>Shows the "Office in Cloud" pane of the window, created on first use.</summary>
        public void makePaneVisible(Word.Window window)
        {
            // Panes are matched by both title and window, so this method gives each window at most
            // one such pane. Calling it again only makes that window's existing pane visible.
            CustomTaskPane pane = CustomTaskPanes.FirstOrDefault(p => p.Title == "Office in Cloud" && p.Window == window)
                ?? CustomTaskPanes.Add(new MyGDocsForm(m_LocalView, m_LocalView.DoGetDocumentsAsync, m_LocalView.DoGetContactsAsync),
                    "Office in Cloud", window);
            pane.Visible = true;
        }
    }

    internal static class Globals
    {
        internal static ThisAddIn ThisAddIn;
        internal static ThisRibbonCollection Ribbons;
    }

    internal sealed partial class ThisRibbonCollection : RibbonReadOnlyCollection
    {
        internal ThisRibbonCollection(OfficeRibbon[] ribbons) : base(ribbons)
        {
        }
    }
}
