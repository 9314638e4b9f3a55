// Stand-in for the Google Data .NET client (Google.GData.*, Google.Documents, Google.Contacts) and the
// service behind it. The service is a folder on this machine, named by the environment variable
// GDATA_SERVICE_DIR (default: GDataService under the user's application data):
//   docs/<id>/entry    key=value lines: title, type, owner, etag, folder, acl:<email>=<role>
//   docs/<id>/content  the document's bytes
//   contacts/<user>    one "name<TAB>email" line per contact of that user
// Signing in is a plain stand-in: any user name but an empty one is accepted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Google.Contacts;
using Google.Documents;
using Google.GData.AccessControl;
using Google.GData.Documents;

namespace Google.GData.Client
{
    public class AtomTextConstruct { public string Text { get; set; } }

    public class AtomUri
    {
        public AtomUri(string content) { Content = content; }
        public string Content { get; }
    }

    public class AtomEntry
    {
        public AtomTextConstruct Title { get; } = new AtomTextConstruct();
        public string Etag { get; set; }
        public AtomUri AlternateUri { get; set; }
    }

    public class AtomFeed { public List<AtomEntry> Entries { get; } = new List<AtomEntry>(); }

    public class Feed<T> { public IEnumerable<T> Entries { get; set; } }

    public class RequestSettings
    {
        public RequestSettings(string application, string user, string password)
        {
            if (string.IsNullOrEmpty(user))
                throw new InvalidCredentialsException("Invalid credentials");
            User = user;
        }
        public string User { get; }
    }

    public class GDataRequestException : Exception { public GDataRequestException(string message) : base(message) { } }

    public class InvalidCredentialsException : GDataRequestException { public InvalidCredentialsException(string message) : base(message) { } }

    /// <summary>The service's folder. Its users' requests hold Lock while they read or change it, one at a time.</summary>
    internal static class Store
    {
        internal static readonly object Lock = new object();

        internal static string Dir => Environment.GetEnvironmentVariable("GDATA_SERVICE_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GDataService");

        internal static string DocDir(string id) => Path.Combine(Dir, "docs", id);

        internal static IEnumerable<string> Ids()
        {
            string docs = Path.Combine(Dir, "docs");
            return Directory.Exists(docs) ? Directory.GetDirectories(docs).Select(Path.GetFileName) : new string[0];
        }

        internal static Dictionary<string, string> Read(string id)
        {
            string file = Path.Combine(DocDir(id), "entry");
            lock (Lock)
            {
                if (!File.Exists(file))
                    throw new GDataRequestException("404 Not Found: " + id);
                return File.ReadAllLines(file).Select(l => l.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1]);
            }
        }

        internal static void Write(string id, Dictionary<string, string> entry)
        {
            lock (Lock)
            {
                Directory.CreateDirectory(DocDir(id));
                File.WriteAllLines(Path.Combine(DocDir(id), "entry"), entry.Select(p => p.Key + "=" + p.Value));
            }
        }
    }
}

namespace Google.GData.Documents
{
    public class DocumentEntry : Google.GData.Client.AtomEntry
    {
        public string ResourceId { get; set; }
        public Document.DocumentType Type { get; set; }
        public List<string> ParentFolders { get; } = new List<string>();
    }
}

namespace Google.GData.AccessControl
{
    public class AclScope
    {
        public string Type { get; set; }
        public string Value { get; set; }
    }

    public class AclRole
    {
        public AclRole(string value) { Value = value; }
        public string Value { get; }
    }

    public class AclEntry : Google.GData.Client.AtomEntry
    {
        public AclScope Scope { get; set; }
        public AclRole Role { get; set; }
    }

    public class AclFeed : Google.GData.Client.AtomFeed { }
}

namespace Google.Documents
{
    using Google.GData.Client;

    public class Document
    {
        public enum DocumentType { Document, Spreadsheet, Folder }
        public enum DownloadType { doc, xls }

        public DocumentEntry AtomEntry { get; set; }
        public string Title => AtomEntry.Title.Text;
        public string ResourceId => AtomEntry.ResourceId;
        public DocumentType Type => AtomEntry.Type;
        public List<string> ParentFolders => AtomEntry.ParentFolders;
    }

    /// <summary>The documents of the signed-in user: those they own and those on whose access list they are.</summary>
    public class DocumentsRequest
    {
        readonly string m_User;

        public DocumentsRequest(RequestSettings settings) { m_User = settings.User; }

        /// <summary>Documents, spreadsheets and folders, the folders first.</summary>
        public Feed<Document> GetDocuments() => Query(d => true);

        public Feed<Document> GetFolders() => Query(d => d.Type == Document.DocumentType.Folder);

