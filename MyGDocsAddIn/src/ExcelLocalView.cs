/*
 * Connects a running Excel instance to the ILocalView contract. Most Do* methods only raise the
 * matching event when a handler is attached, so the cloud work is done by the subscribers. Work
 * that needs Excel itself (saving, merging, format conversion, writing search results into cells)
 * is done here through the interop objects. The active workbook's full path and name go into the
 * DocumentInfo held in m_DocInfo, which update, share and invite-link code read later. Merge
 * downloads the server copy to a temporary .xls file, opens it hidden and copies cell values into
 * the local workbook sheet by sheet, following the chosen collision winner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using DataType;
using Google.Contacts;
using Google.Documents;
using Google.GData.AccessControl;
using LocalView;
using UILibrary;
using Utilities;
using Microsoft.Office.Interop.Excel;

namespace MyGDocsAddIn
{
    public class ExcelLocalView : ILocalView
    {
        /// <summary>
        /// Only the constructor sets this to false. DoLogin sets it to true once it has run,
        /// whether or not a Login handler was attached.
        /// </summary>
        private bool isLoggedIn;
        public Microsoft.Office.Interop.Excel.Application m_App;

        #region Iface Methods
        public override event EventHandler<Credentials> Login;
        public override event EventHandler<FeedWrapper<Contact>> GetContacts;
        public override event EventHandler<FeedWrapper<Document>> GetDocuments;
        public override event EventHandler<FeedWrapper<Document>> GetFolders;
        public override event EventHandler<DocumentInfo> UploadDocument;
        public override event EventHandler<DocumentInfo> UpdateDocument;
        public override event EventHandler<DownloadInfo> DownloadDocument;
        public override event EventHandler<ShareInfoCollection> ShareDocument;
        public override event EventHandler<ShareInfoCollection> GetDocumentAcl;
        public override event EventHandler<DocumentInfo> LookForDocument;
        public override event EventHandler<DocumentInfo> OpenDocumentInCloud;
        public override event EventHandler<ContactInfo> AddContact;
        /// <summary>
        /// Passed for optional COM parameters so that Excel uses its own default for each one.
        /// </summary>
        object missing = System.Type.Missing;

        #endregion

        #region ILocalView Methods
        /// <summary>
        /// m_DocInfo starts as null, so GetInviteUri, DoShareDocumentsAsync and DoUpdateDocument
        /// need UpdateDocumentInfo or DoSaveDocumentInCloud to have run first.
        /// </summary>
        public ExcelLocalView(Microsoft.Office.Interop.Excel.Application App, DbOperations dbOperations)
        {
            m_App = App;
            m_DocInfo = null;
            m_dbOperations = dbOperations;
            isLoggedIn = false;
        }

        public override string GetDocumentPath()
        {
            return m_App.ActiveWorkbook.FullName;
        }

        public override string GetDocumentName()
        {
            return m_App.ActiveWorkbook.Name;
        }

        /// <summary>
        /// The Login handler runs synchronously before the flag is set, so an exception from it
        /// leaves isLoggedIn unchanged.
        /// </summary>
        public override void DoLogin(Credentials cred)
        {
            if (Login != null)
            {
                Login(this, cred);
            }
            isLoggedIn = true;
        }

        public override void DoDownloadDocument(DownloadInfo info)
        {
            if (DownloadDocument != null)
            {
                DownloadDocument(this, info);
            }
        }

        public override void DoGetContacts(FeedWrapper<Contact> feed)
        {
            if (GetContacts != null)
            {
                GetContacts(this, feed);
            }
        }

        /// <summary>
        /// The work runs through DoIterationASync with the GetContacts handler and the caller's
        /// Notify callback. The no-op dummy method fills the third argument.
        /// </summary>
        public void DoGetContactsAsync(NotifyDelegate<Google.Contacts.Contact> Notify)
        {
            if (GetContacts != null)
            {
                DoIterationASync<Google.Contacts.Contact> proc = new DoIterationASync<Google.Contacts.Contact>(GetContacts, Notify, dummy);
                proc.StartAction();
            }
        }

        public override void DoGetDocuments(FeedWrapper<Document> feed)
        {
            if (GetDocuments != null)
            {
                GetDocuments(this, feed);
            }
        }

        public void DoGetDocumentsAsync(NotifyDelegate<Google.Documents.Document> Notify)
        {
            if (GetDocuments != null)
            {
                DoIterationASync<Google.Documents.Document> proc = new DoIterationASync<Google.Documents.Document>(GetDocuments, Notify, dummy);
                proc.StartAction();
            }
        }

        /// <summary>
        /// A workbook that has never been saved has a FullName that is not a rooted path (only its
        /// name), so it is saved as that name under Utilities.Path.documentPath in its current
        /// FileFormat. A workbook that already has a file is saved in place. Alerts are turned off
        /// so SaveAs does not prompt, and the finally block turns them back on even when saving
        /// throws.
        /// </summary>
        void saveDocument() 
        {
            try
            {
                m_App.DisplayAlerts = false;
                string docPath = m_App.ActiveWorkbook.FullName;
                if (!System.IO.Path.IsPathRooted(docPath))
                {
                    m_App.ActiveWorkbook.SaveAs(Utilities.Path.documentPath + "\\" + m_App.ActiveWorkbook.FullName, 
                        m_App.ActiveWorkbook.FileFormat, 
                        missing, 
                        missing, 
                        missing, 
                        missing, 
                        Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, 
                        missing, 
                        missing,
                        missing, 
                        missing, 
                        missing);
                }
                else
                {
                    m_App.ActiveWorkbook.Save();
                }
            }
            finally
            {
                m_App.DisplayAlerts = true;
            }
        }

        /// <summary>
        /// When MyGDocsForm invokes this method of the view this method delegates the work to the implementing delegate
        /// </summary>
        public override void DoSaveDocumentInCloud()
        {
            // Saving first makes the file on disk hold the latest edits, and gives an unsaved
            // workbook a rooted path before FullName is read below.
            saveDocument();
            if (UploadDocument != null)
            {
                // Built after saving so that FullName is the path the file was just written to.
                // The local copy is registered in the database only when an upload handler exists.
                m_DocInfo = new DocumentInfo(m_App.ActiveWorkbook.FullName, m_App.ActiveWorkbook.Name);
                UploadDocument(this, m_DocInfo); 
                /// DB: register the local path of the document 
                m_dbOperations.DoRegisterLocalCopy(m_DocInfo);
            }

        }

        /// <summary>
        /// Raises DownloadDocument directly to fetch the server copy of dt as xls. The stream is
        /// written next to the local workbook, that file is opened with its windows hidden, and its
        /// values are merged into the active workbook. The local workbook is then saved, the
        /// temporary workbook is closed without saving, and the temporary file is deleted.
        /// </summary>
        public override void Merge(Google.Documents.Document dt, ILocalView.CollisionWinner winner)
        {
            Google.Documents.Document.DownloadType type = Google.Documents.Document.DownloadType.xls;
            DataType.DownloadInfo info = new DataType.DownloadInfo(dt, type);
            DownloadDocument(this, info);
            Workbook localWb = m_App.ActiveWorkbook;
            
            // For example, C:\Docs\Budget.xlsx gives C:\Docs\Budget.xlsx_tmp.xls. FileMode.Create
            // below overwrites any earlier file with that name.
            string serverCopyName = localWb.FullName + "_tmp.xls";
            
            //save server local version to a temp file;
            FileInfo fInfo = new FileInfo(serverCopyName);
            FileStream FileToSave = fInfo.Open(FileMode.Create
                                                , FileAccess.ReadWrite
                                                , FileShare.ReadWrite);
            CommonOperations.DoSaveContent(FileToSave, info.m_Stream);
            Workbook serverDocument = m_App.Workbooks.Open(serverCopyName,
                    missing,
                    missing,
                    missing,
                    missing,
                    missing,
                    missing,
                    missing,
                    missing,
                    missing,
                    missing,
                    missing,
                    missing,
                    missing,
                    missing);
                    // Hides the temporary workbook so that only the local workbook stays visible
                    // while the merge runs.
                    foreach (Microsoft.Office.Interop.Excel.Window w in serverDocument.Windows)
                    {
                        w.Visible = false;
                    }
            MergeContent(localWb, serverDocument, winner);
            localWb.Save();
            serverDocument.Close(false, missing, missing); //don't save changes applied to the temp file.
            //delete temp file
            fInfo.Delete();
        }

        /// <summary>
        /// Picks the value to write into a local cell. A value counts as empty when it is null or
        /// its text is "". An empty local cell always takes the server value. Client keeps the
        /// local value. Server takes the server value only when both are non-empty. Example: local
        /// 5 and server 7 give 5 for Client and 7 for Server; local empty and server 7 give 7 for
        /// either winner.
        /// </summary>
        Object applyWinnerChoice(Microsoft.Office.Interop.Excel.Range local_cell, Microsoft.Office.Interop.Excel.Range server_cell, ILocalView.CollisionWinner winner)
        {
            bool local_notempty = (local_cell.Value2 != null) && (String.Compare(local_cell.Value2.ToString(), "") != 0);
            bool server_notempty = (server_cell.Value2 != null) && (String.Compare(server_cell.Value2.ToString(), "") != 0);
            if (!local_notempty)
            {
                return server_cell.Value2;
            }
            else
                 switch (winner)
                {
                    case ILocalView.CollisionWinner.Client:
                        break;
                    case ILocalView.CollisionWinner.Server:
                        if (local_notempty && server_notempty)
                            return server_cell.Value2;
                        break;
                }
            return local_cell.Value2; 
        }

        /// <summary>
        /// Sheets are paired by position, not by name. A server sheet with no local counterpart
        /// gets a new local sheet added after the previous one. Local sheets beyond the server's
        /// count are left as they are. Only cells with a non-empty server value and an editable
        /// local cell are written.
        /// </summary>
        void MergeContent(Workbook localWb, Workbook serverWb, ILocalView.CollisionWinner winner)
        {
            int localSheetsCount = localWb.Sheets.Count;
            int serverSheetsCount = serverWb.Sheets.Count;
            for (int i = 1; i <= serverSheetsCount; i++)
            {
                Microsoft.Office.Interop.Excel.Worksheet serverSheet = serverWb.Sheets[i] as Microsoft.Office.Interop.Excel.Worksheet;
                Microsoft.Office.Interop.Excel.Worksheet localSheet = null;
                if (i <= localSheetsCount)
                {
                    localSheet = localWb.Sheets[i] as Microsoft.Office.Interop.Excel.Worksheet;
                }
                else
                {
                    localSheet = localWb.Sheets.Add(Type.Missing, localWb.Sheets[i - 1], Type.Missing, Type.Missing) as Microsoft.Office.Interop.Excel.Worksheet; 
                    //there are sheets added to the serverCopy. Add a new in the local workbook
                }
                //foreach cell up to the last one the server copy uses, check if there are any local cell being modified
                Microsoft.Office.Interop.Excel.Range serverUsed = serverSheet.UsedRange;
                // Loops run from A1 to the bottom-right corner of the server's used range. For
                // example, a used range starting at row 3 with 4 rows gives k from 1 to 6. Cells
                // above or left of that range hold no server value, so the check below skips them.
                for (int k = 1; k < serverUsed.Row + serverUsed.Rows.Count; k++)
                {
                    for (int j = 1; j < serverUsed.Column + serverUsed.Columns.Count; j++)
                    {
                        Microsoft.Office.Interop.Excel.Range localSheetCell = localSheet.Cells[k, j] as Microsoft.Office.Interop.Excel.Range;
                        Microsoft.Office.Interop.Excel.Range serverSheetCell = serverSheet.Cells[k, j] as Microsoft.Office.Interop.Excel.Range;
                        //if some value is in the server cell and the local cell can be edited
                        if (serverSheetCell.Value2 != null && String.Compare(serverSheetCell.Value2.ToString(), "") != 0
                            && localSheetCell.AllowEdit == true)
                            {//merge values to the local copy operation step by step
                                // Assigning to Cells[k, j] writes the value returned by
                                // applyWinnerChoice. Formulas and formatting are not copied.
                                localSheet.Cells[k, j] = applyWinnerChoice(localSheetCell, serverSheetCell, winner);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The database lookup fills the remote id into info. When it stays null, the document has
        /// no known remote copy and LookForDocument is not raised.
        /// </summary>
        public override void DoLookupRemoteCopy(DocumentInfo info)
        {
            m_dbOperations.DoLookupRemoteCopy(info);
            if (info.m_RemoteId == null)
            {
                return;
            }
            if (LookForDocument != null)
            {
                LookForDocument(this, info);
            }
        }

        /// <summary>
        /// Saves before raising the event so the file on disk matches the workbook. It passes
        /// m_DocInfo as it stands, without rebuilding it from the active workbook.
        /// </summary>
        public override void DoUpdateDocument()
        {
            if (UpdateDocument != null)
            {
                m_App.ActiveWorkbook.Save();
                UpdateDocument(this, m_DocInfo);
            }
        }

        void BuildListOfUsers(System.Collections.IEnumerable users, ILocalView.Permission perm, AclFeed feed)
        {
            string role = null;
            switch (perm)
            {
                case ILocalView.Permission.Read:
                    role = "reader";
                    break;
                case ILocalView.Permission.Edit:
                    role = "writer";
                    break;
            }
            foreach (object item in users)
            {
                AclEntry aclEntry = new AclEntry();
                aclEntry.Scope = new AclScope();
                aclEntry.Scope.Type = "user";
                string uri = item.ToString();
                if (uri.Contains('('))
                {
                    uri = uri.Split('(', ')')[1];
                }
                aclEntry.Scope.Value = uri;//user email address.
                aclEntry.Role = new AclRole(role);
                feed.Entries.Add(aclEntry);
            }
        }

        /// <summary>
        /// No-op used as the completion callback for the asynchronous iterations.
        /// </summary>
        void dummy()
        {
        }

        /// <summary>
        /// Completion callback for sharing. It repeats the remote lookup so m_DocInfo is refreshed
        /// after the ACL has changed on the server.
        /// </summary>
        void RefreshEtag()
        {
            DoLookupRemoteCopy(m_DocInfo);
        }

        public override void UpdateDocumentInfo()
        {
            m_DocInfo = new DocumentInfo(m_App.ActiveWorkbook.FullName, m_App.ActiveWorkbook.Name);
            DoLookupRemoteCopy(m_DocInfo);
        }

        /// <summary>
        /// The ACL feed is built synchronously from m_DocInfo's entry. Only the ShareDocument call
        /// itself runs through DoOperationASync, which is given RefreshEtag as the callback.
        /// </summary>
        public override void DoShareDocumentsAsync(System.Collections.IEnumerable users, ILocalView.Permission perm)
        {
            if (ShareDocument != null)
            {
                ShareInfoCollection info = new ShareInfoCollection(m_DocInfo.m_DocEntry);
                BuildListOfUsers(users, perm, info.m_Feed);
                DoOperationASync<ShareInfoCollection> proc = new DoOperationASync<ShareInfoCollection>(ShareDocument, info, RefreshEtag);
                proc.StartAction();
            }
        }

        public override void DoOpenLocalCopy(string filePath)
        {
            try
            {
                // The arguments pass UpdateLinks false and ReadOnly false, and the seventh
                // (IgnoreReadOnlyRecommended) true. Failures are logged and not rethrown.
                m_App.Workbooks.Open(filePath, false, false, missing, missing, missing, true);
            }
            catch (System.Exception e)
            {
                TraceWrapper.LogException("DoOpenLocalCopyShared error: " + e.Message, e);
            }
        }

        /// <summary>
        /// Returns the document's alternate link from the entry held in m_DocInfo.
        /// </summary>
        public override string GetInviteUri()
        {
            return m_DocInfo.m_DocEntry.AlternateUri.Content;
        }

        public override void DoOpenDocumentInCloud(DocumentInfo info)
        {
            if (OpenDocumentInCloud != null)
            {
                OpenDocumentInCloud(this, info);
            }
        }

        public override void DoGetDocumentAcl(ShareInfoCollection info)
        {
            if(GetDocumentAcl != null)
            {
                GetDocumentAcl(this, info);
            }
        }

        /// <summary>
        /// Compares FullName with an exact, case-sensitive string comparison.
        /// </summary>
        public override bool IsDocumentOpened(string path)
        {
            foreach (Microsoft.Office.Interop.Excel.Workbook wb in m_App.Workbooks)
            {
                if (wb.FullName == path)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every open workbook whose FullName matches is closed, and its unsaved changes are
        /// discarded.
        /// </summary>
        public override void CloseDocument(string path)
        {
            foreach (Microsoft.Office.Interop.Excel.Workbook wb in m_App.Workbooks)
            {
                if (wb.FullName == path)
                {
                    wb.Close(false, null, false);
                }
            }
        }

        public override void ActivateDocument(string path)
        {
            foreach (Microsoft.Office.Interop.Excel.Workbook wb in m_App.Workbooks)
            {
                if (wb.FullName == path)
                {
                    wb.Activate();
                }
            }
        }

        /// <summary>
        /// File-dialog filter made of description|pattern pairs, one pair for .xls and one for
        /// .xlsx.
        /// </summary>
        public override string SupportedFormats()
        {
            return "Excel|*.xls|Excel 2007|*.xlsx";
        }

        public override Google.Documents.Document.DocumentType DocumentType()
        {
            return Google.Documents.Document.DocumentType.Spreadsheet;
        }

        public override Google.Documents.Document.DownloadType DownloadType()
        {
            return Google.Documents.Document.DownloadType.xls;
        }

        public override bool IsLoggedIn()
        {
            return isLoggedIn;
        }

        /// <summary>
        /// Acts only when xls content is requested for a path ending in ".xlsx". The file is copied
        /// to a temporary name such as a.xlsx&lt;guid&gt;.xls, that copy is opened, and it is saved
        /// back over docPath in Excel's default workbook format so the content matches the
        /// extension. Errors are logged, and alerts are restored in every case.
        /// </summary>
        public override void CastContentToExtension(string docPath, Google.Documents.Document.DownloadType type)
        {
            if (Google.Documents.Document.DownloadType.xls == type && docPath.EndsWith(".xlsx"))
            {
                
                 try
                 {
                     m_App.DisplayAlerts = false;
                     string tempDoc = docPath + Guid.NewGuid().ToString() + ".xls";
                     FileInfo fi = new FileInfo(docPath);
                     // CopyTo returns the FileInfo of the copy, so fi now points at the temporary
                     // file, and the Delete below removes the copy rather than docPath.
                     fi = fi.CopyTo(tempDoc);
                     Workbook workbook = m_App.Workbooks.Open(tempDoc, missing,
                        missing,
                        missing,
                        missing,
                        missing,
                        missing,
                        missing,
                        missing,
                        missing,
                        missing,
                        missing,
                        missing,
                        missing,
                        missing);
                     workbook.SaveAs(docPath,
                        Microsoft.Office.Interop.Excel.XlFileFormat.xlWorkbookDefault,
                        missing,
                        missing,
                        missing,
                        missing,
                        Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange,
                        missing,
                        missing,
                        missing,
                        missing,
                        missing);
                     // After SaveAs the workbook is bound to docPath, so closing with SaveChanges
                     // true writes to docPath, not to the temporary copy.
                     workbook.Close(true, missing, false);
                     fi.Delete();
                 }
                 catch (System.Exception e)
                 {
                     TraceWrapper.LogException("CastContentToExtension error: " + e.Message, e);
                 }
                 finally
                 {
                     m_App.DisplayAlerts = true;
                 }
            }
        }

        /// <summary>
        /// Writes results[0] as a title in the active cell, results[1] as a description one row
        /// below, and a hyperlink to results[2] two rows below. For example, an active cell C5
        /// fills C5, C6 and C7. Without an active cell it starts at A1 of the active sheet. An
        /// array shorter than 3 throws inside the try and is only logged.
        /// </summary>
        public override void InsertSearchResult(string[] results)
        {
            try
            {
                Workbook workbook = m_App.ActiveWorkbook;
                Microsoft.Office.Interop.Excel.Range range = m_App.ActiveCell;
                if (range == null)
                {
                    range = ((Worksheet)workbook.ActiveSheet).Cells[1, 1] as Microsoft.Office.Interop.Excel.Range;                  
                }
                int row = range.Cells.Row;
                int column = range.Cells.Column;
                range.Cells.Value2 = "Title: " + results[0];
                range = ((Worksheet)workbook.ActiveSheet).Cells[row + 1, column] as Microsoft.Office.Interop.Excel.Range;
                range.Cells.Value2 = "Description: " + results[1];
                range = ((Worksheet)workbook.ActiveSheet).Cells[row + 2, column] as Microsoft.Office.Interop.Excel.Range;

                range.Hyperlinks.Add(range, results[2], Type.Missing, Type.Missing, results[2]);
             }
            catch (Exception e)
            {
                TraceWrapper.LogException("InsertSearchResult error: " + e.Message, e);
            }
        }

        
        public delegate void StateNotify(string key);
        public StateNotify m_LoadState;
        public StateNotify m_StoreState;
        /// <summary>
        /// Used to register the local copy after an upload and to look up the remote copy of a
        /// document.
        /// </summary>
        private Utilities.DbOperations m_dbOperations;

        public override void DoAddContact(ContactInfo contact)
        {
            if (AddContact != null)
            {
                AddContact(this, contact); 
            }
        }

        

        #endregion

    }
}
