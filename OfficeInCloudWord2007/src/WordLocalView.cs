/*
 * Adapts the Word application to the ILocalView base class so that outside code can drive cloud
 * operations from the active Word document. Each operation is a private delegate behind a public
 * event, and the Do* methods raise those events, passing document data built from
 * m_App.ActiveDocument. The m_DocInfo field is the shared state between calls.
 * DoSaveDocumentInCloud and UpdateDocumentInfo set it, and DoUpdateDocument,
 * DoShareDocumentsAsync, GetInviteUri and RefreshEtag read it, so one of the setters must run
 * first. The remaining methods are Word-specific: saving without dialogs, merging a downloaded
 * server copy, converting .docx content, highlighting words and typing search results at the
 * cursor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Ribbon;

using Google.GData.Documents;
using Google.GData.Client;
using Google.GData.AccessControl;

using DataType;
using LocalView;
using Utilities;

using System.IO;

namespace OfficeInCloudWord2007
{
    /// <summary>
    /// Raises events for every remote operation rather than calling a service itself, so any
    /// behaviour beyond Word automation comes from whatever code subscribes to these events.
    /// </summary>
    public class WordLocalView : ILocalView
    {
        /// <summary>
        /// All document work goes through this Application's ActiveDocument, so results depend on
        /// which Word window is active when a method runs.
        /// </summary>
        public Application m_App;
        /// <summary>
        /// Local store that links a local file to its remote copy; DoSaveDocumentInCloud registers
        /// entries in it and DoLookupRemoteCopy reads them back.
        /// </summary>
        private DbOperations m_dbOperations;
        /// <summary>
        /// Set only by DoLogin and never cleared in this class; IsLoggedIn reports it.
        /// </summary>
        private bool isLoggedIn = false;

      
        /// <summary>
        /// Backing delegate for Login. Each event here has this pattern: add and remove are
        /// Synchronized, so concurrent subscribers lock the instance, while the Do* methods read
        /// the field directly when raising.
        /// </summary>
        EventHandler<Credentials> e_Login;        
        public override event EventHandler<Credentials> Login
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { e_Login += value; } 
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { e_Login -= value; }
        }


        EventHandler<FeedWrapper<Google.Contacts.Contact>> e_GetContacts;
        public override event EventHandler<FeedWrapper<Google.Contacts.Contact>> GetContacts
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { e_GetContacts += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { e_GetContacts -= value; }
        }

        EventHandler<FeedWrapper<Google.Documents.Document>> e_GetDocuments;
        public override event EventHandler<FeedWrapper<Google.Documents.Document>> GetDocuments
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { e_GetDocuments += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { e_GetDocuments -= value; }
        }

        EventHandler<FeedWrapper<Google.Documents.Document>> e_GetFolders;
        public override event EventHandler<FeedWrapper<Google.Documents.Document>> GetFolders
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { e_GetFolders += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { e_GetFolders -= value; }
        }

        EventHandler<DocumentInfo> e_UploadDocument;
        public override event EventHandler<DocumentInfo> UploadDocument
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { e_UploadDocument += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { e_UploadDocument -= value; }
        }

        EventHandler<DocumentInfo> e_UpdateDocument;
        public override event EventHandler<DocumentInfo> UpdateDocument
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { e_UpdateDocument += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { e_UpdateDocument -= value; }
        }

        EventHandler<DownloadInfo> e_DownloadDocument;
        public override event EventHandler<DownloadInfo> DownloadDocument
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { e_DownloadDocument += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { e_DownloadDocument -= value; }
        }

        EventHandler<ShareInfoCollection> e_ShareDocument;
        public override event EventHandler<ShareInfoCollection> ShareDocument
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { e_ShareDocument += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { e_ShareDocument -= value; }
        }

        EventHandler<ShareInfoCollection> e_GetDocumentAcl;
        public override event EventHandler<ShareInfoCollection> GetDocumentAcl
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { e_GetDocumentAcl += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { e_GetDocumentAcl -= value; }
        }

        EventHandler<DocumentInfo> e_LookForDocument;
        public override event EventHandler<DocumentInfo> LookForDocument
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { e_LookForDocument += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { e_LookForDocument -= value; }
        }

        EventHandler<DocumentInfo> e_OpenDocumentInCloud;
        public override event EventHandler<DocumentInfo> OpenDocumentInCloud {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { e_OpenDocumentInCloud += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { e_OpenDocumentInCloud -= value; }
        }

        EventHandler<ContactInfo> e_AddContact;
        public override event EventHandler<ContactInfo> AddContact
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { e_AddContact += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { e_AddContact -= value; }
        }


        public delegate void StateNotify(string key);
        public StateNotify m_LoadState;
        public StateNotify m_StoreState;

        /// <summary>
        /// Passed by ref for every optional COM parameter so that Word applies its own default for
        /// that argument.
        /// </summary>
        object missing = System.Type.Missing;


        /// <summary>
        /// m_DocInfo starts as null, so GetInviteUri, DoShareDocumentsAsync and DoUpdateDocument
        /// need UpdateDocumentInfo or DoSaveDocumentInCloud to run before them.
        /// </summary>
        public WordLocalView(Application App, DbOperations dbOperations)
        {
            m_App = App;
            
            m_DocInfo = null;
            m_dbOperations = dbOperations;
        }
 
        /// <summary>
        /// For a document that has never been saved, FullName is only the window name with no
        /// folder, which saveDocument detects with IsPathRooted.
        /// </summary>
        public override string GetDocumentPath() {
            
            return m_App.ActiveDocument.FullName;
        }

        public override string GetDocumentName()
        {            
            return m_App.ActiveDocument.Name;
        }


        /// <summary>
        /// The handler runs synchronously, so the flag is set only after it returns; if it throws,
        /// isLoggedIn stays false. With no subscriber the flag is still set.
        /// </summary>
        public override void DoLogin(Credentials cred)
        {
            if (e_Login != null)
            {
                e_Login(this, cred);
            }

            isLoggedIn = true;
        }

        public override void DoDownloadDocument(DownloadInfo info)
        {
            if (e_DownloadDocument != null)
            {
                e_DownloadDocument(this, info);
            }
        }

        public override void DoGetContacts(FeedWrapper<Google.Contacts.Contact> feed)
        {
            if (e_GetContacts != null)
            {
                e_GetContacts(this, feed);
            }
        }

        /// <summary>
        /// Hands the GetContacts handler to DoIterationASync with Notify for progress and the empty
        /// dummy as the completion callback. With no subscriber nothing starts and Notify is never
        /// called.
        /// </summary>
        public void DoGetContactsAsync(NotifyDelegate<Google.Contacts.Contact> Notify)
        {
            if (e_GetContacts != null)
            {
                DoIterationASync<Google.Contacts.Contact> asyncOp = new DoIterationASync<Google.Contacts.Contact>(e_GetContacts, Notify, dummy);                
                asyncOp.StartAction();
            }
        }


        public override void DoGetDocuments(FeedWrapper<Google.Documents.Document> feed)
        {
            if (e_GetDocuments != null)
            {
                e_GetDocuments(this, feed);
            }
        }

        /// <summary>
        /// Same pattern as DoGetContactsAsync, but for the documents feed.
        /// </summary>
        public void DoGetDocumentsAsync(NotifyDelegate<Google.Documents.Document> Notify)
        {
            if (e_GetDocuments != null)
            {
                DoIterationASync<Google.Documents.Document> asyncOp;
                asyncOp = new DoIterationASync<Google.Documents.Document>(e_GetDocuments, Notify, 
                                                                            dummy);
                asyncOp.StartAction();
            }
        }
        

        /// <summary>
        /// Saves the active document with alerts switched off. A never-saved document gets SaveAs
        /// into Utilities.Path.documentPath, so "Document1" becomes documentPath + "\Document1".
        /// The finally block restores the user's alert level even if saving throws.
        /// </summary>
        private void saveDocument()
        {
            WdAlertLevel alertLevel = m_App.DisplayAlerts;
            try
            {
                m_App.DisplayAlerts = WdAlertLevel.wdAlertsNone;
                
                string currentFullPath = m_App.ActiveDocument.FullName;
                
                if (!System.IO.Path.IsPathRooted(currentFullPath))
                {
                    object fileName = Utilities.Path.documentPath + "\\" + m_App.ActiveDocument.FullName;
                    m_App.ActiveDocument.SaveAs(ref fileName, ref missing, ref missing,
                        ref missing, ref missing, ref missing, ref missing, ref missing,
                        ref missing, ref missing, ref missing, ref missing, ref missing,
                        ref missing, ref missing, ref missing);
                }
                else
                {
                    m_App.ActiveDocument.Save();
                }
            }
            finally
            {
                m_App.DisplayAlerts = alertLevel;                
            }
            
 
        }

        /// <summary>
        /// The save must come first: SaveAs can change FullName, and the DocumentInfo below has to
        /// carry the rooted path. With no upload subscriber the document is still saved, but
        /// m_DocInfo is not replaced.
        /// </summary>
        public override void DoSaveDocumentInCloud()
        {
            saveDocument();
            if (e_UploadDocument != null)
            {
                // m_DocInfo is replaced before the upload so that the handler and the local-copy
                // registration work on the same object.
                m_DocInfo = new DocumentInfo(m_App.ActiveDocument.FullName, 
                                                        m_App.ActiveDocument.Name);
                e_UploadDocument(this, m_DocInfo);

                //sets the path of the local copy. If it already existed it will be overwritten.
                m_dbOperations.DoRegisterLocalCopy(m_DocInfo);
            }
        }

        /// <summary>
        /// DownloadDocument is raised without a null check, so a handler must be subscribed. The
        /// server copy is then read from downInfo.m_Stream.
        /// </summary>
        public override void Merge(Google.Documents.Document dt, CollisionWinner winner)
        {
            // The server copy is always requested in .doc format, which matches the extension used
            // for the temporary file below.
            Google.Documents.Document.DownloadType type = Google.Documents.Document.DownloadType.doc;
            DownloadInfo downInfo = new DownloadInfo(dt, type);

            
            e_DownloadDocument(this, downInfo); 

            Document document = m_App.ActiveDocument;                        
            // Writes the temporary copy next to the document, e.g. "C:\docs\report.docx" gives
            // "C:\docs\report.docx_tmp.doc".
            string serverCopyPath = document.FullName + "_tmp.doc";

            FileInfo finfo = new FileInfo(serverCopyPath);
            // FileMode.Create overwrites any earlier temporary file at that path.
            FileStream fstream = finfo.Open(FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
            //Save the 'temporary' file.
            CommonOperations.DoSaveContent(fstream, downInfo.m_Stream);

            // Word's Merge reads from the path, so the content has to be written to the file
            // before this call.
            MergeContent(serverCopyPath);

            //now, delete 'temporary' file.
            finfo.Delete();
            
        }

        /// <summary>
        /// Merges the file into the current document, keeps the current formatting and marks format
        /// changes. It then saves, so the merged result is on disk.
        /// </summary>
        void MergeContent(string serverCopyPath)
        {
            object MergeTarget = WdMergeTarget.wdMergeTargetCurrent;
            object DetectFormatChanges = true;
            object UseFormattingFrom = WdUseFormattingFrom.wdFormattingFromCurrent;
            object AddToRecentFiles = true;

            m_App.ActiveDocument.Merge(serverCopyPath, ref MergeTarget, ref DetectFormatChanges, ref UseFormattingFrom, ref AddToRecentFiles);
            m_App.ActiveDocument.Save();
        }

        /// <summary>
        /// Fills info from the local store first. When no remote id is recorded, the document was
        /// never registered, so LookForDocument is not raised.
        /// </summary>
        public override void DoLookupRemoteCopy(DocumentInfo info)
        {
            m_dbOperations.DoLookupRemoteCopy(info);
            if (info.m_RemoteId == null)
                return;

            // The event is raised only after the local lookup has set m_RemoteId, so handlers can
            // rely on it.
            if (e_LookForDocument != null)
            {
                e_LookForDocument(this, info);
            }
        }

        /// <summary>
        /// Unlike saveDocument, this uses a plain Save with no alert suppression or SaveAs
        /// fallback. It raises the event with m_DocInfo as it was last set.
        /// </summary>
        public override void DoUpdateDocument()
        {
            if (e_UpdateDocument != null)
            {
                m_App.ActiveDocument.Save();

                e_UpdateDocument(this, m_DocInfo);
            }

        }

        /// <summary>
        /// Turns each user into a user-scoped ACL entry in feed. Read maps to "reader" and Edit to
        /// "writer"; any other value leaves the role null.
        /// </summary>
        void BuildListOfUsers(IEnumerable users, ILocalView.Permission perm, AclFeed feed)
        {            
            string scopeRole = null;
            switch (perm)
            {
                case ILocalView.Permission.Read:
                    scopeRole = "reader";
                    break;
                case ILocalView.Permission.Edit:
                    scopeRole = "writer";
                    break;
            }

            // Each item is converted with ToString, so users may contain any objects whose text is
            // an address or a display form with parentheses.
            foreach (object user in users)
            {
                
                AclEntry entry = new AclEntry();                
                entry.Scope = new AclScope();
                entry.Scope.Type = "user";


                string val = user.ToString();
                if (val.Contains("("))
                {
                    string[] arr = val.Split('(',')');
                    val = arr[1];
                }
                                
                entry.Scope.Value = val;

                entry.Role = new AclRole(scopeRole);

                
                feed.Entries.Add(entry);
            }

            
        }

        /// <summary>
        /// Empty completion callback for the async feed iterations, which need nothing done when
        /// they finish.
        /// </summary>
        private void dummy()
        {
        }

        /// <summary>
        /// Completion callback for sharing. It repeats the remote lookup on m_DocInfo so the stored
        /// document info reflects the state after the share.
        /// </summary>
        private void  RefreshEtag()
        {
            DoLookupRemoteCopy(m_DocInfo);
        }

        /// <summary>
        /// Rebuilds m_DocInfo from the active document and fills its remote details. Call this
        /// after the active document changes and before operations that read m_DocInfo.
        /// </summary>
        public override void UpdateDocumentInfo()
        {
            m_DocInfo = new DocumentInfo(m_App.ActiveDocument.FullName, m_App.ActiveDocument.Name);
            DoLookupRemoteCopy(m_DocInfo);
        }

        /// <summary>
        /// Requires m_DocInfo.m_DocEntry, which is filled during the remote lookup. The ACL feed is
        /// built synchronously, then sent in the background with RefreshEtag as the completion
        /// callback.
        /// </summary>
        public override void DoShareDocumentsAsync(IEnumerable users, ILocalView.Permission perm)
        {
            if (e_ShareDocument != null)
            {                
                ShareInfoCollection feed = new ShareInfoCollection(m_DocInfo.m_DocEntry);

                BuildListOfUsers(users, perm, feed.m_Feed);
                
                DoOperationASync<ShareInfoCollection> asyncOp;
                asyncOp = new DoOperationASync<ShareInfoCollection>(e_ShareDocument, feed, RefreshEtag);

                asyncOp.StartAction();
            }
        }


        /// <summary>
        /// Opens the file read-write and visible, saves it at once, then brings it to the front.
        /// Any exception is logged and swallowed, so the caller is not told about a failure.
        /// </summary>
        public override void DoOpenLocalCopy(string filePath)
        {
            object fileName = filePath;
            object readOnly = false;
            object isVisible = true;
            try{
                Document document = m_App.Documents.Open(ref fileName, ref missing, ref readOnly, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref isVisible, ref missing, ref missing, ref missing, ref missing);
                document.Save();

                document.Activate();
            }
            catch (Exception e)
            {
                TraceWrapper.LogException("DoOpenLocalCopyShared error: " + e.Message, e);
            }
        }

        /// <summary>
        /// The document's alternate URI from the remote entry; it needs m_DocInfo with a document
        /// entry.
        /// </summary>
        public override string GetInviteUri()
        {
            return m_DocInfo.m_DocEntry.AlternateUri.Content;
        }

        public override void DoOpenDocumentInCloud(DocumentInfo info)
        {            
            if (e_OpenDocumentInCloud != null)
            {
                e_OpenDocumentInCloud(this, info);
            }
        }

        public override void DoGetDocumentAcl(ShareInfoCollection info)
        {
            if (e_GetDocumentAcl != null)
            {
                e_GetDocumentAcl(this, info);
            }
        }

        /// <summary>
        /// Exact, case-sensitive comparison with FullName, so the same path written with different
        /// letter case, or a relative path, does not match.
        /// </summary>
        public override bool IsDocumentOpened(string path)
        {
            foreach (Document doc in m_App.Documents)
            {
                if (doc.FullName == path)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Closes every open document whose FullName matches, discarding its unsaved changes.
        /// </summary>
        public override void CloseDocument(string path)
        {
            foreach (Document doc in m_App.Documents)
            {
                if (doc.FullName == path)
                {
                    object save = WdSaveOptions.wdDoNotSaveChanges;
                    object routeDocument = false;
                    doc.Close(ref save, ref missing, ref routeDocument);
                }
            }
        }

        /// <summary>
        /// Activates each matching document. When nothing matches, nothing happens and no error is
        /// raised.
        /// </summary>
        public override void ActivateDocument(string path)
        {
             foreach (Document doc in m_App.Documents)
             {
                 if (doc.FullName == path)
                 {
                     doc.Activate();                     
                 }
             }
        }

        //override some functions of LocalView!
        public override string SupportedFormats()
        {
            // File dialog filter made of description|pattern pairs: one pair for .doc and one for
            // .docx.
            return "Word|*.doc|Word 2007|*.docx";            
        }

        public override Google.Documents.Document.DocumentType DocumentType()
        {
            return Google.Documents.Document.DocumentType.Document;
        }

        public override Google.Documents.Document.DownloadType DownloadType()
        {
            return Google.Documents.Document.DownloadType.doc;
        }

        public override string GetContentText()
        {
            // Content.Text is the body text of the active document.
            return m_App.ActiveDocument.Content.Text;
        }

        /// <summary>
        /// Word's Words items usually include the trailing space, so each word is trimmed and
        /// compared case-insensitively under the invariant culture: "Cloud " matches "cloud" and is
        /// highlighted yellow.
        /// </summary>
        public override void HighlightSmartTags(string s)
        {
            
            foreach(Range w in m_App.ActiveDocument.Words)
            {
                if( String.Compare(w.Text.Trim(), s, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    w.HighlightColorIndex = WdColorIndex.wdYellow;                            
                }
            }            
        }

        /// <summary>
        /// True once DoLogin has run on this instance.
        /// </summary>
        public override bool IsLoggedIn()
        {
            return isLoggedIn;
        }


        /// <summary>
        /// Acts only when .doc content was requested for a path ending in .docx. It copies the file
        /// to a temporary .doc, opens it in Word, saves it back over docPath in Word's default
        /// format, closes it and deletes the copy. Any other type or extension leaves the file
        /// untouched.
        /// </summary>
        public override void CastContentToExtension(string docPath, Google.Documents.Document.DownloadType type)
        {            
            if (Google.Documents.Document.DownloadType.doc == type &&
                docPath.EndsWith(".docx"))
            {
                //we use this to avoid the save dialog
                WdAlertLevel alertLevel = m_App.DisplayAlerts;
                try
                {
                    m_App.DisplayAlerts = WdAlertLevel.wdAlertsNone;


                    // The GUID keeps the name unique, e.g. "C:\x\a.docx" gives "C:\x\a.docx" +
                    // guid + ".doc", so an earlier copy is never reused.
                    string tmpFilePath = docPath + Guid.NewGuid().ToString() + ".doc";

                    FileInfo finfo = new FileInfo(docPath);
                    // finfo now points at the copy, so the Delete below removes it, not the
                    // converted file, and a failure below leaves the file at docPath.
                    finfo = finfo.CopyTo(tmpFilePath);

                    object fileName = tmpFilePath;
                    Document doc = m_App.Documents.Open(ref fileName, ref missing, ref missing,
                        ref missing, ref missing, ref missing, ref missing, ref missing,
                        ref missing, ref missing, ref missing, ref missing, ref missing,
                        ref missing, ref missing, ref missing);

                    object fName = docPath;
                    // wdFormatDocumentDefault is Word's native format, which matches the .docx
                    // name at docPath.
                    object wdFormat = WdSaveFormat.wdFormatDocumentDefault;


                    doc.SaveAs(ref fName, ref wdFormat, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
                        ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);

                    object saveChanges = WdSaveOptions.wdSaveChanges;
                    object routeDocument = false;
                    // After SaveAs the document's path is docPath, so saving on close writes
                    // there, not to the copy.
                    doc.Close(ref saveChanges, ref missing, ref routeDocument);

                    finfo.Delete();
                }
                catch (Exception e)
                {
                    // Errors are logged and not rethrown; the finally block still restores the
                    // alert level.
                    TraceWrapper.LogException("CastContentToExtension error: " + e.Message, e);
                }
                finally
                {
                    m_App.DisplayAlerts = alertLevel;
                }
               
            }
           
        }

        /// <summary>
        /// Typing goes in only when the selection is an insertion point or normal text; for other
        /// selection types nothing is inserted. The overtype setting is saved first and restored at
        /// the end.
        /// </summary>
        public override void InsertSearchResult(string[] result)
        {
            Selection currentSelection = m_App.Selection;
            bool isOvertype = m_App.Options.Overtype;
            // Only type when the INSERT key is off.
            if (m_App.Options.Overtype)
            {
                m_App.Options.Overtype = false;
            }

            if (currentSelection.Type == WdSelectionType.wdSelectionIP)
            {
                TypeText(currentSelection, result);
            }
            else if (currentSelection.Type == WdSelectionType.wdSelectionNormal)
            {
                // When typing would replace selected text, the selection is collapsed to its
                // start, so the result is typed before the selected text instead of over it.
                if (m_App.Options.ReplaceSelection)
                {
                    object direction = WdCollapseDirection.wdCollapseStart;
                    currentSelection.Collapse(ref direction);
                }
                TypeText(currentSelection, result);
            }
            m_App.Options.Overtype = isOvertype;
        }


        /// <summary>
        /// Expects at least three entries: results[0] is the title, results[1] the description and
        /// results[2] the profile address. Fewer entries throw IndexOutOfRangeException after part
        /// of the text has been typed.
        /// </summary>
        private void TypeText(Selection currentSelection, string[] results)
        {
            currentSelection.TypeText("Title: " + results[0]);
            currentSelection.TypeParagraph();

            currentSelection.TypeText("Description: ");
            currentSelection.TypeParagraph();

            currentSelection.TypeText(results[1]);
            currentSelection.TypeParagraph();

            currentSelection.TypeText("Public profile: ");
            object URILocation = results[2];
            // Adds a hyperlink at the current selection range with results[2] as the address; the
            // display text is left to Word's default.
            m_App.ActiveDocument.Hyperlinks._Add(currentSelection.Range, ref URILocation, ref missing);
        }
        
        /// <summary>
        /// Raised synchronously with no result returned; with no subscriber the call does nothing.
        /// </summary>
        public override void DoAddContact(ContactInfo contact)
        {
            if (e_AddContact != null)
            {                
                e_AddContact(this, contact);
            }
        }
    }
}