        Feed<Document> Query(Func<Document, bool> filter)
        {
            var docs = Store.Ids().Where(id => Visible(Store.Read(id))).Select(id => new Document { AtomEntry = Get(id) });
            return new Feed<Document> { Entries = docs.Where(filter).OrderByDescending(d => d.Type == Document.DocumentType.Folder).ToList() };
        }

        bool Visible(Dictionary<string, string> entry) => entry["owner"] == m_User || entry.ContainsKey("acl:" + m_User);

        public DocumentEntry Get(string id)
        {
            var e = Store.Read(id);
            if (!Visible(e))
                throw new GDataRequestException("403 Forbidden: " + id);
            var entry = new DocumentEntry
            {
                ResourceId = id,
                Etag = e["etag"],
                Type = (Document.DocumentType)Enum.Parse(typeof(Document.DocumentType), e["type"]),
                AlternateUri = new AtomUri(new Uri(Path.Combine(Store.DocDir(id), "content")).AbsoluteUri)
            };
            entry.Title.Text = e["title"];
            if (e.TryGetValue("folder", out string folder))
                entry.ParentFolders.Add(folder);
            return entry;
        }

        /// <summary>Uploads a .doc/.docx file as a document, an .xls/.xlsx file as a spreadsheet.</summary>
        public DocumentEntry Upload(string fileName, string title)
        {
            string ext = Path.GetExtension(fileName).ToLowerInvariant();
            Document.DocumentType type = ext.StartsWith(".doc") ? Document.DocumentType.Document
                : ext.StartsWith(".xls") ? Document.DocumentType.Spreadsheet
                : throw new ArgumentException("Unsupported file type: " + fileName);
            string id = Guid.NewGuid().ToString("N");
            lock (Store.Lock)
            {
                Store.Write(id, new Dictionary<string, string> { ["title"] = title, ["type"] = type.ToString(), ["owner"] = m_User, ["etag"] = id });
                File.Copy(fileName, Path.Combine(Store.DocDir(id), "content"));
                return Get(id);
            }
        }

        /// <summary>Replaces the content; an entry whose etag is no longer the stored one is refused.</summary>
        public DocumentEntry Update(DocumentEntry entry, Stream content)
        {
            lock (Store.Lock)
            {
                var e = Store.Read(entry.ResourceId);
                if (e["etag"] != entry.Etag)
                    throw new GDataRequestException("412 Precondition Failed: the document was changed since " + entry.Etag);
                using (var file = File.Create(Path.Combine(Store.DocDir(entry.ResourceId), "content")))
                    content.CopyTo(file);
                e["etag"] = Guid.NewGuid().ToString("N");
                Store.Write(entry.ResourceId, e);
                return Get(entry.ResourceId);
            }
        }

        /// <summary>
        /// The download type is ignored and the stored bytes come back as they were uploaded,
        /// whereas the real service exports the document in the requested format.
        /// </summary>
        public Stream Download(Document document, Document.DownloadType type)
        {
            lock (Store.Lock)
            {
                Get(document.ResourceId);
                return new MemoryStream(File.ReadAllBytes(Path.Combine(Store.DocDir(document.ResourceId), "content")));
            }
        }

        public AclFeed GetAcl(DocumentEntry entry)
        {
            var feed = new AclFeed();
            foreach (var p in Store.Read(entry.ResourceId).Where(p => p.Key.StartsWith("acl:")))
                feed.Entries.Add(new AclEntry { Scope = new AclScope { Type = "user", Value = p.Key.Substring(4) }, Role = new AclRole(p.Value) });
            return feed;
        }

        public void Insert(DocumentEntry entry, AclEntry acl)
        {
            lock (Store.Lock)
            {
                var e = Store.Read(entry.ResourceId);
                e["acl:" + acl.Scope.Value] = acl.Role.Value;
                Store.Write(entry.ResourceId, e);
            }
        }
    }
}

namespace Google.Contacts
{
    using Google.GData.Client;

    public class Contact
    {
        public string Title { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// An Id built from the email address only imitates the real Contact, whose Id is the
        /// entry's URL on the contacts feed.
        /// </summary>
        public string Id => "mailto:" + Email;
    }

    /// <summary>The signed-in user's contacts.</summary>
    public class ContactsRequest
    {
        readonly string m_File;

        public ContactsRequest(RequestSettings settings) { m_File = Path.Combine(Store.Dir, "contacts", settings.User); }

        public Feed<Contact> GetContacts()
        {
            lock (Store.Lock)
                return new Feed<Contact>
                {
                    Entries = (File.Exists(m_File) ? File.ReadAllLines(m_File) : new string[0])
                        .Select(l => l.Split('\t')).Select(p => new Contact { Title = p[0], Email = p[1] }).ToList()
                };
        }

        public Contact Insert(Contact contact)
        {
            lock (Store.Lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(m_File));
                File.AppendAllLines(m_File, new[] { contact.Title + "\t" + contact.Email });
                return contact;
            }
        }
    }
}
