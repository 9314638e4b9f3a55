using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Google.Contacts;
using Google.Documents;
using Google.GData.Client;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The service's folder and the temp files of the tests, other clients of the service, and the user's answers to dialogs.</summary>
static class Env
{
    public static readonly string Dir = Path.Combine(Path.GetTempPath(), "oic-tests-" + Guid.NewGuid().ToString("N"));

    static Env()
    {
        Directory.CreateDirectory(Dir);
        Environment.SetEnvironmentVariable("GDATA_SERVICE_DIR", Path.Combine(Dir, "service"));
    }

    public static string NewUser() => Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";

    public static string NewPath(string extension) => Path.Combine(Dir, Guid.NewGuid().ToString("N").Substring(0, 8) + extension);

    public static string NewFile(string extension, string text)
    {
        string path = NewPath(extension);
        File.WriteAllText(path, text);
        return path;
    }

    public static DocumentsRequest Documents(string user) => new DocumentsRequest(new RequestSettings("tests", user, "secret"));

    public static void AddContact(string user, string name) =>
        new ContactsRequest(new RequestSettings("tests", user, "secret")).Insert(new Contact { Title = name, Email = name.ToLower() + "@example.com" });

    /// <summary>Puts a folder of the user, holding the documents, into the service, as its own site would.</summary>
    public static void AddFolder(string user, string title, params string[] documents)
    {
        string id = Guid.NewGuid().ToString("N"), docs = Path.Combine(Dir, "service", "docs");
        Directory.CreateDirectory(Path.Combine(docs, id));
        File.WriteAllLines(Path.Combine(docs, id, "entry"), new[] { "title=" + title, "type=Folder", "owner=" + user, "etag=1" });
        foreach (string document in documents)
            File.AppendAllLines(Path.Combine(docs, document, "entry"), new[] { "folder=" + id });
    }

    /// <summary>Another client replaces the document's content in the service.</summary>
    public static void ChangeInCloud(string user, string id, string file)
    {
        using (var content = File.OpenRead(file))
            Documents(user).Update(Documents(user).Get(id), content);
    }

    public static void Until(Func<bool> done)
    {
        for (int i = 0; i < 200 && !done(); i++)
            Thread.Sleep(50);
        Assert.True(done());
    }

    static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

    /// <summary>Answers the next dialog shown, on its own thread; the task gives the dialog's texts.</summary>
    public static Task<string> Answer(Action<Form> answer) => Task.Run(() =>
    {
        for (int i = 0; i < 400; i++, Thread.Sleep(50))
        {
            Form form;
            try { form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.IsHandleCreated); }
            catch (InvalidOperationException) { continue; }
            if (form == null)
                continue;
            string text = null;
            form.Invoke((Action)(() =>
            {
                text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form)
                    + "\n" + string.Join("\n", All(form).Select(c => c.Text));
                try { answer(form); }
                catch { form.DialogResult = DialogResult.Cancel; throw; }
            }));
            return text;
        }
        throw new TimeoutException("No dialog was shown");
    });

    public static Action<Form> Press(DialogResult result) => form => form.DialogResult = result;

    /// <summary>Types the path into a save dialog and presses Save.</summary>
    public static Action<Form> SaveAs(string path) => form =>
    {
        All(form).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
        All(form).OfType<Button>().First(b => b.Text.Contains("Save")).PerformClick();
    };
}

/// <summary>Runs the tests of a class in the order of their names.</summary>
public class ByName : ITestCaseOrderer
{
    public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase => testCases.OrderBy(t => t.TestMethod.Method.Name);
}
