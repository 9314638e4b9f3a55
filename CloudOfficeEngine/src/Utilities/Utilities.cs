/*
 * Holds helpers shared by the hosts. Two runners do a handler's work on a thread-pool thread and
 * log any failure instead of throwing. The rest cover stream copying, error tracing, a local file
 * mapping document paths to remote ids, and an update check. The runners call notify and done on
 * the pool thread, so callers that touch controls must marshal to the UI thread themselves.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using DataType;

namespace Utilities
{
    public delegate void NotifyDelegate<T>(T item);

    /// <summary>Runs a feed handler off the UI thread, then notifies each entry of the feed and calls done.</summary>
    public class DoIterationASync<T>
    {
        readonly EventHandler<FeedWrapper<T>> m_Handler;
        readonly NotifyDelegate<T> m_Notify;
        readonly Action m_Done;

        public DoIterationASync(EventHandler<FeedWrapper<T>> handler, NotifyDelegate<T> notify, Action done)
        {
            m_Handler = handler;
            m_Notify = notify;
            m_Done = done;
        }

        public void StartAction()
        {
            // On a thread-pool thread the handler fills a fresh wrapper, each entry is passed to
            // notify, and then done runs. If any step throws, the exception is traced and done is
            // skipped, but entries already notified stay delivered.
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    FeedWrapper<T> feed = new FeedWrapper<T>();
                    m_Handler(this, feed);
                    foreach (T entry in feed.m_Feed.Entries)
                    {
                        m_Notify(entry);
                    }
                    m_Done();
                }
                catch (Exception e)
                {
                    TraceWrapper.LogException("DoIterationASync error: " + e.Message, e);
                }
            });
        }
    }

    /// <summary>Runs a handler on info off the UI thread, then calls done.</summary>
    public class DoOperationASync<T>
    {
        readonly EventHandler<T> m_Handler;
        readonly T m_Info;
        readonly Action m_Done;

        public DoOperationASync(EventHandler<T> handler, T info, Action done)
        {
            m_Handler = handler;
            m_Info = info;
            m_Done = done;
        }

        public void StartAction()
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    // When the handler or done throws, the error is only traced, and the caller is
                    // not told.
                    m_Handler(this, m_Info);
                    m_Done();
                }
                catch (Exception e)
                {
                    TraceWrapper.LogException("DoOperationASync error: " + e.Message, e);
                }
            });
        }
    }

    public static class CommonOperations
    {
        /// <summary>Copies content into target and closes target.</summary>
        public static void DoSaveContent(Stream target, Stream content)
        {
            using (target)
            {
                // Copies from the content's current position and leaves the content stream open.
                content.CopyTo(target);
            }
        }
    }

    public static class Path
    {
        /// <summary>Where a document that was never saved is saved.</summary>
        public static string documentPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
    }

    public static class TraceWrapper
    {
        public static void LogException(string message, Exception e)
        {
            Trace.TraceError(message + Environment.NewLine + e);
        }
    }

    /// <summary>Which remote copy each local document has, kept in a file of "path TAB remote id" lines.</summary>
    public class DbOperations
    {
        readonly string m_File = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "OfficeInCloud", "localcopies.txt");

        Dictionary<string, string> Load()
        {
            // Each line splits at tabs into path and id. ToDictionary would throw on a repeated
            // path, which cannot occur in files this class writes, since it always saves a
            // dictionary.
            return File.Exists(m_File)
                ? File.ReadAllLines(m_File).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1])
                : new Dictionary<string, string>();
        }

        public void DoRegisterLocalCopy(DocumentInfo info)
        {
            Dictionary<string, string> copies = Load();
            // Registering a path again replaces its id; the whole file is read and rewritten each
            // time.
            copies[info.m_FullName] = info.m_RemoteId;
            // Creates the OfficeInCloud folder under application data on first use.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(m_File));
            File.WriteAllLines(m_File, copies.Select(p => p.Key + "\t" + p.Value));
        }

        /// <summary>Sets info.m_RemoteId, null when the path is not registered.</summary>
        public void DoLookupRemoteCopy(DocumentInfo info)
        {
            string id;
            Load().TryGetValue(info.m_FullName, out id);
            info.m_RemoteId = id;
        }
    }

    /// <summary>Reads the newest version of an application from the file updateLocation + appName.</summary>
    public class UpdateChecker
    {
        readonly string m_UpdateLocation;

        public UpdateChecker(string updateLocation)
        {
            m_UpdateLocation = updateLocation;
        }

        public void checkForUpdates(string appName, string version)
        {
            string message;
            try
            {
                // The address is plain concatenation, so the location must end where the name can
                // follow, for example with a slash.
                Version newest = new Version(new WebClient().DownloadString(m_UpdateLocation + appName).Trim());
                // The values are compared as versions, not as text, so a newest of 1.10 beats an
                // installed 1.9.
                message = newest > new Version(version)
                    ? "Version " + newest + " of " + appName + " is available. You have version " + version + "."
                    : appName + " " + version + " is up to date.";
            }
            catch (Exception e)
            {
                TraceWrapper.LogException("checkForUpdates error: " + e.Message, e);
                message = "Could not check for updates: " + e.Message;
            }
            MessageBox.Show(message, appName);
        }
    }
}
