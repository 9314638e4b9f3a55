/*
 * Ribbon handlers for the Word add-in: loading the ribbon shows the cloud task panes, and the
 * buttons open the about dialog, make the pane visible for Word's active window, or start an
 * update check through the add-in's shared update checker.
 */
using System;
using System.Windows.Forms;
using Word = Microsoft.Office.Interop.Word;
using Office = Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;

using Utilities;

namespace OfficeInCloudWord2007
{
    public partial class OfficeInCloudWord2007
    {
        /// <summary>
        /// Shows every task pane titled exactly "Office in Cloud"; the comparison is
        /// case-sensitive.
        /// </summary>
        private void OfficeInCloudWord2007_Load(object sender, RibbonUIEventArgs e)
        {
            foreach (Microsoft.Office.Tools.CustomTaskPane taskPane  in Globals.ThisAddIn.CustomTaskPanes)
            {
                if (taskPane.Title == "Office in Cloud")
                {
                    taskPane.Visible = true;
                }
            }
        }

        private void button2_Click(object sender, RibbonControlEventArgs e)
        {            
            UILibrary.AboutBox HelpWindow = new UILibrary.AboutBox(System.Reflection.Assembly.GetExecutingAssembly());            
            HelpWindow.ShowDialog();
            // A form shown with ShowDialog is not disposed when it closes, so it is released here
            // once the modal dialog returns.
            HelpWindow.Dispose();
        }

        public void button1_Click(object sender, RibbonControlEventArgs e)
        {
            

 	        Globals.ThisAddIn.makePaneVisible(Globals.ThisAddIn.Application.ActiveWindow);

        }

        private void checkForUpdates_Click(object sender, RibbonControlEventArgs e)
        {
            // The update name comes from the resources and the current version from the running
            // assembly's Version, both passed as strings.
            Globals.ThisAddIn.m_updateChecker.checkForUpdates(Properties.Resources.AppUpdateName, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
        }
    }
}
