/*
 * Starts the Excel add-in. On startup it builds the workbook view with its local copy store, hands
 * the view and a Google Documents connector to COE, and shows a pane built on that same view.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using CloudOfficeEngine;
using MyGDocsAddIn.Proxy;
using RemoteConnector;
using UILibrary;
using Utilities;
using Excel = Microsoft.Office.Interop.Excel;

namespace MyGDocsAddIn
{
    /// <summary>The Excel add-in: binds the workbook view to the cloud and shows the task pane.</summary>
    public class ThisAddIn : Microsoft.Office.Tools.AddIn
    {
        public Excel.Application Application;
        public MyGDocsForm m_MyGDocsForm;

        public ThisAddIn(Excel.Application application)
        {
            Application = application;
            // This is set before startup so that other code can reach the add-in through
            // Globals.ThisAddIn.
            Globals.ThisAddIn = this;
            Startup += ThisAddIn_Startup;
        }

        /// <summary>Also lets another process drive the pane through UIProxy at tcp://localhost:9999/UIProxy.</summary>
        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            ExcelLocalView view = new ExcelLocalView(Application, new DbOperations());
            new COE(view, new GDocsConnector("MyGDocsAddIn"));
            // The pane and COE share one view object, so jobs the pane asks for reach the
            // connector that COE subscribed.
            m_MyGDocsForm = new MyGDocsForm(view, view.DoGetDocumentsAsync, view.DoGetContactsAsync);
            CustomTaskPanes.Add(m_MyGDocsForm, "Office in Cloud").Visible = true;
            ChannelServices.RegisterChannel(new TcpChannel(9999), false);
            RemotingServices.Marshal(UIProxy.Instance, "UIProxy");
        }
    }

    internal static class Globals
    {
        internal static ThisAddIn ThisAddIn;
    }
}
