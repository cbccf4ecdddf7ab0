/*
 * Converts legacy session files, which are XML with an optionally encrypted SessionData section,
 * into objects and item data that it sends to a server through HttpConnector. There are two paths.
 * PublishSession builds a ComponentModel.Session through GetSessionInfo and the
 * GetDocumentClassInfo helpers, then calls its Publish method. ProcessSessionFiles and
 * ProcessSessionFile go through ProcessSession, where GetSessionInfoData fills per-file
 * repositories and SendInfo, SendData, SendComment, Rollback and GetSucceeded run in that order.
 * While parsing, each walker rewrites the XML tree in place: it strips remote ids and binary
 * payloads and swaps elements for summary elements, so the XML that is finally stored depends on
 * the order of these edits. Most failures come back as PublishResult entries rather than as thrown
 * exceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Obnevio.Encryption;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.LegacyConverter.ComponentModel;
using SessionClient;
using static Obnevio.QuickFields.LegacyConverter.ComponentModel.Sample;
using Application = Obnevio.QuickFields.Connection.Models.Application;

namespace Obnevio.QuickFields.LegacyConverter
{
    /// <summary>
    /// Holds no instance state; each call builds its own repositories, so only the
    /// SessionRepository passed to ProcessSession is shared, and only within ProcessSessionFiles.
    /// </summary>
    internal static class SessionSaverUtility
    {
        /// <summary>
        /// DecryptSession compares the SessionData Version attribute against this value: versions
        /// below it, with a missing attribute counting as 1, go through TripleDES, and 3 or above
        /// go through LfEncryptionProvider.
        /// </summary>
        private const int CurrentEncryptionVersion = 3;

        /// <summary>
        /// Handles either a folder or one file. For a folder, every file whose name matches the
        /// extension in any subfolder is processed in listing order, with the console showing
        /// progress such as "3/10  path". A file path is processed only when its extension equals
        /// ext exactly. Any other path adds nothing to results. Each file is published with
        /// isPublishSession true, no document class filter and an empty comment.
        /// </summary>
        public static void ProcessSessionFiles(HttpConnector httpConnector, List<PublishResult> results, string path = @"J:\dev\Quick Fields 8\Tests\Regression Tests", string ext = ".qfx", bool resolveNameConflicts = false)
        {
            SessionRepository sessionRepo = new SessionRepository();
            if (Directory.Exists(path))
            {
                // An ext of ".qfx" gives the search pattern "*.qfx".
                string pttrn = "*" + ext;
                List<string> filenames = Directory.GetFiles(path, pttrn, SearchOption.AllDirectories).ToList();
                int counter = 0;
                foreach (string filename in filenames)
                {
                    counter++;
                    Console.WriteLine("{0}/{1}  {2}", counter, filenames.Count, filename);
                    // Each file's results, including failures, are appended to the caller's list;
                    // one bad file does not stop the loop.
                    results.AddRange(ProcessSession(httpConnector, sessionRepo, filename, true, null, String.Empty, resolveNameConflicts));
                    // SendInfo reads the session at index 0 and GetSucceeded loops over every
                    // stored session, so the repository must be emptied or the next file would
                    // report and link the previous file's session.
                    sessionRepo.Clear();
                }
            }
            else if (File.Exists(path) && Path.GetExtension(path).Equals(ext))
            {
                results.AddRange(ProcessSession(httpConnector, sessionRepo, path, true, null, String.Empty, resolveNameConflicts));
            }
        }

        /// <summary>
        /// Publishes through the ComponentModel objects. The result list holds one entry per
        /// exception caught from Publish, followed by one Created or Updated entry for the session
        /// and for each document class whose status ended as Added or Updated. publishedSession is
        /// null only when the file could not be read or parsed.
        /// </summary>
        public static IEnumerable<PublishResult> PublishSession(HttpConnector connector, string path, bool isPublishSession, HashSet<string> selectedDocumentClasses, string comment, bool resolveNameConflicts, out ComponentModel.Session publishedSession)
        {
            List<PublishResult> results = new List<PublishResult>();
            // Returns null when the XML cannot be loaded or when any step of extraction throws;
            // that case becomes a single FileFormatError result.
            ComponentModel.Session session = GetSessionInfo(path, connector, selectedDocumentClasses, comment);

            if (session == null)
            {
                results.Add(new PublishResult { ObjectName = String.Empty, ObjectType = Connection.ObjectType.None, Status = PublishStatus.FileFormatError, Message = Resource.InvalidSessionFile });
                publishedSession = null;
                return results;
            }

            try
            {
                // With isPublishSession false, the session's own status is cleared to None while
                // its document classes keep theirs. When publishing, a session with no positive
                // RemoteId (status None) becomes ToBeAdded, and one already marked ToBeUpdated
                // keeps that status.
                if (!isPublishSession)
                {
                    session.Status = PublishingStatus.None;
                }
                else if ((session.Status == PublishingStatus.None) && isPublishSession)
                {
                    session.Status = PublishingStatus.ToBeAdded;
                }

                // Comment and ResolveNameConflicts are set just before Publish, so they apply to
                // this publish call.
                session.Comment = comment;
                session.ResolveNameConflicts = resolveNameConflicts;

                session.Publish(connector);
            }
            catch (AggregateException aEx)
            {
                foreach (Exception newEx in aEx.InnerExceptions)
                {
                    PublishResult result = GetResult(newEx);
                    if (result != null)
                    {
                        results.Add(result);
                    }
                }
            }
            catch (Exception ex)
            {
                PublishResult result = GetResult(ex);
                if (result != null)
                {
                    results.Add(result);
                }
            }

            // Runs even after an exception, so items that did succeed before the failure are still
            // reported next to the errors.
            if (session.Status == PublishingStatus.Added || session.Status == PublishingStatus.Updated)
            {
                results.Add(new PublishResult()
                {
                    ObjectName = session.Name,
                    ObjectType = Connection.ObjectType.Session,
                    Status = session.Status == PublishingStatus.Added ? PublishStatus.Created : PublishStatus.Updated,
                });
            }

            // Document classes left out by the selection have status None and produce no entry
            // here.
            foreach (ComponentModel.DocumentClass docClass in session.DocumentClasses)
            {
                if (docClass.Status == PublishingStatus.Added || docClass.Status == PublishingStatus.Updated)
                {
                    results.Add(new PublishResult()
                    {
                        ObjectName = docClass.Name,
                        ObjectType = Connection.ObjectType.DocumentClass,
                        Status = docClass.Status == PublishingStatus.Added ? PublishStatus.Created : PublishStatus.Updated,
                    });
                }
            }

            publishedSession = session;
            return results;
        }

        /// <summary>
        /// Maps an exception type to a PublishStatus and reads the affected item from the
        /// exception's Data under "PubItem". Unknown exception types give PublishFailed. Both
        /// UnauthorizedAccessException and NotSupportedException give NoAccessRight. For example, a
        /// NameConflictException carrying a DocumentClass named "Invoices" gives ObjectName
        /// "Invoices", type DocumentClass and status NameConflict.
        /// </summary>
        private static PublishResult GetResult(Exception ex)
        {
            PublishStatus status = PublishStatus.PublishFailed;
            if (ex is Connection.Exceptions.NoAccessRightException)
            {
                status = PublishStatus.NoAccessRight;
            }
            else if (ex is Connection.Exceptions.NoPrivilegeException)
            {
                status = PublishStatus.NoPrivilege;
            }
            else if (ex is UnauthorizedAccessException || ex is NotSupportedException)
            {
                status = PublishStatus.NoAccessRight;
            }
            else if (ex is Connection.Exceptions.NameConflictException)
            {
                status = PublishStatus.NameConflict;
            }
            else if (ex is Connection.Exceptions.ConnectionFailedException)
            {
                status = PublishStatus.ConnectionError;
            }

            // The as-cast yields null when the entry is missing or is not a PublishingItem; the
            // name then stays empty.
            ComponentModel.PublishingItem item = ex.Data.Contains("PubItem") ? ex.Data["PubItem"] as ComponentModel.PublishingItem : null;
            // Any item that is not a DocumentClass, including a missing one, is reported with
            // ObjectType Session.
            bool isDocClass = item is ComponentModel.DocumentClass;
            string name = string.Empty;
            if (item != null)
            {
                name = isDocClass ? ((ComponentModel.DocumentClass)item).Name : ((ComponentModel.Session)item).Name;
            }

            return new PublishResult
            {
                ObjectName = name,
                ObjectType = isDocClass ? Connection.ObjectType.DocumentClass : Connection.ObjectType.Session,
                Message = ex.Message,
                Status = status,
            };
        }

        /// <summary>
        /// Processes one file with the caller's options on a fresh SessionRepository. A missing
        /// file or one with another extension yields a single FileNotFound result whose message is
        /// Resource.FileNotFound with the path inserted.
        /// </summary>
        public static void ProcessSessionFile(HttpConnector httpConnector, List<PublishResult> results, string path = @"J:\dev\Quick Fields 8\Tests\Regression Tests", string ext = ".qfx", bool isPublishSession = true, HashSet<string> selectedDocumentClasses = null, string comment = "", bool resolveNameConflicts = false)
        {
            SessionRepository sessionRepo = new SessionRepository();
            if (File.Exists(path) && Path.GetExtension(path).Equals(ext))
            {
                results.AddRange(ProcessSession(httpConnector, sessionRepo, path, isPublishSession, selectedDocumentClasses, comment, resolveNameConflicts));
            }
            else
            {
                string message = string.Format(Resource.FileNotFound, path);
                results.Add(new PublishResult { ObjectName = string.Empty, ObjectType = Connection.ObjectType.Session, Status = PublishStatus.FileNotFound, Message = message });
            }
        }

        /// <summary>
        /// Follows InnerException down to the innermost exception, writes its message to the
        /// console and returns it as a PublishFailed result with ObjectType None. For example, an
        /// exception wrapping a second that wraps a third reports the third's message.
        /// </summary>
        private static PublishResult HandleException(Exception ex)
        {
            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
            }

            Console.WriteLine(ex.Message);
            return new PublishResult { ObjectName = string.Empty, ObjectType = Connection.ObjectType.None, Status = PublishStatus.PublishFailed, Message = ex.Message };
        }

        private static ComponentModel.Session GetSessionInfo(string filename, HttpConnector connector, HashSet<string> selectedDocumentClasses, string comment)
        {
            // Built before loading the file, but discarded when loading fails.
            ComponentModel.Session session = new ComponentModel.Session();
            XElement root;
            try
            {
                // Comments, whitespace and processing instructions are dropped, so the sibling
                // walks below see only element nodes between elements.
                XmlReaderSettings settings = new XmlReaderSettings
                {
                    IgnoreComments = true,
                    IgnoreWhitespace = true,
                    IgnoreProcessingInstructions = true,
                };
                using (XmlReader reader = XmlReader.Create(filename, settings))
                {
                    root = XElement.Load(reader);
                }
            }
            catch
            {
                // Any load failure, such as a missing file or malformed XML, returns null without
                // detail; PublishSession turns that into InvalidSessionFile.
                return null;
            }

            try
            {
                XElement security = root.Element("security");
                // XElement.IsEmpty is true for an element with no content, so an empty security or
                // sessionPassword element means the file is read as unencrypted.
                if (security != null && !security.IsEmpty)
                {
                    XElement sessionPassword = security.Element("sessionPassword");
                    if (sessionPassword != null && !sessionPassword.IsEmpty)
                    {
                        XElement sessionData = root.Element("SessionData");
                        // Decryption happens before the walk, so the decrypted elements are parsed
                        // like any other top-level elements.
                        IEnumerable<XElement> elements = DecryptSession(sessionData);
                        // The encrypted element is removed and its decrypted children are appended
                        // at the end of the root, where the walk starting at FirstNode reaches
                        // them after the original elements.
                        sessionData.Remove();
                        root.Add(elements);
                    }
                }
                // Elements are walked by NextNode and removed only after the loop, because a
                // removed node has no parent and its NextNode would be null, which would end the
                // walk early. A non-element sibling also ends the walk, since the as-cast gives
                // null.
                var node = root.FirstNode as XElement;
                var removeNodes = new List<XElement>();
                while (node != null)
                {
                    if (node.Name == "Name")
                    {
                        session.Name = node.Value;
                    }
                    else if (node.Name == "RemoteId")
                    {
                        try
                        {
                            // A RemoteId that is not a number, such as "" or "abc", makes Convert
                            // throw, and the catch sets the id to 0. Only a positive id marks the
                            // session ToBeUpdated.
                            session.Id = Convert.ToInt32(node.Value);
                            if (session.Id > 0)
                            {
                                session.Status = PublishingStatus.ToBeUpdated;
                            }
                        }
                        catch
                        {
                            session.Id = 0;
                        }
                        removeNodes.Add(node);
                    }
                    else if (node.Name == "Description")
                    {
                        session.Description = node.Value;
                    }
                    else if (node.Name == "SessionId")
                    {
                        session.Guid = node.Value;
                    }
                    else if (node.Name == "QFClassManager")
                    {
                        // Each DocumentClass child is parsed, and classes filtered out by the
                        // selection are still added, with status None. Each gets the publish
                        // comment.
                        foreach (var documentClassElement in node.Elements("DocumentClass"))
                        {
                            ComponentModel.DocumentClass documentClass = GetDocumentClassInfo(documentClassElement, connector, selectedDocumentClasses);
                            if (documentClass != null)
                            {
                                documentClass.Comment = comment;
                                session.DocumentClasses.Add(documentClass);
                            }
                        }
                        removeNodes.Add(node);
                    }
                    else if (node.Name == "Scripting")
                    {
                        // GetScriptInfo first replaces the script Document elements with Script
                        // summaries, so the string saved on the next line is the rewritten
                        // Scripting element without script bodies; swapping these two lines would
                        // store the full scripts.
                        session.Scripts.AddRange(GetScriptInfo(node, session));
                        session.ScriptingMetadata = node.ToString();
                    }
                    else if (node.Name == "PreProcesses")
                    {
                        // The helper adds processes and samples straight to session.Processes and
                        // session.Samples, and it also rewrites the PreProcesses element in place.
                        session.Processes.AddRange(GetPreProcessesInfo(connector, node, session));
                    }
                    else if (SessionMetadataManager.IsMetadata(node.Name.ToString(), true))
                    {
                        // The cast of data.Value to Dictionary<string, object> throws when the
                        // metadata value has another type, which sends the whole session down the
                        // null-return path below.
                        var data = SessionMetadataManager.CreateMetadata(node, true);
                        session.Metadata.Add(new Connection.Models.Rest.Metadata { Name = data.Name, Value = (Dictionary<string, object>)data.Value });
                        removeNodes.Add(node);
                    }
                    else if (SessionMetadataManager.IsRemove(node.Name.ToString()))
                    {
                        removeNodes.Add(node);
                    }

                    node = node.NextNode as XElement;
                }

                // The Remove extension detaches every collected node from its parent in one pass,
                // now that the walk is over.
                removeNodes.Remove();
            }
            catch (Exception ex)
            {
                // Any failure during extraction is logged and the whole session is discarded, so
                // one malformed document class or script fails the file.
                HandleException(ex);
                return null;
            }

            return session;
        }

        /// <summary>
        /// Builds a ComponentModel.DocumentClass from its element while rewriting that element.
        /// When a FilePath attribute is present, the class is read from that external file instead,
        /// and all edits below apply to the loaded copy rather than to the session tree. The Name
        /// element and the Type, Action.EnableRunAtStore and UseFirstToken attributes must exist,
        /// or a NullReferenceException escapes to GetSessionInfo's catch.
        /// </summary>
        private static ComponentModel.DocumentClass GetDocumentClassInfo(XElement documentClassElement, HttpConnector connector, HashSet<string> selectedDocumentClasses)
        {
            ComponentModel.DocumentClass documentClass = new ComponentModel.DocumentClass();
            var attribute = documentClassElement.Attribute("FilePath");
            if (attribute != null)
            {
                XmlReaderSettings settings = new XmlReaderSettings
                {
                    IgnoreComments = true,
                    IgnoreWhitespace = true,
                    IgnoreProcessingInstructions = true,
                };
                using (XmlReader reader = XmlReader.Create(attribute.Value, settings))
                {
                    documentClassElement = XElement.Load(reader);
                }
            }

            var templates = new List<XElement>();
            var fieldDefinitions = new List<XElement>();
            var documentPropertiesLocalName = string.Empty;
            var removeNodes = new List<XElement>();

            // Name is read before the selection check because the check matches on it.
            documentClass.Name = documentClassElement.Element("Name").Value;
            documentClass.Description = string.Empty;
            // Type and Action.EnableRunAtStore are removed from the class element. The latter's
            // value is kept in enableRunAtStore and is written back later as the RunOnStore
            // attribute of PostProcesses.
            documentClassElement.Attribute("Type").Remove();
            var enableRunAtStore = Convert.ToBoolean(documentClassElement.Attribute("Action.EnableRunAtStore").Value);
            documentClassElement.Attribute("Action.EnableRunAtStore").Remove();
            documentClass.UseFirstToken = Convert.ToBoolean(documentClassElement.Attribute("UseFirstToken").Value);
            var element = documentClassElement.Element("RemoteId");

            // A missing RemoteId element makes element.Value throw, and a non-numeric one makes
            // Convert throw; both end in the catch with id 0.
            try
            {
                documentClass.Id = Convert.ToInt32(element.Value);
                if (documentClass.Id > 0)
                {
                    documentClass.Status = PublishingStatus.ToBeUpdated;
                }
            }
            catch
            {
                documentClass.Id = 0;
            }
            // RemoteId is queued for removal whether or not it parsed. When the element is
            // missing, the queued entry is null.
            removeNodes.Add(element);

            // With a selection, only exact, case-sensitive name matches are processed; other
            // classes return with status None and their XML left unedited. A null selection
            // processes every class.
            if (selectedDocumentClasses != null && !selectedDocumentClasses.Contains(documentClass.Name))
            {
                documentClass.Status = PublishingStatus.None;
                return documentClass;
            }

            // A class with no positive RemoteId is new, so it is marked ToBeAdded; a class with a
            // positive RemoteId stays ToBeUpdated.
            if (documentClass.Status == PublishingStatus.None)
            {
                documentClass.Status = PublishingStatus.ToBeAdded;
            }

            // hasDescription tracks whether a Description element was present, so that an empty
            // one can be inserted after the walk.
            var hasDescription = false;
            var description = documentClassElement.FirstNode as XElement;
            while (description != null)
            {
                if (description.Name == "Description")
                {
                    documentClass.Description = description.Value;
                    hasDescription = true;
                }
                else if (description.Name == "DocumentLength")
                {
                    if (!description.IsEmpty)
                    {
                        // int.Parse throws on non-numeric text, which fails the whole session; an
                        // empty element leaves the default value.
                        documentClass.DocumentLength = int.Parse(description.Value);
                    }
                }
                else if (description.Name == "Count")
                {
                    if (!description.IsEmpty)
                    {
                        documentClass.Count = int.Parse(description.Value);
                    }
                }
                else if (description.Name == "Identifications" || description.Name == "ImageProcesses" ||
                         description.Name == "EndProcesses" || description.Name == "PostProcesses")
                {
                    // Every Process child of these four sections becomes a process tagged with the
                    // section name, and GetProcessInfo rewrites the element's Type attributes in
                    // place.
                    foreach (var processElement in description.Elements("Process"))
                    {
                        documentClass.Processes.Add(GetProcessInfo(connector, description.Name.ToString(), processElement, documentClass));
                    }
                    if (description.Name == "PostProcesses")
                    {
                        // The value read from Action.EnableRunAtStore moves onto the PostProcesses
                        // element as RunOnStore.
                        documentClass.RunPostProcessesOnStore = enableRunAtStore;
                        description.Add(new XAttribute("RunOnStore", enableRunAtStore));
                    }
                    if (description.Name == "EndProcesses")
                    {
                        // Only the text "True", in any case, enables last-page identification. A
                        // missing Enabled attribute throws.
                        documentClass.UseLastPageIdentification = description.Attribute("Enabled").Value.Equals("True", StringComparison.InvariantCultureIgnoreCase);
                    }
                }
                else if (description.Name == "RevisionProcesses")
                {
                    // settingsKey is dropped before the element is stored as an unformatted XML
                    // string, so the stored text does not contain it.
                    description.Attribute("settingsKey").Remove();
                    documentClass.RevisionProcesses = description.ToString(SaveOptions.DisableFormatting);
                }
                else if (description.Name == "SampleImages")
                {
                    // Each SampleImage may yield an image, text and location sample. Summary
                    // elements for them are collected in tempElements in the order they are
                    // produced.
                    var images = description.Elements("SampleImage");
                    var tempElements = new List<XElement>();
                    foreach (XElement image in images)
                    {
                        var samples = GetSampleProperties(image, documentClass);
                        foreach (Sample sample in samples)
                        {
                            tempElements.Add(CreateNewImageElement(sample));
                        }
                        documentClass.Samples.AddRange(samples);
                    }

                    // DefaultSampleImage becomes a Default attribute on SampleImages and sets
                    // DefaultSample, and the element itself is removed. Non-numeric text throws.
                    var sampleImage = description.Element("DefaultSampleImage");
                    if (sampleImage != null)
                    {
                        description.Add(new XAttribute("Default", sampleImage.Value));
                        documentClass.DefaultSample = Convert.ToInt32(sampleImage.Value);
                    }

                    // AddRange enumerates the lazy Elements query now, before AddFirst inserts the
                    // new SampleImage elements; enumerating after the insert would queue the new
                    // summaries for removal as well.
                    removeNodes.AddRange(images);
                    removeNodes.Add(sampleImage);
                    // The summaries go in front of the originals, and the originals are detached
                    // after the walk, so only the summaries remain.
                    description.AddFirst(tempElements);
                }
                else if (description.Name == "Enabled")
                {
                    // The Enabled child element becomes an attribute of the class element with the
                    // same text. Only "true", in any case, sets Enabled.
                    documentClass.Enabled = description.Value.Equals("true", StringComparison.InvariantCultureIgnoreCase);
                    documentClassElement.Add(new XAttribute("Enabled", description.Value));
                    removeNodes.Add(description);
                }
                else if (description.Name == "RepositoryInfo")
                {
                    // RepositoryInfo supplies the field definitions, templates and local name that
                    // QFDocumentProperties needs. If QFDocumentProperties comes first in the file,
                    // it is built from empty lists. A missing Tags child throws.
                    fieldDefinitions = DocumentClassMetadataManager.GetFieldDefinitions(description, out documentPropertiesLocalName);
                    templates.AddRange(description.Element("Tags").Elements("{Obnevio.BatchProcessor.ComponentModel}TagProperties"));
                    removeNodes.Add(description);
                }
                else if (description.Name == "QFDocumentProperties")
                {
                    // Uses whatever RepositoryInfo values were gathered before this element in
                    // document order.
                    var data = DocumentClassMetadataManager.CreateDocumentPropertiesMetadata(description, fieldDefinitions, templates, documentPropertiesLocalName, true);
                    documentClass.Metadata.Add(new Connection.Models.Rest.Metadata { Name = data.Name, Value = (Dictionary<string, object>)data.Value });
                    removeNodes.Add(description);
                }
                else if (DocumentClassMetadataManager.IsMetadata(description.Name.ToString(), true))
                {
                    var data = DocumentClassMetadataManager.CreateMetadata(description, true);
                    documentClass.Metadata.Add(new Connection.Models.Rest.Metadata { Name = data.Name, Value = (Dictionary<string, object>)data.Value });
                    removeNodes.Add(description);
                }
                else if (DocumentClassMetadataManager.IsRemove(description.Name.ToString()))
                {
                    removeNodes.Add(description);
                }

                description = description.NextNode as XElement;
            }

            // All queued elements are detached in one pass after the walk.
            removeNodes.Remove();

            // Inserts an empty Description directly after Name when none was found, so the stored
            // element always has one.
            if (!hasDescription)
            {
                var nameElement = documentClassElement.Element("Name");
                nameElement.AddAfterSelf(new XElement("Description", string.Empty));
            }
            return documentClass;
        }

        /// <summary>
        /// Runs the repository-based publish for one file. GetSessionInfoData parses the file into
        /// the repositories and returns a result only on failure, in which case nothing is sent.
        /// Otherwise the session is registered, its info and data are sent, comments are applied,
        /// and if SendInfo or SendData produced any entry, everything is rolled back. The created
        /// or updated items are listed last.
        /// </summary>
        private static IList<PublishResult> ProcessSession(HttpConnector httpConnector, SessionRepository sessionRepo, string path, bool isPublishSession, HashSet<string> selectedDocumentClasses, string comment, bool resolveNameConflicts)
        {
            DocumentClassRepository documentClassRepo = new DocumentClassRepository();
            ProcessRepository processRepo = new ProcessRepository();
            ItemDataRepository itemDataRepo = new ItemDataRepository();
            // Maps every document class name in the file, selected or not, to its RemoteId in file
            // order; AddSessionDocumentClassLinks later links the session to the positive ids.
            OrderedDictionary allDocClassNameIds = new OrderedDictionary();

            XmlReaderSettings settings = new XmlReaderSettings
            {
                IgnoreComments = true,
                IgnoreWhitespace = true,
                IgnoreProcessingInstructions = true,
            };

            List<PublishResult> publishResults = new List<PublishResult>();
            Application.Session session = new Application.Session();
            var publishResult = GetSessionInfoData(httpConnector, session, documentClassRepo, processRepo, itemDataRepo, path, isPublishSession, selectedDocumentClasses, allDocClassNameIds, settings);
            // A non-null result means parsing failed; it is returned alone and the repositories
            // are dropped.
            if (publishResult != null)
            {
                return new List<PublishResult> { publishResult };
            }

            sessionRepo.Add(httpConnector, session);

            // Send all the data of this session, this will also send the info and data of the children
            publishResults.AddRange(SendInfo(httpConnector, sessionRepo, documentClassRepo, processRepo, itemDataRepo, resolveNameConflicts, allDocClassNameIds));
            // SendData runs after SendInfo, because the items are sent against the sessions and
            // document classes that SendInfo has just sent.
            publishResults.AddRange(SendData(httpConnector, sessionRepo, documentClassRepo, itemDataRepo));

            // Comments are written to the newest versions before any rollback.
            SendComment(httpConnector, sessionRepo, documentClassRepo, comment);

            // Any entry from SendInfo or SendData is treated as a reason to roll back the whole
            // file.
            if (publishResults.Count > 0)
            {
                publishResults.AddRange(Rollback(httpConnector, sessionRepo, documentClassRepo));
            }

            // Runs after Rollback as well, so it lists whatever Created or Updated statuses the
            // repositories hold at that point.
            publishResults.AddRange(GetSucceeded(sessionRepo, documentClassRepo));

            return publishResults;
        }

        /// <summary>
        /// Update the already created version objects with the appropriate comments.
        /// </summary>
        private static void SendComment(HttpConnector httpConnector, SessionRepository sessionRepo, DocumentClassRepository documentClassRepo, string comment)
        {
            if (string.IsNullOrEmpty(comment))
            {
                // if no comment, there's nothing to do. Leave as is.
                return;
            }

            // Only sessions and classes whose status is Created or Updated get the comment; other
            // statuses are skipped.
            for (var i = 0; i < sessionRepo.Count; i++)
            {
                var sessionStatus = sessionRepo.GetSessionStatus(i);
                if (sessionStatus == PublishStatus.Created || sessionStatus == PublishStatus.Updated)
                {
                    var session = sessionRepo.GetRestSession(i);
                    var versions = httpConnector.GetSessionVersions(session).ToList();
                    // Sorts by VersionNumber in descending order, so versions 1, 3 and 2 become 3,
                    // 2, 1 and version 3 receives the comment. First() throws
                    // InvalidOperationException on an empty list, and nothing in this method
                    // catches it.
                    versions.Sort((v1, v2) => v2.VersionNumber.CompareTo(v1.VersionNumber));
                    var version = versions.First(); //the first version should be the latest created version. This is what we want to change.
                    version.Comment = comment;
                    httpConnector.PutSessionVersion(version);
                }
            }
            for (var i = 0; i < documentClassRepo.Count; i++)
            {
                var documentClassStatus = documentClassRepo.GetDocumentClassStatus(i);
                if (documentClassStatus == PublishStatus.Created || documentClassStatus == PublishStatus.Updated)
                {
                    var documentClass = documentClassRepo.GetRestDocumentClass(i);
                    var versions = httpConnector.GetDocumentClassVersions(documentClass).ToList();
                    versions.Sort((v1, v2) => v2.VersionNumber.CompareTo(v1.VersionNumber));
                    var version = versions.First(); //the first version should be the latest created version. This is what we want to change.
                    version.Comment = comment;
                    httpConnector.PutDocumentClassVersion(version);
                }
            }
        }

        /// <summary>
        /// Lists each session and document class with status Created or Updated and puts its Id, as
        /// text, in Message; all other statuses are left out.
        /// </summary>
        private static IEnumerable<PublishResult> GetSucceeded(SessionRepository sessionRepo, DocumentClassRepository documentClassRepo)
        {
            List<PublishResult> succeededList = new List<PublishResult>();

            for (var i = 0; i < sessionRepo.Count; i++)
            {
                var sessionStatus = sessionRepo.GetSessionStatus(i);
                if (sessionStatus == PublishStatus.Created)
                {
                    var session = sessionRepo.GetSession(i);
                    succeededList.Add(new PublishResult
                    {
                        ObjectName = session.Name,
                        ObjectType = Connection.ObjectType.Session,
                        Status = PublishStatus.Created,
                        Message = session.Id.ToString()
                    });
                }
                else if (sessionStatus == PublishStatus.Updated)
                {
                    var session = sessionRepo.GetSession(i);
                    succeededList.Add(new PublishResult
                    {
                        ObjectName = session.Name,
                        ObjectType = Connection.ObjectType.Session,
                        Status = PublishStatus.Updated,
                        Message = session.Id.ToString()
                    });
                }
            }

            for (var i = 0; i < documentClassRepo.Count; i++)
            {
                var documentClassStatus = documentClassRepo.GetDocumentClassStatus(i);
                if (documentClassStatus == PublishStatus.Created)
                {
                    var documentClass = documentClassRepo.GetDocumentClass(i);
                    succeededList.Add(new PublishResult
                    {
                        ObjectName = documentClass.Name,
                        ObjectType = Connection.ObjectType.DocumentClass,
                        Status = PublishStatus.Created,
                        Message = documentClass.Id.ToString()
                    });
                }
                else if (documentClassStatus == PublishStatus.Updated)
                {
                    var documentClass = documentClassRepo.GetDocumentClass(i);
                    succeededList.Add(new PublishResult
                    {
                        ObjectName = documentClass.Name,
                        ObjectType = Connection.ObjectType.DocumentClass,
                        Status = PublishStatus.Updated,
                        Message = documentClass.Id.ToString()
                    });
                }
            }

            return succeededList;
        }

        /// <summary>
        /// Rolls back document classes before sessions and returns the results of both in that
        /// order.
        /// </summary>
        private static IList<PublishResult> Rollback(HttpConnector httpConnector, SessionRepository sessionRepo, DocumentClassRepository documentClassRepo)
        {
            var results = new List<PublishResult>();
            results.AddRange(documentClassRepo.Rollback(httpConnector));
            results.AddRange(sessionRepo.Rollback(httpConnector));
            return results;
        }

        /// <summary>
        /// Sets the creator SID on the session and on every document class held in the repository.
        /// </summary>
        private static void SetUser(Application.Session session, DocumentClassRepository documentClassRepo, string userName)
        {
            session.CreatorSid = userName;
            foreach (Application.DocumentClass documentClass in documentClassRepo)
            {
                documentClass.CreatorSid = userName;
            }
        }

        /// <summary>
        /// Sends items without data first and then the data itself. The first exception ends the
        /// step and becomes one PublishFailed result, so later items are not sent.
        /// </summary>
        private static IList<PublishResult> SendData(HttpConnector httpConnector, SessionRepository sessionRepo, DocumentClassRepository documentClassRepo, ItemDataRepository itemDataRepo)
        {
            var results = new List<PublishResult>();
            try
            {
                results.AddRange(itemDataRepo.SendWithoutData(httpConnector, documentClassRepo, sessionRepo));
                results.AddRange(itemDataRepo.SendData(httpConnector, documentClassRepo, sessionRepo));
            }
            catch (Exception ex)
            {
                results.Add(HandleException(ex));
            }
            return results;
        }

        /// <summary>
        /// Sends the sessions, then the document classes, then the session-to-class links, then the
        /// processes. Each step needs what the step before it created, and an exception at any step
        /// skips the rest and adds one result.
        /// </summary>
        private static IList<PublishResult> SendInfo(HttpConnector httpConnector, SessionRepository sessionRepo, DocumentClassRepository documentClassRepo, ProcessRepository processRepo, ItemDataRepository itemDataRepo, bool resolveNameConflicts, OrderedDictionary allDocumentClassNameIds)
        {
            var results = new List<PublishResult>();
            try
            {
                results.AddRange(itemDataRepo.SendSessions(httpConnector, sessionRepo, resolveNameConflicts));
                // Index 0 is the only session: ProcessSession adds exactly one, and
                // ProcessSessionFiles clears the repository between files.
                var restSession = sessionRepo.GetRestSession(0);
                // The name-to-id map goes to SendDocumentClasses before the link step reads it.
                results.AddRange(itemDataRepo.SendDocumentClasses(httpConnector, documentClassRepo, allDocumentClassNameIds, restSession, resolveNameConflicts));

                var additionalPublishResult = AddSessionDocumentClassLinks(httpConnector, restSession, documentClassRepo, allDocumentClassNameIds, sessionRepo.GetSessionStatus(0));
                if (additionalPublishResult != null)
                {
                    results.Add(additionalPublishResult);
                }

                results.AddRange(processRepo.Post(httpConnector, documentClassRepo, sessionRepo));
            }
            catch (Exception ex)
            {
                results.Add(HandleException(ex));
            }

            return results;
        }

        /// <summary>
        /// Replaces the session's links to document classes. Existing links are deleted and a link
        /// is made for every entry in the map with a positive id, including classes that were not
        /// selected. For example, {A: 12, B: 0, C: 7} links classes 12 and 7. Returns null on
        /// success and a PublishFailed result on error.
        /// </summary>
        private static PublishResult AddSessionDocumentClassLinks(HttpConnector httpConnector, Connection.Models.Rest.Session restSession, DocumentClassRepository documentClassRepo, OrderedDictionary allDocumentClassNameIds, PublishStatus sessionStatus)
        {
            try
            {
                if (restSession == null)
                {
                    return null;
                }

                // If the session already existed and now we add the document class links to it, those links don't exist. But if we try to delete it, an exception would occur. 
                try
                {
                    // A session that had no links makes the delete throw, which is ignored so the
                    // links can still be added.
                    httpConnector.DeleteSessionDocumentClassLinks(restSession);
                }
                catch
                {
                    // Do nothing. 
                }

                foreach (DictionaryEntry kvp in allDocumentClassNameIds)
                {
                    var id = (int)kvp.Value;
                    if (id > 0)
                    {
                        var documentClass = new Connection.Models.Rest.DocumentClass { Id = id };
                        // Each class is fetched by id before linking, and a failure at any class
                        // ends the loop with an error result, so later classes are not linked.
                        documentClass = httpConnector.GetDocumentClass(documentClass);
                        httpConnector.PutDocumentClassLink(restSession, documentClass);
                    }
                }
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }

            return null;
        }

        /// <summary>
        /// Parses the session file into the repositories. Document classes are always parsed.
        /// Scripts, pre-processes and session metadata are read, and the session's own item data is
        /// stored, only when isPublishSession is true. Returns null on success, FileFormatError
        /// when the XML cannot be loaded, and a PublishFailed result for any later exception, such
        /// as a duplicate class name in the map.
        /// </summary>
        private static PublishResult GetSessionInfoData(HttpConnector httpConnector, Application.Session session, DocumentClassRepository documentClassRepo, ProcessRepository processRepo, ItemDataRepository itemDataRepo, string path, bool isPublishSession, HashSet<string> selectedDocumentClasses, OrderedDictionary allDocumentClassNameIds, XmlReaderSettings settings)
        {
            XElement root;
            try
            {
                using (XmlReader reader = XmlReader.Create(path, settings))
                {
                    root = XElement.Load(reader);
                }
            }
            catch
            {
                return new PublishResult { ObjectName = string.Empty, ObjectType = Connection.ObjectType.None, Status = PublishStatus.FileFormatError, Message = Resource.InvalidSessionFile };
            }

            try
            {
                // Keyed by metadata name, so two elements giving the same name make Add throw.
                var metadata = new Dictionary<string, Connection.Models.Application.Metadata>();
                var itemData = new SessionClient.ItemData(ItemType.Session);

                // Decryption works as in GetSessionInfo: decrypted elements are appended to the
                // root before the walk.
                XElement security = root.Element("security");
                if (security != null && !security.IsEmpty)
                {
                    XElement sessionPassword = security.Element("sessionPassword");
                    if (sessionPassword != null && !sessionPassword.IsEmpty)
                    {
                        XElement sessionData = root.Element("SessionData");
                        IEnumerable<XElement> elements = DecryptSession(sessionData);
                        sessionData.Remove();
                        root.Add(elements);
                    }
                }
                var node = root.FirstNode as XElement;
                var removeNodes = new List<XElement>();
                while (node != null)
                {
                    if (node.Name == "Name")
                    {
                        session.Name = node.Value;
                    }
                    else if (node.Name == "RemoteId")
                    {
                        // Unlike GetSessionInfo, this path sets no status from RemoteId; it only
                        // keeps the number, with 0 for invalid text.
                        try
                        {
                            session.Id = Convert.ToInt32(node.Value);
                        }
                        catch
                        {
                            session.Id = 0;
                        }
                        removeNodes.Add(node);
                    }
                    else if (node.Name == "Description")
                    {
                        session.Description = node.Value;
                    }
                    else if (node.Name == "QFClassManager")
                    {
                        // The class elements are rewritten and replaced by a DocumentClasses list
                        // inserted before this node, which is itself removed after the walk.
                        GetDocumentClassesInfoData(httpConnector, documentClassRepo, processRepo, itemDataRepo, node, selectedDocumentClasses, allDocumentClassNameIds);
                        removeNodes.Add(node);
                    }
                    else if (node.Name == "Scripting")
                    {
                        if (isPublishSession)
                        {
                            // -1 is the parent index for session-level items, while document class
                            // items use their class's index.
                            GetScriptsInfoData(node, -1, itemDataRepo);
                        }
                    }
                    else if (node.Name == "PreProcesses")
                    {
                        if (isPublishSession)
                        {
                            GetPreprocessesInfoData(httpConnector, node, -1, processRepo, itemDataRepo);
                        }
                    }
                    else if (SessionMetadataManager.IsMetadata(node.Name.ToString(), true))
                    {
                        if (isPublishSession)
                        {
                            var data = SessionMetadataManager.CreateMetadata(node, true);
                            // Metadata elements are always removed from the XML, but they are
                            // collected only when publishing the session.
                            metadata.Add(data.Name, data);
                        }
                        removeNodes.Add(node);
                    }
                    else if (SessionMetadataManager.IsRemove(node.Name.ToString()))
                    {
                        removeNodes.Add(node);
                    }

                    node = node.NextNode as XElement;
                }

                // Removal happens before validation and serialization, so the stored XML lacks
                // RemoteId, QFClassManager and metadata elements.
                removeNodes.Remove();

                // An invalid metadata set is thrown as InvalidSessionFile, which the catch turns
                // into a PublishFailed result.
                if (isPublishSession && !SessionMetadataManager.IsValid(metadata))
                {
                    throw new Exception(Resource.InvalidSessionFile);
                }

                if (isPublishSession)
                {
                    itemData.SetId(session.Id);
                    itemData.SetName(session.Name);
                    itemData.SetMetadata(ConvertMetadata(metadata));
                    // The session data is the whole rewritten root, including the inserted
                    // DocumentClasses list and the summarized scripts and samples.
                    itemData.SetData(root.ToString());
                    itemDataRepo.Add(itemData, -1);
                }

                return null;
            }
            catch (Exception ex)
            {
                return HandleException(ex);
            }
        }

        /// <summary>
        /// Decrypts the SessionData text and returns the child elements of the decrypted root. The
        /// format is chosen by the Version attribute: below CurrentEncryptionVersion it is Base64
        /// text decrypted with TripleDES, otherwise it is text that LfEncryptionProvider decrypts.
        /// </summary>
        private static IEnumerable<XElement> DecryptSession(XElement sessionDataElement)
        {
            int version = 1;
            if (sessionDataElement.Attribute("Version") != null)
            {
                version = Convert.ToInt32(sessionDataElement.Attribute("Version").Value);
            }

            if (version < CurrentEncryptionVersion)
            {
                // Convert.FromBase64String throws FormatException for text that is not Base64,
                // which ends the parse of the session.
                using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(sessionDataElement.Value)))
                {
                    // The FIPSUtil scope is held open for the whole decryption and disposed at the
                    // end.
                    using (FIPSUtil.OverrideForDecryptions())
                    {
                        using (TripleDESCryptoServiceProvider cSP = new TripleDESCryptoServiceProvider())
                        {
                            // TripleDES's smallest legal key size is 128 bits, so minKeySize / 8
                            // is 16, and the first 16 characters of Key are encoded as the key
                            // bytes.
                            int minKeySize = cSP.LegalKeySizes[0].MinSize;
                            byte[] bytes = new byte[minKeySize / 8];
                            // The UTF-8 overload counts characters, so a Key shorter than 16
                            // characters makes this throw.
                            Encoding.UTF8.GetBytes(Key, 0, minKeySize / 8, bytes, 0);
                            cSP.Key = bytes;
                            // ECB with PKCS7 padding must match the settings used to write these
                            // files; other settings fail with a CryptographicException or produce
                            // garbage.
                            cSP.Mode = CipherMode.ECB;
                            cSP.Padding = PaddingMode.PKCS7;
                            try
                            {
                                using (ICryptoTransform cT = cSP.CreateDecryptor())
                                using (CryptoStream cS = new CryptoStream(ms, cT, CryptoStreamMode.Read))
                                {
                                    // XElement.Load reads the whole tree before the streams are
                                    // disposed, so the returned Elements sequence works only on
                                    // the in-memory tree.
                                    return XElement.Load(cS).Elements();
                                }
                            }
                            catch (CryptographicException ex)
                            {
                                throw ex;
                            }
                        }
                    }
                }
            }
            else
            {
                // The decrypted string is turned back into a stream so that XElement.Load can
                // parse it.
                using (var stream = Helper.GenerateStreamFromString(LfEncryptionProvider.Decrypt(sessionDataElement.Value)))
                {
                    return XElement.Load(stream).Elements();
                }
            }
        }

        /// <summary>
        /// Copies each Application metadata entry into a REST Metadata under the same key, keeping
        /// its name. The value must be a Dictionary&lt;string, object&gt;, or the cast throws.
        /// </summary>
        internal static IDictionary<string, Connection.Models.Rest.Metadata> ConvertMetadata(IDictionary<string, Application.Metadata> metadata)
        {
            var data = new Dictionary<string, Connection.Models.Rest.Metadata>();

            foreach (var pair in metadata)
            {
                var meta = new Connection.Models.Rest.Metadata { Name = pair.Value.Name, Value = (Dictionary<string, object>)pair.Value.Value };
                data.Add(pair.Key, meta);
            }

            return data;
        }

        private static void GetDocumentClassesInfoData(HttpConnector httpConnector, DocumentClassRepository documentClassRepo, ProcessRepository processRepo, ItemDataRepository itemDataRepo, XElement node, HashSet<string> selectedDocumentClasses, OrderedDictionary allDocumentClassNameIds)
        {
            // Counts only the classes added to documentClassRepo, so it is the index later items
            // use to find their parent. For example, with A selected, B not and C selected, A gets
            // 0 and C gets 1.
            var itemCount = 0;
            // Lists every class, selected or not, as a relative file path; the QFClassManager
            // element it replaces in the stored XML is removed by the caller.
            var documentClassesElement = new XElement("DocumentClasses");
            var documentClassElements = node.Elements("DocumentClass");
            foreach (var documentClassElement in documentClassElements)
            {
                var documentClass = GetDocumentClassInfoData(httpConnector, documentClassElement, itemCount, processRepo, itemDataRepo, selectedDocumentClasses, allDocumentClassNameIds, out string documentClassName);

                // For a class named "Invoices", the element text is Path.Combine("Invoices",
                // "Invoices.xml"), which is "Invoices\Invoices.xml" on Windows.
                var documentClassNameElement = new XElement("DocumentClass", Path.Combine(documentClassName, documentClassName + ".xml"));
                documentClassNameElement.SetAttributeValue("Name", documentClassName);
                documentClassesElement.Add(documentClassNameElement);

                // A null result means the class was left out by the selection; it appears in the
                // list but is not added or counted.
                if (documentClass != null)
                {
                    documentClassRepo.Add(httpConnector, documentClass);
                    itemCount++;
                }
            }
            // Inserted before the QFClassManager node, behind the caller's NextNode walk, so the
            // walk does not visit it.
            node.AddBeforeSelf(documentClassesElement);
        }

        /// <summary>
        /// Turns every Document element under Scripting into a Script and a Script summary element,
        /// then rewrites Project. Documents are removed at any depth, Folder children of Project
        /// are dropped, each Reference loses its Path child, and the summaries are appended under a
        /// new Scripts element. A missing Project throws InvalidSessionFile after the documents are
        /// already gone.
        /// </summary>
        private static IEnumerable<ComponentModel.Script> GetScriptInfo(XElement scriptElement, PublishingItem publishingParent)
        {
            var scripts = new List<ComponentModel.Script>();
            var scriptsElement = new XElement("Scripts");
            var documentElements = scriptElement.Descendants("Document");
            foreach (var documentElement in documentElements)
            {
                // Climbs the enclosing Folder elements to build the relative path. For
                // Project/Folder Name="Lib"/Folder Name="Util"/Document Name="a.cs", path becomes
                // "Util\" and then "Lib\Util\", the climb stops at Project, and GetScriptData
                // appends "a.cs" to give "Lib\Util\a.cs".
                var node = documentElement.Parent;
                var path = string.Empty;
                while (node.Name.ToString().Equals("Folder"))
                {
                    path = node.Attribute("Name").Value + "\\" + path;
                    node = node.Parent;
                }
                // GetScriptData always creates a ScriptData, so the cast yields it; its failures,
                // such as bad sizes, propagate.
                var scriptData = GetScriptData(path, documentElement) as ScriptData;
                scriptsElement.Add(CreateNewScriptElement(scriptData));

                scripts.Add(new ComponentModel.Script(publishingParent)
                {
                    CompressedSize = scriptData.GetCompressedSize(),
                    Enabled = scriptData.GetEnabled(),
                    Id = scriptData.GetId(),
                    Path = scriptData.GetPath(),
                    RawSize = scriptData.GetRawSize(),
                    Data = scriptData.GetData(),
                    Status = scriptData.GetId() > 0 ? PublishingStatus.ToBeUpdated : PublishingStatus.ToBeAdded
                });
            }
            // The Remove extension copies the lazy Descendants sequence first, so every Document
            // is detached even though the tree changes during removal.
            documentElements.Remove();

            var removeNodes = new List<XElement>();
            var project = scriptElement.Element("Project");

            if (project == null)
            {
                throw new Exception(Resource.InvalidSessionFile);
            }

            var scriptNode = project.FirstNode as XElement;
            while (scriptNode != null)
            {
                // References stay but lose their Path child, and Folders, now holding no
                // documents, are queued for removal.
                if (scriptNode.Name == "Reference")
                {
                    XElement path = scriptNode.Element("Path");
                    if (path != null)
                    {
                        removeNodes.Add(path);
                    }
                }
                else if (scriptNode.Name == "Folder")
                {
                    removeNodes.Add(scriptNode);
                }

                scriptNode = scriptNode.NextNode as XElement;
            }

            removeNodes.Remove();
            // The summaries are added after the folder cleanup, under Project.
            project.Add(scriptsElement);
            return scripts;
        }

        /// <summary>
        /// Same rewrite of the Scripting element as GetScriptInfo, but each script is added to
        /// itemDataRepo under countParent instead of being returned.
        /// </summary>
        private static void GetScriptsInfoData(XElement scriptingElement, int countParent, ItemDataRepository itemDataRepo)
        {
            var scriptsElement = new XElement("Scripts");
            var documentElements = scriptingElement.Descendants("Document");
            foreach (var documentElement in documentElements)
            {
                var node = documentElement.Parent;
                var path = string.Empty;
                while (node.Name.ToString().Equals("Folder"))
                {
                    path = node.Attribute("Name").Value + "\\" + path;
                    node = node.Parent;
                }
                var scriptData = GetScriptData(path, documentElement) as ScriptData;
                itemDataRepo.Add(scriptData, countParent);
                scriptsElement.Add(CreateNewScriptElement(scriptData));
            }
            documentElements.Remove();

            var removeNodes = new List<XElement>();
            var project = scriptingElement.Element("Project");

            if (project == null)
            {
                throw new Exception(Resource.InvalidSessionFile);
            }

            var scriptNode = project.FirstNode as XElement;
            while (scriptNode != null)
            {
                if (scriptNode.Name == "Reference")
                {
                    XElement path = scriptNode.Element("Path");
                    if (path != null)
                    {
                        removeNodes.Add(path);
                    }
                }
                else if (scriptNode.Name == "Folder")
                {
                    removeNodes.Add(scriptNode);
                }

                scriptNode = scriptNode.NextNode as XElement;
            }

            removeNodes.Remove();
            project.Add(scriptsElement);
        }

        /// <summary>
        /// Walks the PreProcesses children. Each Process becomes a process on the session. Each
        /// SampleEDoc or SampleImage with child elements becomes samples on the session, with
        /// summary elements inserted before it. Every SampleEDoc and SampleImage original, even an
        /// empty one, is removed at the end. The returned list stays empty, because the processes
        /// are added to session.Processes directly.
        /// </summary>
        private static IEnumerable<Connection.Models.Rest.Process> GetPreProcessesInfo(HttpConnector connector, XElement preprocessElement, ComponentModel.Session session)
        {
            var processes = new List<Connection.Models.Rest.Process>();

            var tempElements = new List<XElement>();

            XElement preprocessNode = preprocessElement.FirstNode as XElement;
            while (preprocessNode != null)
            {
                // Elements of any other name, except Process, are skipped and stay in the XML
                // unchanged.
                if (preprocessNode.Name != "SampleEDoc" && preprocessNode.Name != "SampleImage")
                {
                    if (preprocessNode.Name == "Process")
                    {
                        Connection.Models.Rest.Process process = GetProcessInfo(connector, "PreProcesses", preprocessNode, session);
                        session.Processes.Add(process);
                    }
                    preprocessNode = preprocessNode.NextNode as XElement;
                }
                else
                {
                    // An empty sample element produces nothing but is still removed below.
                    if (preprocessNode.HasElements)
                    {
                        if (preprocessNode.Name == "SampleEDoc")
                        {
                            var sample = GetEDocProperties(preprocessNode, session);
                            session.Samples.Add(sample);

                            // Summaries go before the current node, which the forward NextNode
                            // walk has already passed, so they are not parsed again.
                            preprocessNode.AddBeforeSelf(CreateNewEDocElement(sample));
                        }
                        else
                        {
                            // One SampleImage can yield up to three samples (image, text,
                            // locations), each with its own summary element.
                            var samples = GetSampleProperties(preprocessNode, session);
                            foreach (Sample sample in samples)
                            {
                                preprocessNode.AddBeforeSelf(CreateNewImageElement(sample));
                            }
                            session.Samples.AddRange(samples);
                        }
                    }

                    // The original is queued rather than removed now, so that NextNode on the next
                    // line still works.
                    tempElements.Add(preprocessNode);
                    preprocessNode = preprocessNode.NextNode as XElement;
                }
            }

            tempElements.Remove();

            return processes;
        }

        /// <summary>
        /// Same walk as GetPreProcessesInfo, but processes go to processRepo with parent index -1,
        /// and sample data goes to itemDataRepo under countParent.
        /// </summary>
        private static void GetPreprocessesInfoData(HttpConnector httpConnector, XElement preprocessElement, int countParent, ProcessRepository processRepo, ItemDataRepository itemDataRepo)
        {
            var tempElements = new List<XElement>();

            XElement preprocessNode = preprocessElement.FirstNode as XElement;
            while (preprocessNode != null)
            {
                if (preprocessNode.Name != "SampleEDoc" && preprocessNode.Name != "SampleImage")
                {
                    if (preprocessNode.Name == "Process")
                    {
                        // The process is built with the session as its parent type, and any
                        // master-form samples it contains are added to itemDataRepo.
                        processRepo.Add(GetProcessInfo(httpConnector, "PreProcesses", preprocessNode, itemDataRepo, countParent, ItemType.Session), -1);
                    }
                    preprocessNode = preprocessNode.NextNode as XElement;
                }
                else
                {
                    if (preprocessNode.HasElements)
                    {
                        if (preprocessNode.Name == "SampleEDoc")
                        {
                            // GetEDocProperties adds the sample to itemDataRepo itself; the result
                            // is used here only for the summary element.
                            var sampleData = GetEDocProperties(preprocessNode, countParent, itemDataRepo) as SampleData;
                            preprocessNode.AddBeforeSelf(CreateNewEDocElement(sampleData));
                        }
                        else
                        {
                            // GetImageProperties also adds each sample to itemDataRepo; the loop
                            // only builds summaries.
                            var itemSamples = GetImageProperties(preprocessNode, countParent, itemDataRepo, ItemType.Session);
                            foreach (SampleData sample in itemSamples)
                            {
                                preprocessNode.AddBeforeSelf(CreateNewImageElement(sample));
                            }
                        }
                    }

                    tempElements.Add(preprocessNode);
                    preprocessNode = preprocessNode.NextNode as XElement;
                }
            }

            tempElements.Remove();
        }

        /// <summary>
        /// Builds a Script summary whose text is the file name and whose attributes hold the full
        /// relative path, the enabled flag and both sizes. For "Lib\Util\a.cs" on Windows the text
        /// is "a.cs".
        /// </summary>
        private static XElement CreateNewScriptElement(ScriptData scriptData)
        {
            XElement script = new XElement("Script", Path.GetFileName(scriptData.GetPath()));
            script.SetAttributeValue("Path", scriptData.GetPath());
            script.SetAttributeValue("Enabled", scriptData.GetEnabled());
            script.SetAttributeValue("RawSize", scriptData.GetRawSize());
            script.SetAttributeValue("CompressedSize", scriptData.GetCompressedSize());
            return script;
        }

        /// <summary>
        /// Builds a SampleImage summary whose text is a page file name chosen by sample type. Page
        /// 2 gives "Page2.txt" for text, "Page2.loc" for locations and, for an image with extension
        /// ".tif", "Page2.tif". The Id attribute is the page number, not the remote id.
        /// </summary>
        private static XElement CreateNewImageElement(Sample image)
        {
            string path;
            if (image.Type == SampleType.Text)
            {
                path = "Page" + image.PageNumber.ToString() + ".txt";
            }
            else if (image.Type == SampleType.Location)
            {
                path = "Page" + image.PageNumber.ToString() + ".loc";
            }
            else
            {
                path = "Page" + image.PageNumber.ToString() + image.Extension;
            }
            XElement sampleImage = new XElement("SampleImage", path);
            sampleImage.SetAttributeValue("Name", image.Name);
            sampleImage.SetAttributeValue("Type", image.GetSampleTypeAsString());
            // Id carries the page number, which is the value matched against the Page file name
            // above.
            sampleImage.SetAttributeValue("Id", image.PageNumber);
            sampleImage.SetAttributeValue("Extension", image.Extension);
            return sampleImage;
        }

        /// <summary>
        /// Same summary as the Sample overload, with the type decided by comparing the item type to
        /// the dictionary names for SampleText and Locations.
        /// </summary>
        private static XElement CreateNewImageElement(SampleData image)
        {
            string path;
            if (image.GetItemType() == SessionClient.Dictionary.Instance.LookUpItemType(ItemType.SampleText))
            {
                path = "Page" + image.GetPageNumber().ToString() + ".txt";
            }
            else if (image.GetItemType() == SessionClient.Dictionary.Instance.LookUpItemType(ItemType.Locations))
            {
                path = "Page" + image.GetPageNumber().ToString() + ".loc";
            }
            else
            {
                path = "Page" + image.GetPageNumber().ToString() + image.GetExtension();
            }
            XElement sampleImage = new XElement("SampleImage", path);
            sampleImage.SetAttributeValue("Name", image.GetName());
            sampleImage.SetAttributeValue("Type", image.GetItemType());
            sampleImage.SetAttributeValue("Id", image.GetPageNumber());
            sampleImage.SetAttributeValue("Extension", image.GetExtension());
            return sampleImage;
        }

        /// <summary>
        /// Builds a SampleEDoc summary whose text is the document's name; unlike image summaries,
        /// the name is not derived from the page.
        /// </summary>
        private static XElement CreateNewEDocElement(SampleData edoc)
        {
            string name = edoc.GetName();
            XElement sampleImage = new XElement("SampleEDoc", name);
            sampleImage.SetAttributeValue("Name", edoc.GetName());
            sampleImage.SetAttributeValue("Type", edoc.GetItemType());
            sampleImage.SetAttributeValue("Id", edoc.GetPageNumber());
            sampleImage.SetAttributeValue("Extension", edoc.GetExtension());
            return sampleImage;
        }

        private static XElement CreateNewEDocElement(Sample edoc)
        {
            string name = edoc.Name;
            XElement sampleImage = new XElement("SampleEDoc", name);
            sampleImage.SetAttributeValue("Name", edoc.Name);
            sampleImage.SetAttributeValue("Type", edoc.GetSampleTypeAsString());
            sampleImage.SetAttributeValue("Id", edoc.PageNumber);
            sampleImage.SetAttributeValue("Extension", edoc.Extension);
            return sampleImage;
        }

        /// <summary>
        /// Data-path version of GetDocumentClassInfo. The class name and id are recorded in
        /// allDocumentClassNameIds before the selection check, and null is returned for a class
        /// that was not selected. Metadata must pass IsValid, or InvalidSessionFile is thrown. The
        /// rewritten class element is stored as item data under countParent. DocumentLength, Count
        /// and UseFirstToken are not read here and stay in the stored XML.
        /// </summary>
        private static Application.DocumentClass GetDocumentClassInfoData(HttpConnector httpConnector, XElement documentClassElement, int countParent, ProcessRepository processRepo, ItemDataRepository itemDataRepo, HashSet<string> selectedDocumentClasses, OrderedDictionary allDocumentClassNameIds, out string documentClassName)
        {
            var documentClass = new Application.DocumentClass();
            var metadata = new Dictionary<string, Connection.Models.Application.Metadata>();
            var itemData = new SessionClient.ItemData(ItemType.DocumentClass);

            // With a FilePath attribute, the external file's element replaces the inline one, and
            // only that copy is edited and stored.
            var attribute = documentClassElement.Attribute("FilePath");
            if (attribute != null)
            {
                XmlReaderSettings settings = new XmlReaderSettings
                {
                    IgnoreComments = true,
                    IgnoreWhitespace = true,
                    IgnoreProcessingInstructions = true,
                };
                using (XmlReader reader = XmlReader.Create(attribute.Value, settings))
                {
                    documentClassElement = XElement.Load(reader);
                }
            }

            var templates = new List<XElement>();
            var fieldDefinitions = new List<XElement>();
            var documentPropertiesLocalName = string.Empty;
            var removeNodes = new List<XElement>();

            documentClass.Name = documentClassElement.Element("Name").Value;
            documentClass.Description = string.Empty;
            documentClassName = documentClass.Name;
            // Type and Action.EnableRunAtStore must exist, or a NullReferenceException escapes to
            // GetSessionInfoData's catch.
            documentClassElement.Attribute("Type").Remove();
            var enableRunAtStore = Convert.ToBoolean(documentClassElement.Attribute("Action.EnableRunAtStore").Value);
            documentClassElement.Attribute("Action.EnableRunAtStore").Remove();
            // A missing or non-numeric RemoteId ends in the catch, which gives id 0.
            var element = documentClassElement.Element("RemoteId");
            try
            {
                documentClass.Id = Convert.ToInt32(element.Value);
            }
            catch
            {
                documentClass.Id = 0;
            }
            removeNodes.Add(element);

            // OrderedDictionary.Add throws ArgumentException for a repeated name, so two classes
            // with the same name fail the file.
            allDocumentClassNameIds.Add(documentClass.Name, documentClass.Id);

            // Returning here skips the walk and the item data, so an unselected class is only
            // listed and linked by its id.
            if (selectedDocumentClasses != null && !selectedDocumentClasses.Contains(documentClass.Name))
            {
                return null;
            }

            var hasDescription = false;
            var description = documentClassElement.FirstNode as XElement;
            while (description != null)
            {
                if (description.Name == "Description")
                {
                    documentClass.Description = description.Value;
                    hasDescription = true;
                }
                else if (description.Name == "Identifications" || description.Name == "ImageProcesses" ||
                    description.Name == "EndProcesses" || description.Name == "PostProcesses")
                {
                    // Processes go to processRepo under this class's index, with each Type
                    // attribute rewritten in place.
                    var processElements = description.Elements("Process");
                    foreach (XElement processElement in processElements)
                    {
                        processRepo.Add(GetProcessInfo(httpConnector, description.Name.ToString(), processElement, itemDataRepo, countParent, ItemType.DocumentClass), countParent);
                    }
                    if (description.Name == "PostProcesses")
                    {
                        // Moves the value of the removed Action.EnableRunAtStore attribute onto
                        // PostProcesses.
                        description.Add(new XAttribute("RunOnStore", enableRunAtStore));
                    }
                }
                else if (description.Name == "RevisionProcesses")
                {
                    // Only settingsKey is removed; the RevisionProcesses element stays in the
                    // stored XML.
                    description.Attribute("settingsKey").Remove();
                }
                else if (description.Name == "SampleImages")
                {
                    // GetImageProperties stores each sample in itemDataRepo; only the summaries
                    // are collected here.
                    var images = description.Elements("SampleImage");
                    var tempElements = new List<XElement>();
                    foreach (XElement image in images)
                    {
                        var sampleImages = GetImageProperties(image, countParent, itemDataRepo, ItemType.DocumentClass);

                        foreach (SampleData sample in sampleImages)
                        {
                            tempElements.Add(CreateNewImageElement(sample));
                        }
                    }

                    var sampleImage = description.Element("DefaultSampleImage");
                    if (sampleImage != null)
                    {
                        description.Add(new XAttribute("Default", sampleImage.Value));
                    }

                    // Enumerated before AddFirst, so the new SampleImage summaries are not queued
                    // for removal.
                    removeNodes.AddRange(images);
                    removeNodes.Add(sampleImage);
                    description.AddFirst(tempElements);
                }
                else if (description.Name == "Enabled")
                {
                    // The Enabled element's text is copied unchanged as an attribute of the class
                    // element.
                    documentClassElement.Add(new XAttribute("Enabled", description.Value));
                    removeNodes.Add(description);
                }
                else if (description.Name == "RepositoryInfo")
                {
                    // Must come before QFDocumentProperties in the file, or that metadata is built
                    // from empty definitions and templates.
                    fieldDefinitions = DocumentClassMetadataManager.GetFieldDefinitions(description, out documentPropertiesLocalName);
                    templates.AddRange(description.Element("Tags").Elements("{Obnevio.BatchProcessor.ComponentModel}TagProperties"));
                    removeNodes.Add(description);
                }
                else if (description.Name == "QFDocumentProperties")
                {
                    var data = DocumentClassMetadataManager.CreateDocumentPropertiesMetadata(description, fieldDefinitions, templates, documentPropertiesLocalName, true);
                    metadata.Add(data.Name, data);
                    removeNodes.Add(description);
                }
                else if (DocumentClassMetadataManager.IsMetadata(description.Name.ToString(), true))
                {
                    var data = DocumentClassMetadataManager.CreateMetadata(description, true);
                    metadata.Add(data.Name, data);
                    removeNodes.Add(description);
                }
                else if (DocumentClassMetadataManager.IsRemove(description.Name.ToString()))
                {
                    removeNodes.Add(description);
                }

                description = description.NextNode as XElement;
            }

            removeNodes.Remove();

            if (!hasDescription)
            {
                var nameElement = documentClassElement.Element("Name");
                nameElement.AddAfterSelf(new XElement("Description", string.Empty));
            }

            // Validation runs after the walk, once all metadata has been collected.
            if (!DocumentClassMetadataManager.IsValid(metadata))
            {
                throw new Exception(Resource.InvalidSessionFile);
            }

            itemData.SetId(documentClass.Id);
            itemData.SetName(documentClass.Name);
            itemData.SetMetadata(ConvertMetadata(metadata));
            // The stored data is the class element after all removals and rewrites above.
            itemData.SetData(documentClassElement.ToString());
            itemDataRepo.Add(itemData, countParent);
            return documentClass;
        }

        /// <summary>
        /// Builds a ScriptData from a Document element and its folder path prefix. A missing or
        /// invalid RemoteId gives id 0. A missing Enabled attribute means enabled. The Code child
        /// and its CompressedSize and RawSize attributes are required, and non-numeric sizes throw
        /// with the matching resource message. The Code text is stored as the compressed data.
        /// </summary>
        private static ItemData GetScriptData(string path, XElement documentElement)
        {
            SessionClient.ItemData itemData = new ScriptData();
            var id = 0;
            try
            {
                id = Convert.ToInt32(documentElement.Element("RemoteId").Value);
            }
            catch
            {
                // do nothing, 0 is correct
            }
            itemData.SetId(id);
            XAttribute attribute = documentElement.Attribute("Name");
            // Appends the Document's Name to the folder prefix; for prefix "Lib\" and name "a.cs"
            // the path is "Lib\a.cs".
            path += string.Format(attribute.Value);
            (itemData as ScriptData).SetPath(path);
            attribute = documentElement.Attribute("Enabled");
            // Only "true" in any case, or no attribute, enables the script; any other text
            // disables it.
            if (attribute == null || attribute.Value.Equals("true", StringComparison.CurrentCultureIgnoreCase))
            {
                (itemData as ScriptData).SetEnabled(true);
            }
            else
            {
                (itemData as ScriptData).SetEnabled(false);
            }
            XElement codeElement = documentElement.Element("Code");
            attribute = codeElement.Attribute("CompressedSize");
            var size = 0;
            // TryParse fails on text such as "" or "12kb", which is reported through
            // InvalidScriptCompressedSize rather than a FormatException.
            if (Int32.TryParse(attribute.Value, out size))
            {
                (itemData as ScriptData).SetCompressedSize(size);
            }
            else
            {
                throw new Exception(Resource.InvalidScriptCompressedSize);
            }
            attribute = codeElement.Attribute("RawSize");
            if (Int32.TryParse(attribute.Value, out size))
            {
                (itemData as ScriptData).SetRawSize(size);
            }
            else
            {
                throw new Exception(Resource.InvalidScriptRawSize);
            }
            (itemData as ScriptData).SetCompressedData(codeElement.Value);
            return itemData;
        }

        /// <summary>
        /// Reads one SampleImage element into up to three Samples that share its page number and
        /// name: an image, a text and a location sample. Each is created only when its Image, Text
        /// or Locations child has child elements. A sample with a positive remote id is
        /// ToBeUpdated, and any other is ToBeAdded.
        /// </summary>
        private static IEnumerable<Sample> GetSampleProperties(XElement element, PublishingItem pubParent)
        {
            var image = new SampleData(ItemType.SampleImage);
            var text = new SampleData(ItemType.SampleText);
            var locations = new SampleData(ItemType.Locations);
            var isImage = false;
            var isText = false;
            var isLocations = false;

            // Child order does not matter, because all values are collected before the Samples are
            // built.
            XElement node = element.FirstNode as XElement;
            while (node != null)
            {
                if (node.Name == "RemoteId")
                {
                    try
                    {
                        // An invalid id keeps whatever id the SampleData already held, while
                        // GetImageProperties resets it to 0.
                        image.SetId(Convert.ToInt32(node.Value));
                    }
                    catch
                    {
                        // Keep value as is.
                    }
                }
                else if (node.Name == "TextRemoteId")
                {
                    try
                    {
                        text.SetId(Convert.ToInt32(node.Value));
                    }
                    catch
                    {
                        // Keep value as is.
                    }
                }
                else if (node.Name == "LocRemoteId")
                {
                    try
                    {
                        locations.SetId(Convert.ToInt32(node.Value));
                    }
                    catch
                    {
                        // Keep value as is.
                    }
                }
                else if (node.Name == "Extension")
                {
                    // The .txt and .loc extensions are set only when an Extension element exists;
                    // otherwise the text and location samples have no extension.
                    string extension = node.Value;
                    image.SetExtension(extension);
                    text.SetExtension(".txt");
                    locations.SetExtension(".loc");
                }
                else if (node.Name == "Image")
                {
                    if (node.HasElements)
                    {
                        image.SetImageData(node);
                        isImage = true;
                    }
                }
                else if (node.Name == "Id")
                {
                    // The Id element is the page number shared by all three samples; non-numeric
                    // text throws and fails the session.
                    int id = Convert.ToInt32(node.Value);
                    image.SetPageNumber(id);
                    text.SetPageNumber(id);
                    locations.SetPageNumber(id);
                }
                else if (node.Name == "Name")
                {
                    string name = node.Value;
                    image.SetName(name);
                    text.SetName(name);
                    locations.SetName(name);
                }
                else if (node.Name == "Text")
                {
                    if (node.HasElements)
                    {
                        text.SetImageData(node);
                        isText = true;
                    }
                }
                else if (node.Name == "Locations")
                {
                    if (node.HasElements)
                    {
                        locations.SetImageData(node);
                        isLocations = true;
                    }
                }

                node = node.NextNode as XElement;
            }
            // For an element whose Image and Text children hold data but whose Locations child is
            // empty, the list holds an Image and a Text sample.
            var samples = new List<Sample>();
            if (isImage)
            {
                samples.Add(new Sample(pubParent, Sample.SampleType.Image)
                {
                    Id = image.GetId(),
                    Name = image.GetName(),
                    Extension = image.GetExtension(),
                    Filename = image.GetImagePath(),
                    PageNumber = image.GetPageNumber(),
                    Status = image.GetId() > 0 ? PublishingStatus.ToBeUpdated : PublishingStatus.ToBeAdded
                });
            }

            if (isText)
            {
                samples.Add(new Sample(pubParent, Sample.SampleType.Text)
                {
                    Id = text.GetId(),
                    Name = text.GetName(),
                    Extension = text.GetExtension(),
                    Filename = text.GetImagePath(),
                    PageNumber = text.GetPageNumber(),
                    Status = text.GetId() > 0 ? PublishingStatus.ToBeUpdated : PublishingStatus.ToBeAdded
                });
            }

            if (isLocations)
            {
                samples.Add(new Sample(pubParent, Sample.SampleType.Location)
                {
                    Id = locations.GetId(),
                    Name = locations.GetName(),
                    Extension = locations.GetExtension(),
                    Filename = locations.GetImagePath(),
                    PageNumber = locations.GetPageNumber(),
                    Status = locations.GetId() > 0 ? PublishingStatus.ToBeUpdated : PublishingStatus.ToBeAdded
                });
            }

            return samples;
        }

        /// <summary>
        /// Data-path version of GetSampleProperties. The same three SampleData objects are filled,
        /// each present part is added to itemDataRepo under countParent, and the added items are
        /// returned in image, text, locations order. parentType is recorded on each part that has
        /// data.
        /// </summary>
        private static IList<ItemData> GetImageProperties(XElement element, int countParent, ItemDataRepository itemDataRepo, ItemType parentType)
        {
            var image = new SampleData(ItemType.SampleImage);
            var text = new SampleData(ItemType.SampleText);
            var locations = new SampleData(ItemType.Locations);

            var isImage = false;
            var isText = false;
            var isLocations = false;

            XElement node = element.FirstNode as XElement;
            while (node != null)
            {
                if (node.Name == "RemoteId")
                {
                    try
                    {
                        image.SetId(Convert.ToInt32(node.Value));
                    }
                    catch
                    {
                        // Unlike the Sample version, an invalid remote id resets the id to 0.
                        image.SetId(0);
                    }
                }
                else if (node.Name == "TextRemoteId")
                {
                    try
                    {
                        text.SetId(Convert.ToInt32(node.Value));
                    }
                    catch
                    {
                        text.SetId(0);
                    }
                }
                else if (node.Name == "LocRemoteId")
                {
                    try
                    {
                        locations.SetId(Convert.ToInt32(node.Value));
                    }
                    catch
                    {
                        locations.SetId(0);
                    }
                }
                else if (node.Name == "Extension")
                {
                    var extension = node.Value;
                    (image as SampleData).SetExtension(extension);
                    (text as SampleData).SetExtension(".txt");
                    (locations as SampleData).SetExtension(".loc");
                }
                else if (node.Name == "Image")
                {
                    // The flag comes from GetImageData, so a childless Image element leaves
                    // isImage false and the image is not stored.
                    isImage = GetImageData(countParent, image as SampleData, node, parentType);
                }
                else if (node.Name == "Id")
                {
                    var id = Convert.ToInt32(node.Value);
                    (image as SampleData).SetPageNumber(id);
                    (text as SampleData).SetPageNumber(id);
                    (locations as SampleData).SetPageNumber(id);

                }
                else if (node.Name == "Name")
                {
                    var name = node.Value;
                    (image as SampleData).SetName(name);
                    (text as SampleData).SetName(name);
                    (locations as SampleData).SetName(name);
                }
                else if (node.Name == "Text")
                {
                    isText = GetImageData(countParent, text as SampleData, node, parentType);
                }
                else if (node.Name == "Locations")
                {
                    isLocations = GetImageData(countParent, locations as SampleData, node, parentType);
                }

                node = node.NextNode as XElement;
            }
            // Only parts with data are stored, so a sample with no data children adds nothing to
            // the repository.
            var items = new List<ItemData>();
            if (isImage)
            {
                itemDataRepo.Add(image, countParent);
                items.Add(image);
            }

            if (isText)
            {
                itemDataRepo.Add(text, countParent);
                items.Add(text);
            }

            if (isLocations)
            {
                itemDataRepo.Add(locations, countParent);
                items.Add(locations);
            }

            return items;
        }

        /// <summary>
        /// Returns false, and leaves the sample untouched, when the element has no child elements;
        /// otherwise it stores the element's data and the parent type and returns true.
        /// </summary>
        private static bool GetImageData(int countParent, SampleData sample, XElement node, ItemType parentType)
        {
            if (!node.HasElements)
            {
                return false;
            }
            sample.SetImageData(node);
            sample.SetParentType(parentType);
            return true;
        }

        /// <summary>
        /// Reads a SampleEDoc element into one EDoc Sample, taking the data from a nested
        /// SampleEDoc child. When no Extension is given, it falls back to the name's extension, so
        /// "form.pdf" gives ".pdf". A positive remote id makes the sample ToBeUpdated.
        /// </summary>
        private static Sample GetEDocProperties(XElement element, PublishingItem pubParent)
        {
            Sample sample = new Sample(pubParent, SampleType.EDoc);
            var sampleData = new SampleData(ItemType.SampleEDoc);
            XElement node = element.FirstNode as XElement;
            while (node != null)
            {
                if (node.Name == "RemoteId")
                {
                    try
                    {
                        sampleData.SetId(Convert.ToInt32(node.Value));
                    }
                    catch
                    {
                        sampleData.SetId(0);
                    }
                }
                else if (node.Name == "Name")
                {
                    sampleData.SetName(node.Value);
                }
                else if (node.Name == "Extension")
                {
                    sampleData.SetExtension(node.Value);
                }
                else if (node.Name == "SampleEDoc")
                {
                    // The payload sits in a nested element with the same name as its parent.
                    sampleData.SetImageData(node);
                }
                node = node.NextNode as XElement;
            }

            sample.Name = sampleData.GetName();
            sample.Extension = sampleData.GetExtension();
            sample.Id = sampleData.GetId();
            sample.Filename = sampleData.GetImagePath();
            sample.Status = sampleData.GetId() > 0 ? PublishingStatus.ToBeUpdated : PublishingStatus.ToBeAdded;
            if (string.IsNullOrEmpty(sample.Extension))
            {
                sample.Extension = Path.GetExtension(sample.Name);
            }

            return sample;
        }

        /// <summary>
        /// Data-path version of GetEDocProperties. It has the same fields but no extension
        /// fallback, and it adds the sample to itemDataRepo under countParent.
        /// </summary>
        private static SampleData GetEDocProperties(XElement element, int countParent, ItemDataRepository itemDataRepo)
        {
            var sample = new SampleData(ItemType.SampleEDoc);
            XElement node = element.FirstNode as XElement;
            while (node != null)
            {
                if (node.Name == "RemoteId")
                {
                    try
                    {
                        sample.SetId(Convert.ToInt32(node.Value));
                    }
                    catch
                    {
                        sample.SetId(0);
                    }
                }
                else if (node.Name == "Name")
                {
                    (sample as SampleData).SetName(node.Value);
                }
                else if (node.Name == "Extension")
                {
                    (sample as SampleData).SetExtension(node.Value);
                }
                else if (node.Name == "SampleEDoc")
                {
                    (sample as SampleData).SetImageData(node);
                }
                node = node.NextNode as XElement;
            }

            itemDataRepo.Add(sample, countParent);
            return sample;
        }

        /// <summary>
        /// Builds a REST process from a Process element and rewrites that element. Type attributes
        /// on the process and on two levels of LocalProcesses are shortened and mapped to
        /// section-specific names. MasterForm and MasterPdfForm descendants become ProcessSample
        /// samples on the parent, with their payload emptied and RemoteId removed. The rewritten
        /// element is then stored as the Properties string.
        /// </summary>
        private static Connection.Models.Rest.Process GetProcessInfo(HttpConnector connector, string section, XElement processNode, PublishingItem pubParent)
        {
            Connection.Models.Rest.Process process = new Connection.Models.Rest.Process();
            // The section name is mapped through the session dictionary, but GetProcessType below
            // receives the raw section name.
            process.Section = SessionClient.Dictionary.Instance.LookUpSection(section);
            process.Properties = new Dictionary<string, string>();

            XAttribute attribute = processNode.FirstAttribute;
            while (attribute != null)
            {
                if (attribute.Name == "Name")
                {
                    process.Name = attribute.Value;
                }
                else if (attribute.Name == "Type")
                {
                    // Keeps the type name before the first comma and then its last dot segment, so
                    // "Tools.Imaging.Deskew, Tools.Imaging" becomes "Deskew" before the section
                    // lookup.
                    string[] nodes = attribute.Value.Split(',')[0].Split('.');
                    string type = nodes[nodes.Length - 1];
                    process.Type = GetProcessType(section, type);
                    attribute.Value = process.Type;
                }

                attribute = attribute.NextAttribute;
            }

            // Only Process children of LocalProcesses and their own LocalProcesses are rewritten,
            // two levels in all; anything deeper keeps its original Type.
            var localProcesses = processNode.Element("LocalProcesses");
            if (localProcesses != null)
            {
                var scripts = localProcesses.Elements("Process");
                foreach (var script in scripts)
                {
                    XAttribute typeAttribute = script.Attribute("Type");
                    string[] nodes = typeAttribute.Value.Split(',')[0].Split('.');
                    string type = nodes[nodes.Length - 1];
                    typeAttribute.Value = GetProcessType(section, type);
                    var subScripts = script.Element("LocalProcesses");
                    if (subScripts != null)
                    {
                        var subScriptElements = subScripts.Elements("Process");
                        foreach (var subScript in subScriptElements)
                        {
                            XAttribute subScriptTypeAttribute = subScript.Attribute("Type");
                            string[] subScriptNodes = subScriptTypeAttribute.Value.Split(',')[0].Split('.');
                            string subScriptType = subScriptNodes[subScriptNodes.Length - 1];
                            subScriptTypeAttribute.Value = GetProcessType(section, subScriptType);
                        }
                    }
                }
            }

            // Master forms are found at any depth, including inside local processes.
            var masterForms = processNode.Descendants().Where(d => d.Name == "MasterForm" || d.Name == "MasterPdfForm");
            foreach (XElement masterForm in masterForms)
            {
                var sample = new Sample(pubParent, Sample.SampleType.ProcessSample);
                sample.Source = process.Name;
                XElement node = masterForm.Element("RemoteId");
                if (node != null)
                {
                    // A non-numeric RemoteId throws here, since this conversion has no catch.
                    sample.Id = Convert.ToInt32(node.Value);
                }

                // A payload element marked IsNil="true" produces no sample, but its RemoteId is
                // still removed below. A missing IsNil attribute or payload element counts as not
                // nil.
                bool isNil = false;
                if (masterForm.Name == "MasterForm")
                {
                    node = masterForm.Element("Image");
                    if (node != null)
                    {
                        var attr = node.Attribute("IsNil");
                        if (attr != null)
                        {
                            isNil = Convert.ToBoolean(attr.Value);
                        }
                    }
                    if (!isNil)
                    {
                        var image = new SampleData(ItemType.ProcessSample);
                        image.SetImageData(masterForm.Element("Image"));
                        sample.Filename = image.GetImagePath();
                        // The payload is swapped for an empty Image element, so the Properties
                        // string saved at the end holds no image data.
                        masterForm.Element("Image").ReplaceWith(new XElement("Image"));
                        // Image forms take their extension from the Extension element and their
                        // name from the Name attribute, with an empty name when the attribute is
                        // missing.
                        sample.Extension = masterForm.Element("Extension").Value;
                        var nameAttribute = masterForm.Attribute("Name");
                        sample.Name = (nameAttribute != null) ? nameAttribute.Value : string.Empty;
                    }
                }
                else
                {
                    node = masterForm.Element("PdfFile");
                    if (node != null)
                    {
                        var attr = node.Attribute("IsNil");
                        if (attr != null)
                        {
                            isNil = Convert.ToBoolean(attr.Value);
                        }
                    }
                    if (!isNil)
                    {
                        var image = new SampleData(ItemType.ProcessSample);
                        image.SetImageData(masterForm.Element("PdfFile"));
                        sample.Filename = image.GetImagePath();
                        masterForm.Element("PdfFile").ReplaceWith(new XElement("PdfFile"));
                        // PDF forms always use ".pdf" and read their name from the Name element.
                        sample.Extension = ".pdf";
                        sample.Name = masterForm.Element("Name").Value;
                    }
                }
                // The sample is attached to the parent's Samples list. Any parent that is not a
                // Session is cast to DocumentClass.
                if (!isNil)
                {
                    if (pubParent is ComponentModel.Session)
                    {
                        ((ComponentModel.Session)pubParent).Samples.Add(sample);
                    }
                    else
                    {
                        ((ComponentModel.DocumentClass)pubParent).Samples.Add(sample);
                    }
                }
                if (masterForm.Element("RemoteId") != null)
                {
                    masterForm.Element("RemoteId").Remove();
                }
            }

            // Runs last, so the stored text holds every rewrite above: mapped types, emptied
            // payloads and removed RemoteIds.
            process.Properties.Add("Properties", processNode.ToString(SaveOptions.DisableFormatting));
            return process;
        }

        /// <summary>
        /// Data-path version of the REST GetProcessInfo. It records the parent type and applies the
        /// same Type mapping, but only to the first level of LocalProcesses. Master-form samples go
        /// to itemDataRepo under parentId instead of onto a parent object.
        /// </summary>
        private static Application.Process GetProcessInfo(HttpConnector httpConnector, string section, XElement element, ItemDataRepository itemDataRepo, int parentId, ItemType parentType)
        {
            Application.Process process = new Application.Process();

            // Parent types other than Session and DocumentClass leave ParentType at its default.
            if (parentType == ItemType.Session)
            {
                process.ParentType = Connection.ObjectType.Session;
            }
            else if (parentType == ItemType.DocumentClass)
            {
                process.ParentType = Connection.ObjectType.DocumentClass;
            }
            process.Section = SessionClient.Dictionary.Instance.LookUpSection(section);
            process.Properties = new Dictionary<string, string>();

            XAttribute attribute = element.FirstAttribute;
            while (attribute != null)
            {
                if (attribute.Name == "Name")
                {
                    process.Name = attribute.Value;
                }
                else if (attribute.Name == "Type")
                {
                    string[] nodes = attribute.Value.Split(',')[0].Split('.');
                    string type = nodes[nodes.Length - 1];
                    process.Type = GetProcessType(section, type);
                    attribute.Value = process.Type;
                }

                attribute = attribute.NextAttribute;
            }

            // Nested LocalProcesses inside a local process keep their original Type here, unlike
            // the REST version.
            var localProcesses = element.Element("LocalProcesses");
            if (localProcesses != null)
            {
                var scripts = localProcesses.Elements("Process");
                foreach (var script in scripts)
                {
                    XAttribute typeAttribute = script.Attribute("Type");
                    string[] nodes = typeAttribute.Value.Split(',')[0].Split('.');
                    string type = nodes[nodes.Length - 1];
                    typeAttribute.Value = GetProcessType(section, type);
                }
            }

            var masterForms = element.Descendants().Where(d => d.Name == "MasterForm" || d.Name == "MasterPdfForm");
            foreach (XElement masterForm in masterForms)
            {
                var sampleProcess = new SampleData(ItemType.ProcessSample);
                // Each sample records the parent type and takes the process name as its source.
                sampleProcess.SetParentType(parentType);
                sampleProcess.SetSource(process.Name);
                var node = masterForm.Element("RemoteId");
                if (node != null)
                {
                    // A missing RemoteId gives 0, but a non-numeric one throws.
                    sampleProcess.SetId(Convert.ToInt32(node.Value));
                }
                else
                {
                    sampleProcess.SetId(0);
                }

                bool isNil = false;
                if (masterForm.Name == "MasterForm")
                {
                    node = masterForm.Element("Image");
                    if (node != null)
                    {
                        var attr = node.Attribute("IsNil");
                        if (attr != null)
                        {
                            isNil = Convert.ToBoolean(attr.Value);
                        }
                    }

                    if (!isNil)
                    {
                        sampleProcess.SetImageData(masterForm.Element("Image"));

                        masterForm.Element("Image").ReplaceWith(new XElement("Image"));
                        sampleProcess.SetExtension(masterForm.Element("Extension").Value);
                        var nameAttribute = masterForm.Attribute("Name");
                        sampleProcess.SetName((nameAttribute != null) ? nameAttribute.Value : string.Empty);
                    }
                }
                else
                {
                    node = masterForm.Element("PdfFile");
                    if (node != null)
                    {
                        var attr = node.Attribute("IsNil");
                        if (attr != null)
                        {
                            isNil = Convert.ToBoolean(attr.Value);
                        }
                    }
                    if (!isNil)
                    {
                        sampleProcess.SetImageData(masterForm.Element("PdfFile"));
                        masterForm.Element("PdfFile").ReplaceWith(new XElement("PdfFile"));
                        sampleProcess.SetExtension(".pdf");
                        sampleProcess.SetName(masterForm.Element("Name").Value);
                    }
                }

                // Nil forms are not stored, but their RemoteId is removed like any other.
                if (!isNil)
                {
                    itemDataRepo.Add(sampleProcess, parentId);
                }
                if (masterForm.Element("RemoteId") != null)
                {
                    masterForm.Element("RemoteId").Remove();
                }
            }

            // Stored after all edits, so the Properties string has emptied payloads and mapped
            // Type values.
            process.Properties.Add("Properties", element.ToString(SaveOptions.DisableFormatting));
            return process;
        }

        /// <summary>
        /// Returns formName unchanged; processName does not affect the result.
        /// </summary>
        static string BuildMasterFormName(string processName, string formName)
        {
            return formName;
        }

        /// <summary>
        /// Picks the dictionary lookup for a process type by section: the ImageProcesses and
        /// PostProcesses sections share the image-process lookup, and Identifications and
        /// EndProcesses share the identification lookup. PreProcesses, and any section name not
        /// listed, including a different case, use the pre-process lookup.
        /// </summary>
        private static string GetProcessType(string section, string type)
        {
            switch (section)
            {
                case "PreProcesses":
                    return SessionClient.Dictionary.Instance.LookUpPreProcessType(type);
                case "ImageProcesses":
                    return SessionClient.Dictionary.Instance.LookUpImageProcessType(type);
                case "Identifications":
                    return SessionClient.Dictionary.Instance.LookUpIdentificationProcessType(type);
                case "PostProcesses":
                    return SessionClient.Dictionary.Instance.LookUpImageProcessType(type);
                case "EndProcesses":
                    return SessionClient.Dictionary.Instance.LookUpIdentificationProcessType(type);
                default:
                    return SessionClient.Dictionary.Instance.LookUpPreProcessType(type);
            }
        }
        /// <summary>
        /// DecryptSession takes the first 16 characters of this text as the TripleDES key for
        /// SessionData below version 3; any other value makes those files fail to decrypt.
        /// </summary>
        static string Key = "LEGACY_SESSION_KEY_PLACEHOLDER";
    }
}
