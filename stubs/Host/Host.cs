// Stand-in for the host program (Word or Excel) that loads an add-in: `Host word [file]` or `Host excel [file]`
// opens the file (a new document or workbook without one) in the stand-in application, creates the add-in's
// ThisAddIn and starts it, then shows one window with its ribbon buttons and its task panes.
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;

static class Host
{
    [STAThread]
    static void Main(string[] args)
    {
        AddIn addIn;
        if (args.Length > 0 && args[0] == "word")
        {
            var word = new Microsoft.Office.Interop.Word.Application();
            if (args.Length > 1) word.Documents.Open(args[1]); else word.Documents.Add();
            addIn = new OfficeInCloudWord2007.ThisAddIn(word);
        }
        else if (args.Length > 0 && args[0] == "excel")
        {
            var excel = new Microsoft.Office.Interop.Excel.Application();
            if (args.Length > 1) excel.Workbooks.Open(args[1]); else excel.Workbooks.Add();
            addIn = new MyGDocsAddIn.ThisAddIn(excel);
        }
        else
        {
            Console.Error.WriteLine("usage: Host word|excel [file]");
            return;
        }
        addIn.OnStartup();

        var window = new Form { Text = args[0] + (args.Length > 1 ? " - " + args[1] : ""), Width = 900, Height = 650 };
        foreach (CustomTaskPane pane in addIn.CustomTaskPanes)
        {
            pane.Control.Dock = DockStyle.Right;
            window.Controls.Add(pane.Control);
        }
        var ribbon = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
        window.Controls.Add(ribbon);
        foreach (OfficeRibbon officeRibbon in addIn.Ribbons)
        {
            foreach (RibbonTab tab in officeRibbon.Tabs)
                foreach (RibbonGroup group in tab.Groups)
                    foreach (RibbonButton button in group.Items)
                    {
                        var shown = new Button { Text = button.Label, Image = button.ShowImage ? button.Image : null, AutoSize = true,
                            TextImageRelation = TextImageRelation.ImageAboveText };
                        shown.Click += (s, e) => button.PerformClick();
                        ribbon.Controls.Add(shown);
                    }
            window.Shown += (s, e) => officeRibbon.OnLoad();
        }
        Application.Run(window);
    }
}
