// Stand-in for Excel's interop assembly (Microsoft.Office.Interop.Excel), the host program that loads the
// Excel add-in. A workbook is a file of cells: its sheet count, then one "sheet<TAB>row<TAB>column<TAB>value"
// line per cell. Only the members that the add-in calls are here.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFileFormat { xlWorkbookNormal = -4143, xlWorkbookDefault = 51 }
    public enum XlSaveAsAccessMode { xlNoChange = 1 }

    public class Application
    {
        public Application() { Workbooks = new Workbooks(this); }
        public bool DisplayAlerts { get; set; } = true;
        public Workbooks Workbooks { get; }
        public Workbook ActiveWorkbook { get; internal set; }

        /// <summary>A1 of the active sheet.</summary>
        public Range ActiveCell => ActiveWorkbook == null ? null : ((Worksheet)ActiveWorkbook.ActiveSheet).Cells[1, 1] as Range;
    }

    public class Workbooks : IEnumerable
    {
        readonly Application m_App;
        internal readonly List<Workbook> m_List = new List<Workbook>();
        internal Workbooks(Application app) { m_App = app; }

        /// <summary>Enumerates a copy, so a loop may close workbooks.</summary>
        public IEnumerator GetEnumerator() => m_List.ToList().GetEnumerator();

        public Workbook Add() => Adopt(new Workbook(m_App, "Book" + (m_List.Count + 1)));

        /// <summary>
        /// Every argument but Filename is ignored, so asking for read-only access or giving a
        /// password has no effect here, unlike in Excel.
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null,
            object Password = null, object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null,
            object Delimiter = null, object Editable = null, object Notify = null, object Converter = null,
            object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            var wb = new Workbook(m_App, Workbook.Full(Filename));
            string[] lines = File.ReadAllLines(wb.FullName);
            for (int i = 1; i < int.Parse(lines[0]); i++)
                wb.Sheets.Add();
            foreach (string[] cell in lines.Skip(1).Select(l => l.Split(new[] { '\t' }, 4)))
                ((Worksheet)wb.Sheets[int.Parse(cell[0])]).m_Cells[(int.Parse(cell[1]), int.Parse(cell[2]))] = cell[3];
            return Adopt(wb);
        }

        Workbook Adopt(Workbook wb)
        {
            m_List.Add(wb);
            m_App.ActiveWorkbook = wb;
            return wb;
        }
    }

    public class Window { public bool Visible { get; set; } = true; }

    public class Workbook
    {
        readonly Application m_App;

        internal Workbook(Application app, string fullName)
        {
            m_App = app;
            FullName = fullName;
            Sheets.Add();
        }

        internal static string Full(string path) => System.IO.Path.GetFullPath(path.Replace('\\', '/'));

        public string FullName { get; private set; }
        public string Name => System.IO.Path.GetFileName(FullName);
        public XlFileFormat FileFormat { get; private set; } = XlFileFormat.xlWorkbookDefault;
        public Sheets Sheets { get; } = new Sheets();
        /// <summary>
        /// Always the first sheet in this stub, whereas in Excel it is whichever sheet is active.
        /// Code that relies on it sees sheet 1 here, whatever else was added.
        /// </summary>
        public object ActiveSheet => Sheets[1];
        public List<Window> Windows { get; } = new List<Window> { new Window() };

        public void Save()
        {
            var lines = new List<string> { Sheets.Count.ToString() };
            for (int s = 1; s <= Sheets.Count; s++)
                lines.AddRange(((Worksheet)Sheets[s]).m_Cells.Where(c => c.Value != null)
                    .Select(c => s + "\t" + c.Key.Item1 + "\t" + c.Key.Item2 + "\t" + c.Value));
            File.WriteAllLines(FullName, lines);
        }

        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
            object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage,
            object TextVisualLayout, object Local)
        {
            string name = (string)Filename;
            FullName = Full(System.IO.Path.HasExtension(name) ? name : name + ".xlsx");
            if (FileFormat is XlFileFormat format)
                this.FileFormat = format;
            Save();
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            if (SaveChanges is bool save && save)
                Save();
            m_App.Workbooks.m_List.Remove(this);
            if (m_App.ActiveWorkbook == this)
                m_App.ActiveWorkbook = m_App.Workbooks.m_List.LastOrDefault();
        }

        public void Activate() { m_App.ActiveWorkbook = this; }
    }

    public class Sheets
    {
        readonly List<Worksheet> m_List = new List<Worksheet>();

        public int Count => m_List.Count;
        public object this[object index] => m_List[(int)index - 1];

        public object Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            var sheet = new Worksheet();
            // Before, Count and Type are ignored, and without After the new sheet goes last. Excel
            // adds Count sheets and, with no position given, places them before the active sheet.
            m_List.Insert(After is Worksheet after ? m_List.IndexOf(after) + 1 : m_List.Count, sheet);
            return sheet;
        }
    }

    public class Worksheet
    {
        internal readonly Dictionary<(int, int), object> m_Cells = new Dictionary<(int, int), object>();
        public Range Cells => new Range(this, 1, 1);

        /// <summary>From A1 to the last row and column that hold a value.</summary>
        public Range UsedRange
        {
            get
            {
                var used = m_Cells.Where(c => c.Value != null).Select(c => c.Key).DefaultIfEmpty((1, 1)).ToList();
                return new Range(this, 1, 1, used.Max(c => c.Item1), used.Max(c => c.Item2));
            }
        }
        public Hyperlinks Hyperlinks { get; } = new Hyperlinks();
    }

    /// <summary>Rows by columns from a top left cell, which holds the value; as a sheet's Cells, indexed by row and column.</summary>
    public class Range
    {
        readonly Worksheet m_Sheet;
        readonly int m_Rows, m_Columns;

        internal Range(Worksheet sheet, int row, int column, int rows = 1, int columns = 1)
        {
            m_Sheet = sheet; Row = row; Column = column; m_Rows = rows; m_Columns = columns;
        }

        public int Row { get; }
        public int Column { get; }
        public Range Cells => this;
        public Range Rows => new Range(m_Sheet, Row, Column, m_Rows, 1);
        public Range Columns => new Range(m_Sheet, Row, Column, 1, m_Columns);
        public int Count => m_Rows * m_Columns;
        /// <summary>
        /// Fixed at true here, whereas in Excel it is false for locked cells on a protected sheet.
        /// </summary>
        public bool AllowEdit => true;
        public Hyperlinks Hyperlinks => m_Sheet.Hyperlinks;

        public object Value2
        {
            get => m_Sheet.m_Cells.TryGetValue((Row, Column), out object value) ? value : null;
            // Setting Value2 on a range of several cells sets only its top left cell here, whereas
            // Excel sets every cell of the range.
            set => m_Sheet.m_Cells[(Row, Column)] = value;
        }

        /// <summary>Gets the cell at row and column; setting it sets that cell's value.</summary>
        public object this[object row, object column]
        {
            get => new Range(m_Sheet, (int)row, (int)column);
            set => ((Range)this[row, column]).Value2 = value is Range range ? range.Value2 : value;
        }
    }

    public class Hyperlink { public string Address { get; set; } }

    public class Hyperlinks : List<Hyperlink>
    {
        /// <summary>Links the anchor to the address; the anchor shows TextToDisplay.</summary>
        public object Add(object Anchor, string Address, object SubAddress, object ScreenTip, object TextToDisplay)
        {
            var range = (Range)Anchor;
            range.Value2 = TextToDisplay as string ?? Address;
            Add(new Hyperlink { Address = Address });
            return this[Count - 1];
        }
    }
}
