// Stand-in for Word's interop assembly (Microsoft.Office.Interop.Word), the host program that loads the
// Word add-in. A document is a plain text file; only the members that the add-in calls are here.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Word
{
    public enum WdAlertLevel { wdAlertsNone = 0, wdAlertsAll = -1 }
    public enum WdSaveOptions { wdDoNotSaveChanges = 0, wdSaveChanges = -1 }
    public enum WdMergeTarget { wdMergeTargetCurrent = 2 }
    public enum WdUseFormattingFrom { wdFormattingFromCurrent = 0 }
    public enum WdSaveFormat { wdFormatDocumentDefault = 16 }
    public enum WdColorIndex { wdNoHighlight = 0, wdYellow = 7 }
    public enum WdSelectionType { wdSelectionIP = 1, wdSelectionNormal = 2 }
    public enum WdCollapseDirection { wdCollapseStart = 1 }

    public class Application
    {
        public Application() { Documents = new Documents(this); }
        public WdAlertLevel DisplayAlerts { get; set; } = WdAlertLevel.wdAlertsAll;
        public Documents Documents { get; }
        public Document ActiveDocument { get; internal set; }
        public Window ActiveWindow => ActiveDocument.ActiveWindow;
        public Selection Selection => ActiveDocument.m_Selection;
        public Options Options { get; } = new Options();
    }

    public class Options
    {
        public bool Overtype { get; set; }
        public bool ReplaceSelection { get; set; } = true;
    }

    public class Window { }

    public class Documents : IEnumerable
    {
        readonly Application m_App;
        internal readonly List<Document> m_List = new List<Document>();
        internal Documents(Application app) { m_App = app; }

        /// <summary>Enumerates a copy, so a loop may close documents.</summary>
        public IEnumerator GetEnumerator() => m_List.ToList().GetEnumerator();

        public Document Add() => Adopt(new Document(m_App, "Document" + (m_List.Count + 1), ""));

        public Document Open(string FileName)
        {
            string full = Document.Full(FileName);
            return Adopt(new Document(m_App, full, File.ReadAllText(full)));
        }

        /// <summary>
        /// Every argument but FileName is ignored, so ReadOnly, the passwords and Visible have no
        /// effect here, unlike in Word.
        /// </summary>
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible,
            ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
            => Open((string)FileName);

        Document Adopt(Document doc)
        {
            m_List.Add(doc);
            m_App.ActiveDocument = doc;
            return doc;
        }
    }

    public class Document
    {
        readonly Application m_App;
        internal string m_Text;
        internal readonly Dictionary<int, WdColorIndex> m_Highlights = new Dictionary<int, WdColorIndex>();
        internal readonly Selection m_Selection;

        internal Document(Application app, string fullName, string text)
        {
            m_App = app;
            FullName = fullName;
            m_Text = text;
            m_Selection = new Selection(this);
        }

        internal static string Full(string path) => System.IO.Path.GetFullPath(path.Replace('\\', '/'));

        public string FullName { get; private set; }
        public string Name => System.IO.Path.GetFileName(FullName);
        public Window ActiveWindow { get; } = new Window();
        public Range Content => new Range(this, 0, m_Text.Length);
        public Hyperlinks Hyperlinks { get; } = new Hyperlinks();

        /// <summary>One range per word, punctuation apart, each with its trailing spaces.</summary>
        public List<Range> Words => Regex.Matches(m_Text, @"\w+\s*|[^\w\s]\s*|\s+").Cast<Match>()
            .Select(m => new Range(this, m.Index, m.Index + m.Length)).ToList();

        public void Save()
        {
            // A document that was never saved under a rooted path is silently left unsaved here,
            // whereas Word asks for a file name.
            if (System.IO.Path.IsPathRooted(FullName))
                File.WriteAllText(FullName, m_Text);
        }

        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
            ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding,
            ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks)
        {
            string name = (string)FileName;
            FullName = Full(System.IO.Path.HasExtension(name) ? name : name + ".docx");
            Save();
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            if (SaveChanges is WdSaveOptions option && option == WdSaveOptions.wdSaveChanges)
                Save();
            m_App.Documents.m_List.Remove(this);
            if (m_App.ActiveDocument == this)
                m_App.ActiveDocument = m_App.Documents.m_List.LastOrDefault();
        }

        public void Activate() { m_App.ActiveDocument = this; }

        /// <summary>Brings the paragraphs of the other file that this document lacks to its end.</summary>
        public void Merge(string FileName, ref object MergeTarget, ref object DetectFormatChanges, ref object UseFormattingFrom, ref object AddToRecentFiles)
        {
            string[] mine = m_Text.Split('\r', '\n');
            foreach (string paragraph in File.ReadAllText(Full(FileName)).Split('\r', '\n'))
                if (paragraph.Length > 0 && !mine.Contains(paragraph))
                    m_Text += (m_Text.Length == 0 || m_Text.EndsWith("\r") ? "" : "\r") + paragraph + "\r";
        }

        internal void Insert(int at, string text)
        {
            m_Text = m_Text.Insert(at, text);
            if (m_Selection.m_Pos >= at)
                m_Selection.m_Pos += text.Length;
        }
    }

    public class Range
    {
        readonly Document m_Doc;
        readonly int m_Start, m_End;
        internal Range(Document doc, int start, int end) { m_Doc = doc; m_Start = start; m_End = end; }

        public string Text => m_Doc.m_Text.Substring(m_Start, m_End - m_Start);

        public WdColorIndex HighlightColorIndex
        {
            // The highlight is stored per start position, so it covers whatever range starts
            // there, and a range starting inside a highlighted one reads no highlight. Word keeps
            // highlighting per character.
            get => m_Doc.m_Highlights.TryGetValue(m_Start, out WdColorIndex color) ? color : WdColorIndex.wdNoHighlight;
            set => m_Doc.m_Highlights[m_Start] = value;
        }

        internal void Insert(string text) => m_Doc.Insert(m_Start, text);
    }

    /// <summary>The insertion point of a document.</summary>
    public class Selection
    {
        readonly Document m_Doc;
        internal int m_Pos;
        internal Selection(Document doc) { m_Doc = doc; }

        /// <summary>
        /// Always an insertion point here, whereas in Word the type follows the current selection,
        /// for example wdSelectionNormal when text is selected.
        /// </summary>
        public WdSelectionType Type => WdSelectionType.wdSelectionIP;
        public Range Range => new Range(m_Doc, m_Pos, m_Pos);
        public void TypeText(string text) => m_Doc.Insert(m_Pos, text);
        public void TypeParagraph() => TypeText("\r");
        /// <summary>
        /// Does nothing here, since this stub's selection is always a single point, whereas in Word
        /// it shrinks a selection to its start or end.
        /// </summary>
        public void Collapse(ref object Direction) { }
    }

    public class Hyperlink { public string Address { get; set; } }

    public class Hyperlinks : List<Hyperlink>
    {
        /// <summary>Links the anchor to the address, which becomes the anchor's text.</summary>
        public Hyperlink _Add(object Anchor, ref object Address, ref object SubAddress)
        {
            ((Range)Anchor).Insert((string)Address);
            Add(new Hyperlink { Address = (string)Address });
            return this[Count - 1];
        }
    }
}
