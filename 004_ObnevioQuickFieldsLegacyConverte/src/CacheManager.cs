/*
 * Builds and maintains an on-disk cache of sessions, document classes, samples and scripts fetched
 * through an HttpConnector, and rewrites the server's XML into the legacy session and document
 * class file layout. Every cached path comes from GetCacheItemFileName, which joins a per-parent
 * folder chosen by GetCachedItemDirectory with a name made of the zero-padded item id and a
 * modification stamp, so a file name alone tells which version it holds. GetCacheItem compares
 * that expected name with the disk: a missing file marks the item for refresh and deletes other
 * stamped versions of the same id. Session files refer to document class files by path inside a
 * QFClassManager element, which GetCachedSessionDocumentClasses reads back. The modification-date
 * lookups recover a cached copy's date by parsing the stamp out of its file name. The only shared
 * state is the lazily computed cache root.
 */
using Dict = SessionClient.Dictionary;
using Helper = SessionClient.Helper;
using ItemData = SessionClient.ItemData;
using SampleData = SessionClient.SampleData;
using ScriptData = SessionClient.ScriptData;
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Models.Rest;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace Obnevio.QuickFields.LegacyConverter
{
    /// <summary>
    ///     Manages all cached sessions and document class files.
    /// </summary>
    public class CacheManager
    {
        #region Constants

        /// <summary>
        /// Also the name of the session XML element that CreateSessionCacheFile swaps for
        /// QFClassManager, and the folder under the cache root that holds one subfolder per
        /// document class id.
        /// </summary>
        private const string DocClassPath = "DocumentClasses";
        private const string SessionPath = "Sessions";
        private const string SamplesPath = "Samples";
        /// <summary>
        /// Used both as the scripts subfolder name and as the name of the element under a session's
        /// Project node that CreateSessionCacheFile drops.
        /// </summary>
        private const string ScriptsPath = "Scripts";
        private const string MasterFormsPath = "MasterForms";
        /// <summary>
        /// Stamp format built into every cached file name; GetDateTimeFromFileName parses it back
        /// with a matching pattern and the invariant culture, so the regex there and this format
        /// must change together.
        /// </summary>
        private const string FilenameDateFormat = "MM-dd-yyyy_HHmmss";
        /// <summary>
        /// Temporary session files are named only by session id and sit outside the per-id folder
        /// layout used by the other methods.
        /// </summary>
        private const string TempSessionPath = "TemporarySessions";

        #endregion

        #region Private Properties

        /// <summary>
        ///     Gets the base path for the cached files.
        /// </summary>
        /// <value>
        ///     The base path for the cached files.
        /// </value>
        private static string CachePath
        {
            get
            {
                // Computed once on first use and then reused; every cached path, including the
                // temporary session folder, hangs off this root.
                if (string.IsNullOrEmpty(cachePath))
                {
                    cachePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    cachePath = Path.Combine(cachePath, "Obnevio", "Quick Fields");
                }

                return cachePath;
            }
        }

        #endregion

        #region Private Fields

        /// <summary>
        ///     Base path for the cached files
        /// </summary>
        private static string cachePath;

        #endregion

        #region Public Methods

        /// <summary>
        ///     Generates the temporary path for saving the session and creates the folder if needed.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns>The path to save downloaded remote items to.</returns>
        public static string CreateTempSessionPath(string sessionId)
        {
            // The folder is created here, but the returned file is not; the caller writes it. A
            // session id of 42 yields TemporarySessions\42.qfx under the cache root.
            var dir = Path.Combine(CachePath, TempSessionPath);
            var filename = sessionId + ".qfx";

            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            return Path.Combine(dir, filename);
        }

        internal static void CreateDocumentClassCacheFile(DocumentClass documentClass, string filename, ItemData docClassData, List<SampleData> docClassSamples, bool isReadOnly, int index)
        {
            // The server's document class XML is edited in memory in several passes and written
            // out only at the end, after metadata validation.
            var docClassXElement = XElement.Parse(docClassData.GetData());
            // Copies the RunOnStore flag from PostProcesses onto the root as
            // Action.EnableRunAtStore; when the attribute is absent, nothing is added. The
            // PostProcesses element itself has to exist, or Attribute is called on null.
            var runsOnStore = docClassXElement.Element("PostProcesses").Attribute("RunOnStore");
            if (runsOnStore != null)
            {
                docClassXElement.Add(new XAttribute("Action.EnableRunAtStore", runsOnStore.Value));
            }

            // Id is set to the caller's index rather than the server id. The server id is kept in
            // the RemoteId element placed directly after Name, which
            // GetCachedSessionDocumentClasses later reads.
            docClassXElement.SetAttributeValue("Id", index);
            docClassXElement.SetAttributeValue("ViewOnly", isReadOnly.ToString(CultureInfo.InvariantCulture));

            var remoteIdElem = SessionMakerUtility.CreateRemoteIdElement(docClassData.GetId());
            docClassXElement.Element("Name").AddAfterSelf(remoteIdElem);

            // Samples are grouped once, then applied to each of the four process sections found
            // among the root's direct children.
            IDictionary<string, List<ItemData>> groupedSamples = SessionMakerUtility.GroupProcessSamples(docClassSamples);

            var processNames = 
                from e in docClassXElement.Elements()
                where e.Name == "Identifications" || e.Name == "ImageProcesses" || e.Name == "EndProcesses" || e.Name == "PostProcesses"
                select e;

            foreach (var processName in processNames)
            {
                SessionMakerUtility.ModifyProcessesInfo(processName, groupedSamples);
            }

            // Builds one SampleImage element per page. Samples are expected in page order: a page
            // number that differs from the previous one closes the current element and starts a
            // new one. So pages 1, 1, 2 give two elements, with the second page-1 sample merged
            // into the first by ReplaceXNode.
            var xsampleImages = new List<XElement>();
            // Zero means no page has been opened yet, so the loop never saves the initial
            // placeholder element itself.
            var currentPageNum = 0;
            var currentSampleImage = new XElement("SampleImage");

            var modifySampleImageType = false;
            var modifyOriginalSampleImage = false;
            var modifySampleImageIdx = false;
            
            // An empty list skips the loop, so only the empty placeholder SampleImage is added
            // after it.
            foreach(var s in docClassSamples)
            {
                var sample = s as SampleData;
                var pageNum = sample.GetPageNumber();
                
                if (pageNum != currentPageNum)
                {
                    // Save the previous sample before moving to the next.
                    if (currentPageNum != 0)
                    {
                        xsampleImages.Add(currentSampleImage);
                    }

                    currentPageNum = pageNum;
                    // The three flags travel by ref into ReplaceXNode across all samples of one
                    // page and are reset for each new page.
                    modifySampleImageType = false;
                    modifyOriginalSampleImage = false;
                    modifySampleImageIdx = false;

                    currentSampleImage = SessionMakerUtility.CreateXSampleImage(s as SampleData);
                }

                // Runs for every sample, including the one that has just created the element.
                SessionMakerUtility.ReplaceXNode(currentSampleImage, s as SampleData, true, ref modifySampleImageType, ref modifyOriginalSampleImage, ref modifySampleImageIdx);
            }

            //// Save the last image.
            xsampleImages.Add(currentSampleImage);

            // The Default index is read before the old SampleImage children are removed. It is
            // then appended as a DefaultSampleImage element after the rebuilt images, which are
            // placed first.
            var sampleImagesElement = docClassXElement.Element("SampleImages");
            var defaultIdx = int.Parse(sampleImagesElement.Attribute("Default").Value, CultureInfo.InvariantCulture);
            sampleImagesElement.Elements("SampleImage").Remove();
            
            sampleImagesElement.AddFirst(xsampleImages);
            sampleImagesElement.Add(new XElement("DefaultSampleImage", defaultIdx));

            // update metadata
            var validDocClassMetadata = DocumentClassMetadataManager.IsValid(SessionMakerUtility.ConvertMetadata((docClassData.GetMetadata())));
            // Invalid metadata throws before the writer is created, so no cache file is written
            // for this document class. Insert and then Replace both act on the in-memory element.
            if (validDocClassMetadata)
            {
                DocumentClassMetadataManager.InsertMetadata(docClassXElement, SessionMakerUtility.ConvertMetadata(docClassData.GetMetadata()));
                DocumentClassMetadataManager.ReplaceMetadata(docClassXElement);
            }
            else
            {
                throw new Exception(Resource.InvalidMetadata);
            }

            // Same settings as the other save methods: indented UTF-8 with no XML declaration, and
            // Auto conformance so the writer accepts a fragment as well as a full document.
            var settings = new XmlWriterSettings 
                            { 
                                Indent = true, 
                                Encoding = Encoding.UTF8, 
                                OmitXmlDeclaration = true, 
                                ConformanceLevel = ConformanceLevel.Auto 
                            };

            // XmlWriter.Create overwrites any existing file at this path; disposing the writer
            // flushes it.
            using (var writer = XmlWriter.Create(filename, settings))
            {
                SessionMakerUtility.WriteToLegacyDocumentClass(writer, docClassXElement);
            }
        }

        /// <summary>
        /// Updates ViewOnly, Name and Description in an existing cached document class file from
        /// the server object, leaving samples and processes as they were, and returns the path that
        /// now holds it.
        /// </summary>
        internal static string UpdateDocumentClassXML(DocumentClass docClass, string filename, bool isReadOnly)
        {
            // The file must already contain ViewOnly, Name and Description, as written by
            // CreateDocumentClassCacheFile; bool.ToString writes True or False.
            var doc = XElement.Load(filename);
            doc.Attribute("ViewOnly").Value = isReadOnly.ToString();
            doc.Element("Name").Value = docClass.Name;
            doc.Element("Description").Value = docClass.Description;

            var settings = new XmlWriterSettings
            {
                Indent = true,
                Encoding = Encoding.UTF8,
                OmitXmlDeclaration = true,
                ConformanceLevel = ConformanceLevel.Auto
            };

            // The new name carries the server's modification date, the date GetCacheItem looks the
            // file up by. The old file is deleted only after the new one is fully written.
            var newFilename = GetCacheItemFileName(docClass.Id, docClass.ModificationDate, ItemType.DocumentClass, 0, ObjectType.None, "dcx");

            using (var writer = XmlWriter.Create(newFilename, settings))
            {
                doc.WriteTo(writer);
            }

            //Delete the old document class
            try
            {
                // When the modification date is unchanged, the two names match and the file has
                // just been overwritten in place, so deleting it would lose it. Delete failures
                // are swallowed, which can leave the old file beside the new one.
                if (newFilename != filename)
                    File.Delete(filename);
            }
            catch
            {
            }

            return newFilename;
        }

        /// <summary>
        /// Refreshes a cached session file's ViewOnly, Name and Description and replaces its
        /// document class list with the given paths, without touching samples or scripts.
        /// </summary>
        internal static string UpdateSessionXML(Session session, string filename, List<string> docClassFiles, bool isSessionReadOnly)
        {
            var doc = XElement.Load(filename);
            doc.Attribute("ViewOnly").Value = isSessionReadOnly.ToString();
            doc.Element("Name").Value = session.Name;
            doc.Element("Description").Value = session.Description;

            var qfClass = doc.Element("QFClassManager");
            // All existing children are removed, so the list ends up exactly as docClassFiles in
            // the given order; an empty list leaves QFClassManager empty.
            qfClass.Elements().Remove();

            // Document Classes
            foreach (var file in docClassFiles)
            {
                var docClass = new XElement("DocumentClass");
                // Fixed type text identical to the one in CreateSessionCacheFile; changing one
                // without the other makes the two paths write different files.
                docClass.SetAttributeValue("Type", "Obnevio.QuickFields.ComponentModel.QF8DocumentClass, Obnevio.QuickFields.Base, Version=8.1.0.0, Culture=neutral, PublicKeyToken=null");
                docClass.SetAttributeValue("FilePath", file);
                qfClass.Add(docClass);
            }

            var settings = new XmlWriterSettings
            {
                Indent = true,
                Encoding = Encoding.UTF8,
                OmitXmlDeclaration = true,
                ConformanceLevel = ConformanceLevel.Auto
            };

            // As with document classes, the session is rewritten under the server's modification
            // date before the old file is removed. When both names are the same, the file is
            // rewritten in place and kept.
            var newFilename = GetCacheItemFileName(session.Id, session.ModificationDate, ItemType.Session, 0, ObjectType.None, "qfx");

            using (var writer = XmlWriter.Create(newFilename, settings))
            {
                doc.WriteTo(writer);
            }

            //Delete the old session
            try
            {
                // Delete errors are ignored, so an old file that cannot be removed stays next to
                // the new one.
                if (newFilename != filename)
                    File.Delete(filename);
            }
            catch
            {
            }

            return newFilename;
        }

        /// <summary>
        /// Converts the server's session XML into a legacy session file. Document classes become
        /// file references, PreProcesses samples point at downloaded cache files, scripts are laid
        /// out in folders, and a RemoteId is added after Name.
        /// </summary>
        internal static void CreateSessionCacheFile(Session session, string filename, ItemData sessionData, List<string> docClassFiles, List<SampleData> sessionSamples, List<ScriptData> scripts, bool isReadOnly)
        {
            // Load session xml
            var sessionXML = XElement.Parse(sessionData.GetData());
            // Walks the root's children through sibling links. Elements to drop are collected and
            // removed after the walk, because a removed node has no parent, so its NextNode would
            // be null and the walk would stop.
            var elem = sessionXML.FirstNode as XElement;
            var removedElements = new List<XElement>();

            while (elem != null)
            {
                var nodeName = elem.Name.ToString();
                
                if (nodeName.Equals(DocClassPath))
                {
                    removedElements.Add(elem);
                    // The new QFClassManager is inserted before the old element, so the forward
                    // walk does not visit it.
                    var newElem = new XElement("QFClassManager");
                    foreach (var file in docClassFiles)
                    {
                        var docClass = new XElement("DocumentClass");
                        docClass.SetAttributeValue("Type", "Obnevio.QuickFields.ComponentModel.QF8DocumentClass, Obnevio.QuickFields.Base, Version=8.1.0.0, Culture=neutral, PublicKeyToken=null");
                        docClass.SetAttributeValue("FilePath", file);
                        newElem.Add(docClass);
                    }

                    elem.AddBeforeSelf(newElem);
                }
                else if (nodeName.Equals("PreProcesses"))
                {
                    // Remove extra sample edoc
                    var sampleEDoc = elem.Element("SampleEDoc");
                    if (sampleEDoc != null)
                    {
                        sampleEDoc.Remove();
                    }

                    // Remove sample images
                    var sampleImages = new List<XElement>(elem.Elements("SampleImage"));
                    if (sampleImages != null)
                    {
                        sampleImages.Remove();
                    }

                    // Populate session images, edoc, text, locations, with samples
                    var sessionImgLocText = new List<XElement>();
                    // All image, text and locations samples fold into a single itemXElement: the
                    // first one creates it, and later ones replace its Image, Text or Locations
                    // child with a reference to their own cache file. Only the first SampleEDoc is
                    // kept.
                    XElement edocXElement = null, itemXElement = null;

                    foreach (var sample in sessionSamples)
                    {
                        // The type string is matched to ItemType ignoring case. Other types skip
                        // this block, though all samples still go to GroupProcessSamples below.
                        var t = Util.ConvertStringToEnum<ItemType>(sample.GetItemType(), StringComparison.InvariantCultureIgnoreCase);
                        if ((t == ItemType.SampleEDoc) || (t == ItemType.SampleImage) || (t == ItemType.SampleText) || (t == ItemType.Locations))
                        {
                            var xsample = SessionMakerUtility.CreateXSample(sample);

                            if (t != ItemType.SampleEDoc)
                            {
                                // The sample that creates the element does not pass through the
                                // switch; its content comes from CreateXSample alone.
                                if (itemXElement == null)
                                {
                                    itemXElement = xsample;
                                }
                                else
                                {
                                    switch (t)
                                    {
                                        case ItemType.SampleImage:
                                            {
                                                var img = new XElement("Image");
                                                img.SetAttributeValue("FilePath", sample.CacheFile);
                                                itemXElement.Element("Image").ReplaceWith(img);
                                                // Each later sample also overwrites the remote id of
                                                // its kind, so the last sample of a kind wins.
                                                itemXElement.Element("RemoteId").Value = sample.GetId().ToString();
                                                break;
                                            }

                                        case ItemType.SampleText:
                                            {
                                                var text = new XElement("Text");
                                                text.SetAttributeValue("FilePath", sample.CacheFile);
                                                itemXElement.Element("Text").ReplaceWith(text);
                                                itemXElement.Element("TextRemoteId").Value = sample.GetId().ToString();
                                                break;
                                            }

                                        case ItemType.Locations:
                                            {
                                                var locs = new XElement("Locations");
                                                locs.SetAttributeValue("FilePath", sample.CacheFile);
                                                itemXElement.Element("Locations").ReplaceWith(locs);
                                                itemXElement.Element("LocRemoteId").Value = sample.GetId().ToString();
                                                break;
                                            }
                                    }
                                }
                            }

                            if (edocXElement == null && t == ItemType.SampleEDoc)
                            {
                                edocXElement = xsample;
                            }
                        }
                    }

                    // An empty SampleEDoc element fills the slot when no edoc sample exists, so
                    // the edoc entry always comes first, followed by the merged item when there is
                    // one.
                    if (edocXElement == null)
                    {
                        sessionImgLocText.Add(new XElement("SampleEDoc"));
                    }
                    else
                    {
                        sessionImgLocText.Add(edocXElement);
                    }

                    if (itemXElement != null)
                    {
                        sessionImgLocText.Add(itemXElement);
                    }

                    // AddFirst places these ahead of the remaining PreProcesses children.
                    elem.AddFirst(sessionImgLocText);

                    var groupedSamples = SessionMakerUtility.GroupProcessSamples(sessionSamples);
                    SessionMakerUtility.ModifyProcessesInfo(elem, groupedSamples);
                }
                else if (nodeName.Equals("Scripting"))
                {
                    // Project must exist under Scripting. Its Scripts element is queued for
                    // removal because the scripts are rebuilt below from the downloaded data.
                    var projectNode = elem.Element("Project");

                    removedElements.Add(projectNode.Element(ScriptsPath));

                    foreach (var dll in projectNode.Elements("Reference"))
                    {
                        // Each Reference gets an empty Path child.
                        dll.Add(new XElement("Path"));
                    }

                    // Populate scripts folders with name
                    foreach (var folder in Dict.Instance.GetScriptFolders())
                    {
                        // One Folder element per name from GetScriptFolders is appended directly
                        // under Project, before any scripts are placed.
                        var newFolder = new XElement("Folder");
                        newFolder.Add(new XAttribute("Name", folder));
                        projectNode.Add(newFolder);
                    }

                    // Populate scripts with samples
                    foreach (var script in scripts)
                    {
                        // Script names may carry a backslash-separated folder path. A name of
                        // Utils\Text\Parse.cs becomes Parse.cs inside a Text folder within a Utils
                        // folder, with each folder found or created by
                        // Helper.CreateIfHasNoFolderWithName.
                        var scriptXML = SessionMakerUtility.CreateXScriptDocument(script);
                        var fullname = scriptXML.Attribute("Name").Value;
                        var scriptFilename = Path.GetFileName(fullname);
                        scriptXML.Attribute("Name").Value = scriptFilename;

                        // Create folders if needed, and place script node in the correct folder
                        var folders = Path.GetDirectoryName(fullname).Split(new[] { '\\' });
                        var node = projectNode;
                        for (var i = 0; i < folders.Length; i++)
                        {
                            // A name with no folders gives an empty directory string, which splits
                            // into one empty part. The loop then stops at once, and the script is
                            // added under Project itself.
                            if (string.IsNullOrEmpty(folders[i]))
                            {
                                break;
                            }

                            node = Helper.CreateIfHasNoFolderWithName(node, folders[i]);
                        }

                        node.Add(scriptXML);
                    }
                }
                else if (nodeName.Equals("Name"))
                {
                    // The RemoteId is inserted as Name's next sibling, so the walk visits it next
                    // and passes over it, since no branch matches that name.
                    var remoteIdElem = SessionMakerUtility.CreateRemoteIdElement(sessionData.GetId());
                    elem.AddAfterSelf(remoteIdElem);
                }

                // get next node
                elem = (XElement)elem.NextNode;
            }

            // Remove parent node
            removedElements.Remove();

            // update metadata
            var validSessionMetadata = SessionMetadataManager.IsValid(SessionMakerUtility.ConvertMetadata((sessionData.GetMetadata())));
            // As with document classes, invalid metadata throws before any file is written.
            if (validSessionMetadata)
            {
                SessionMetadataManager.InsertMetadata(sessionXML, SessionMakerUtility.ConvertMetadata(sessionData.GetMetadata()));
                SessionMetadataManager.ReplaceMetadata(sessionXML);
            }
            else
            {
                throw new Exception(Resource.InvalidMetadata);
            }

            var settings = new XmlWriterSettings 
                            { 
                                Indent = true, 
                                Encoding = Encoding.UTF8, 
                                OmitXmlDeclaration = true, 
                                ConformanceLevel = ConformanceLevel.Auto 
                            };

            // The read-only flag is only passed on here; this method sets no ViewOnly attribute
            // itself.
            using (var writer = XmlWriter.Create(filename, settings))
            {
                SessionMakerUtility.WriteToLegacySession(writer, sessionXML, isReadOnly);
            }
        }

        /// <summary>
        ///     Returns the date time stamp of the cached copy of the session
        /// </summary>
        /// <param name="sessionId">The id of the session</param>
        /// <returns>The date time stamp of the cached copy, or DateTime.MinValue if there is none.</returns>
        public static DateTime GetCachedSessionModificationDate(int sessionId)
        {
            // A non-positive id returns MinValue without touching the disk, as does a session with
            // no cached file or folder.
            if (sessionId > 0)
            {
                var itemDir = string.Empty;
                var ext = string.Empty;
                // The session is its own parent, so this resolves to the Sessions folder for that
                // id. ext comes back as qfx with no dot, so the pattern is *qfx, and the
                // top-directory search skips the Samples and Scripts subfolders.
                GetCachedItemDirectory(sessionId, ItemType.Session, sessionId, ObjectType.Session, ref ext, ref itemDir);
                var file = "*" + ext;

                // A session that was never cached has no folder, and so no files.
                var files = Directory.Exists(itemDir) ? Directory.GetFiles(itemDir, file, SearchOption.TopDirectoryOnly).ToList() : new List<string>();

                if (files.Count > 0)
                {
                    // The date is parsed from the first matching file's name, not from file system
                    // times.
                    return GetDateTimeFromFileName(Path.GetFileNameWithoutExtension(files[0]));
                }
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Same lookup as the session version, but in the DocumentClasses folder for the id with
        /// the dcx extension; MinValue means there is no cached copy or the id is not positive.
        /// </summary>
        public static DateTime GetCachedDocumentClassModificationDate(int documentClassid)
        {
            if (documentClassid > 0)
            {
                var itemDir = string.Empty;
                var ext = string.Empty;
                GetCachedItemDirectory(documentClassid, ItemType.DocumentClass, documentClassid, ObjectType.DocumentClass, ref ext, ref itemDir);
                var file = "*" + ext;

                // A document class that was never cached has no folder, and so no files.
                var files = Directory.Exists(itemDir) ? Directory.GetFiles(itemDir, file, SearchOption.TopDirectoryOnly).ToList() : new List<string>();

                if (files.Count > 0)
                {
                    return GetDateTimeFromFileName(Path.GetFileNameWithoutExtension(files[0]));
                }
            }

            return DateTime.MinValue;
        }

        /// <summary>
        ///     Returns the collection of document class names of the cached session.
        /// </summary>
        /// <param name="sessionId">The id of the session.</param>
        /// <returns>
        ///     The collection of document class names and cached dates of the session.
        /// </returns>
        public static IEnumerable<Tuple<string, int, DateTime>> GetCachedSessionDocumentClasses(int sessionId)
        {
            // Each tuple holds a cached document class's name, its server id from RemoteId, and
            // the stamp in its file name. The result is empty when the id is not positive or the
            // session has no cached file.
            var cachedSessionDocClasses = new List<Tuple<string, int, DateTime>>();
            if (sessionId > 0)
            {
                var itemDir = string.Empty;
                var ext = string.Empty;
                GetCachedItemDirectory(sessionId, ItemType.Session, sessionId, ObjectType.Session, ref ext, ref itemDir);
                var file = "*" + ext;

                var files = Directory.Exists(itemDir) ? Directory.GetFiles(itemDir, file, SearchOption.TopDirectoryOnly).ToList() : new List<string>();
                // Comments, whitespace and processing instructions are skipped while loading,
                // which leaves the Element lookups below unaffected.
                var settings = new XmlReaderSettings
                { 
                    IgnoreComments = true,
                    IgnoreWhitespace = true,
                    IgnoreProcessingInstructions = true
                };

                if (files.Count > 0)
                {
                    XElement docClass;
                    // The session file is read and closed before the document class files it lists
                    // are opened.
                    using (var reader = XmlReader.Create(files[0], settings))
                    {
                        docClass = XElement.Load(reader);
                    }
                    
                    foreach (var n in docClass.Element("QFClassManager").Elements("DocumentClass"))
                    {
                        // FilePath holds the path the session file was written with, and it is
                        // used as-is to open the document class file.
                        var ret = n.Attribute("FilePath").Value;
                        using (var reader = XmlReader.Create(ret, settings))
                        {
                            var docClsDoc = XElement.Load(reader);
                            var docClsName = docClsDoc.Element("Name").Value;
                            int dcId;
                            try
                            {
                                // A missing, non-numeric or negative RemoteId all fall into the
                                // catch and become 0.
                                dcId = Convert.ToInt32(docClsDoc.Element("RemoteId").Value);
                                if (dcId < 0)
                                {
                                    throw new Exception();
                                }
                            }
                            catch
                            {
                                dcId = 0;
                            }

                            // The date comes from the document class file's own name, so it can
                            // differ from the session's stamp.
                            cachedSessionDocClasses.Add(new Tuple<string, int, DateTime>(docClsName, dcId, GetDateTimeFromFileName(Path.GetFileNameWithoutExtension(ret))));
                        }
                    }
                }
            }

            return cachedSessionDocClasses;
        }

        internal static ScriptData CreateScriptCacheFile(HttpConnector connector, string filename, Script script, Session session)
        {
            // Downloads the script's bytes from the server, writes them to filename through a
            // memory stream, and returns a ScriptData built from the REST script.
            var sData = new ScriptData(script);
            using (var memStream = new MemoryStream(connector.GetSessionScriptData(script)))
            {
                Helper.SaveStreamToFile(filename, memStream);
            }

            return sData;
        }

        internal static ItemData CreateSampleCacheFile(HttpConnector connector, string filename, Sample sample, Session session)
        {
            var sData = new SampleData(sample);
            // The sample is tagged with the session id as its parent before its data is downloaded
            // and saved.
            sData.SetParentId(session.Id);
            using (var memStream = new MemoryStream(connector.GetSessionSampleData(sample)))
            {
                Helper.SaveStreamToFile(filename, memStream);
            }

            return sData;
        }

        /// <summary>
        /// Document class overload: the parent id is the document class id, and the bytes come from
        /// the document class sample call with false.
        /// </summary>
        internal static ItemData CreateSampleCacheFile(HttpConnector connector, string filename, Sample sample, DocumentClass docClass)
        {
            var sData = new SampleData(sample);
            sData.SetParentId(docClass.Id);
            using (var memStream = new MemoryStream(connector.GetDocumentClassSampleData(sample, false)))
            {
                Helper.SaveStreamToFile(filename, memStream);
            }

            return sData;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Extracts the first MM-dd-yyyy_HHmmss stamp found in the name and parses it with the
        /// invariant culture. A name with no stamp gives an empty match, which ParseExact rejects
        /// with a FormatException.
        /// </summary>
        private static DateTime GetDateTimeFromFileName(string filename)
        {
            var rx = new Regex(@"\d\d-\d\d-\d\d\d\d_\d\d\d\d\d\d");
            return DateTime.ParseExact(rx.Match(filename).Value, FilenameDateFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Maps a REST item to its cache type and extension, then checks the cache for the item's
        /// current modification date. Sessions and document classes keep the default xml here,
        /// which GetCachedItemDirectory replaces with qfx or dcx.
        /// </summary>
        internal static LocalCacheItem GetCacheItem(
            RestModifiableItem item,
            int parentId = 0,
            ObjectType parentType = ObjectType.None)
        {
            ItemType itemType = ItemType.Unknown;
            string extension = "xml";

            if(item is Session)
            {
                itemType = ItemType.Session;
            }
            else if(item is DocumentClass)
            {
                itemType = ItemType.DocumentClass;
            }
            else if(item is Sample)
            {
                // A sample's type and extension come from the sample itself. A leading dot in that
                // extension is stripped later by GenerateCachedFileName.
                itemType = Util.ConvertStringToEnum<ItemType>(((Sample)item).ItemType, StringComparison.InvariantCultureIgnoreCase);
                extension = ((Sample)item).Extension;
            }
            else if(item is Script)
            {
                itemType = ItemType.Script;
                // Any path ending in cs is treated as C#; every other script gets vb.
                if(((Script)item).Path.EndsWith("cs"))
                {
                    extension = "cs";
                }
                else
                {
                    extension = "vb";
                }
            }
            else
            {
                // Types other than these four throw.
                throw new ArgumentOutOfRangeException("Not a cacheable type.");
            }

            return GetCacheItem(item.Id, item.ModificationDate, itemType, parentId, parentType, extension);
        }

        /// <summary>
        /// Builds the full path for one version of an item and creates its folder if missing, but
        /// not the file. For example, document class 7 lands in DocumentClasses\7 under the cache
        /// root, with a name of 00000007, an underscore, the stamp and .dcx.
        /// </summary>
        private static string GetCacheItemFileName(int itemId, DateTime modDate, ItemType itemType, int parentId, ObjectType parentType, string extension = "xml")
        {
            string filename = string.Empty, directory = string.Empty;

            GetCachedItemDirectory(itemId, itemType, parentId, parentType, ref extension, ref directory);

            filename = GenerateCachedFileName(modDate, itemId, extension);

            if(!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            filename = Path.Combine(directory, filename);
            return filename;
        }

        /// <summary>
        /// Resolves the folder and final extension. Anything under a session goes in Sessions\{id}
        /// and anything under a document class in DocumentClasses\{id}; scripts add a Scripts
        /// subfolder and sample types add Samples.
        /// </summary>
        private static void GetCachedItemDirectory(int itemId, ItemType itemType, int parentId, ObjectType parentType, ref string extension, ref string directory)
        {
            // Sessions and document classes with no parent act as their own parent. A sample or
            // script passed with no parent reaches the default branch below and throws.
            if(parentType == ObjectType.None)
            {
                // If this is a session or document class, assume its own id and type
                if(itemType == ItemType.Session)
                {
                    parentType = ObjectType.Session;
                    parentId = itemId;
                }
                else if(itemType == ItemType.DocumentClass)
                {
                    parentType = ObjectType.DocumentClass;
                    parentId = itemId;
                }
            }

            switch(parentType)
            {
                case ObjectType.Session:
                    directory = Path.Combine(CachePath, SessionPath);
                    directory = Path.Combine(directory, parentId.ToString(CultureInfo.InvariantCulture));
                    break;

                case ObjectType.DocumentClass:
                    directory = Path.Combine(CachePath, DocClassPath);
                    directory = Path.Combine(directory, parentId.ToString(CultureInfo.InvariantCulture));
                    break;

                default:
                    throw new ArgumentOutOfRangeException("Invalid parent type.");
            }

            // Only sessions, document classes and SampleText override the extension; scripts and
            // other samples keep the one passed in.
            switch(itemType)
            {
                case ItemType.DocumentClass:
                    extension = "dcx";
                    break;

                case ItemType.Session:
                    extension = "qfx";
                    break;

                case ItemType.Script:
                    directory = Path.Combine(directory, ScriptsPath);
                    break;

                case ItemType.SampleEDoc:
                case ItemType.SampleImage:
                case ItemType.Locations:
                case ItemType.SampleText:
                case ItemType.ProcessSample:
                    directory = Path.Combine(directory, SamplesPath);
                    if(itemType == ItemType.SampleText)
                    {
                        extension = "txt";
                    }

                    break;

                default:
                    throw new ArgumentOutOfRangeException("Invalid item type.");
            }
        }

        private static string GenerateCachedFileName(DateTime modDate, int id, string ext)
        {
            // A leading dot is dropped so the format never produces two dots before the extension.
            if(ext.StartsWith("."))
            {
                ext = ext.Remove(0, 1);
            }

            // D8 pads the id to eight digits, so id 42 becomes 00000042. DeleteCachedVersions
            // relies on these first eight characters as the id prefix.
            return string.Format("{0:D8}_{1}.{2}", id, modDate.ToString(FilenameDateFormat, CultureInfo.InvariantCulture), ext);
        }

        /// <summary>
        /// Check the validity of a cache item and get a LocalCacheItem from it.
        /// </summary>
        /// <param name="itemId">The id of the item.</param>
        /// <param name="modDate">The modification date of the item.</param>
        /// <param name="itemType">The type of the item.</param>
        /// <param name="parentId">If this is an item that's a child of a session or document class, the parent id; otherwise 0.</param>
        /// <param name="parentType">If this is an item that's a child of a session or document class, the parent type; otherwise NotAValidType.</param>
        /// <param name="extension">The file extension of the cached item.</param>
        /// <returns>LocalCacheItem</returns>
        internal static LocalCacheItem GetCacheItem(int itemId, DateTime modDate, ItemType itemType, int parentId = 0, ObjectType parentType = ObjectType.None, string extension = "xml")
        {
            // The expected name depends on modDate, so a newer server date yields a name that does
            // not exist yet and triggers a refresh.
            var cacheItem = new LocalCacheItem();
            cacheItem.Filename = GetCacheItemFileName(itemId, modDate, itemType, parentId, parentType, extension);

            // check if the cache file exists.
            if(!File.Exists(cacheItem.Filename))
            {
                cacheItem.NeedsRefresh = true;
                // Other stamped versions with the same id and extension in that folder are
                // deleted. Because this branch runs only when the current name is missing, it
                // never removes the current file.
                DeleteCachedVersions(cacheItem.Filename);
            }
            else
            {
                cacheItem.NeedsRefresh = false;
            }

            return cacheItem;
        }

        private static void DeleteCachedVersions(string filename)
        {
            var dir = Path.GetDirectoryName(filename);
            var ext = Path.GetExtension(filename);
            // The pattern is the first eight characters of the name, which is the padded id, then
            // * and the extension, so every stamped version of that item matches, for example
            // 00000042*.qfx.
            var searchFilename = Path.GetFileNameWithoutExtension(filename).Substring(0, 8) + "*" + ext;

            // Files that cannot be deleted are skipped silently and left in place.
            foreach(var f in Directory.GetFiles(dir, searchFilename))
            {
                try
                {
                    File.Delete(f);
                }
                catch
                {
                }
            }
        }
        #endregion
    }
}
