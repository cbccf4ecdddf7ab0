using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Exceptions;
using Obnevio.QuickFields.Connection.Models.Application;
using Obnevio.QuickFields.Connection.Models.Rest;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Models = Obnevio.QuickFields.Connection.Models;

namespace SessionClient
{
    /// <summary>
    /// Handling of session processes.
    /// </summary>
    public class ProcessRepository : IEnumerable<Obnevio.QuickFields.Connection.Models.Application.Process>
    {
        /// <summary>
        /// All managed session processes.
        /// </summary>
        private List<Obnevio.QuickFields.Connection.Models.Application.Process> processes;

        /// <summary>
        /// Parent document class index accosiate to the processes.
        /// </summary>
        private List<int> linkToDocumentClasses;

        /// <summary>
        /// Returns the count of processes.
        /// </summary>
        public int Count { get { return this.processes.Count; } }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ProcessRepository()
        {
            this.processes = new List<Obnevio.QuickFields.Connection.Models.Application.Process>();
            this.linkToDocumentClasses = new List<int>();
        }

        /// <summary>
        /// Returns enumerator.
        /// </summary>
        public IEnumerator<Obnevio.QuickFields.Connection.Models.Application.Process> GetEnumerator()
        {
            return this.processes.GetEnumerator();
        }

        /// <summary>
        /// Returns enumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Ads a new process to the process repository and associates a document class
        /// index with it.
        /// </summary>
        public void Add(Obnevio.QuickFields.Connection.Models.Application.Process process, int parentIdx)
        {
            this.processes.Add(process);
            this.linkToDocumentClasses.Add(parentIdx);
        }

        /// <summary>
        /// Posts managed session processes.
        /// </summary>
        public IList<PublishResult> Post(HttpConnector httpConnector, DocumentClassRepository documentClassRepo, SessionRepository sessionRepo)
        {
            List<PublishResult> results = new List<PublishResult>();

            results.AddRange(this.PostSessionProcesses(httpConnector, sessionRepo));
            results.AddRange(this.PostDocumentClassProcesses(httpConnector, documentClassRepo));

            return results;
        }

        /// <summary>
        /// Posts managed session processes.
        /// </summary>
        private IList<PublishResult> PostSessionProcesses(HttpConnector httpConnector, SessionRepository sessionRepo)
        {
            List<PublishResult> results = new List<PublishResult>();

            // With no sessions there is no parent to attach to, so session processes are skipped
            // entirely.
            if (sessionRepo.Count == 0)
                return results;

            // Only for created/updated versions.
            PublishStatus sessionStatus = sessionRepo.GetSessionStatus(0);

            // Only session 0 is used as the parent; processes are posted only when that session
            // was just created or is being updated, never for failed or untouched sessions.
            if (sessionStatus != PublishStatus.Created && sessionStatus != PublishStatus.Updated)
                return results;

            Models.Rest.Session restSession = sessionRepo.GetRestSession(0);
            Models.Application.Session session = sessionRepo.GetSession(0);

            // processes and linkToDocumentClasses are parallel lists, so the loop walks by index
            // rather than by enumerator.
            for (int processIdx = 0; processIdx < this.processes.Count; processIdx++)
            {
                Obnevio.QuickFields.Connection.Models.Application.Process process = this.processes[processIdx];

                // Document class processes are handled in PostDocumentClassProcesses; here only
                // processes under the session are posted.
                if (process.ParentType == ObjectType.DocumentClass)
                    continue;

                Obnevio.QuickFields.Connection.Models.Rest.Process restProcess = null;

                // Add/set the session parent id.
                process.ParentId = restSession.Id;

                // Post the item.
                restProcess = httpConnector.PostSessionProcess(restSession, process: process.Convert());

                // An id of 0 or less from the server counts as a failed post, the same as a null
                // result.
                if (restProcess != null && restProcess.Id > 0)
                {
                    // Update id.
                    process.Id = restProcess.Id;
                }
                else // Posting process failed.
                {
                    // A failed process marks the owning session as failed, so Rollback later
                    // deletes a newly created session or restores the earlier version of an
                    // updated one.
                    sessionStatus = (sessionStatus == PublishStatus.Created) ? PublishStatus.CreateFailed : PublishStatus.UpdateFailed;
                    sessionRepo.SetSessionStatus(0, sessionStatus);

                    string message = string.Format(Resource.PostingProcessFailed, process.Name);
                    results.Add(new PublishResult() { ObjectName = session.Name, ObjectType = ObjectType.Session, Status = sessionStatus, Message = message });

                    // No use trying again.
                    break;
                }
            }
            return results;
        }

        /// <summary>
        /// Posts managed document class processes.
        /// </summary>
        private IList<PublishResult> PostDocumentClassProcesses(HttpConnector httpConnector, DocumentClassRepository documentClassRepo)
        {
            List<PublishResult> results = new List<PublishResult>();

            for (int processIdx = 0; processIdx < this.processes.Count; processIdx++)
            {
                Obnevio.QuickFields.Connection.Models.Application.Process process = this.processes[processIdx];
                // The link is the document class index stored by Add at the same position, so Add
                // must always append to both lists together.
                int link = this.linkToDocumentClasses[processIdx];

                if (process.ParentType == ObjectType.Session)
                    continue;

                PublishStatus linkedDocumentClasStatus = documentClassRepo.GetDocumentClassStatus(link);
                // Processes whose document class was not created or updated in this run, or has
                // already failed, are left alone.
                if (linkedDocumentClasStatus != PublishStatus.Created && linkedDocumentClasStatus != PublishStatus.Updated)
                    continue;

                Obnevio.QuickFields.Connection.Models.Rest.Process restProcess = null;
                string linkedDocumentClassName = documentClassRepo.GetDocumentClass(link).Name;

                Models.Rest.DocumentClass linkedRestDocumentClass = documentClassRepo.GetRestDocumentClass(link);

                process.ParentId = linkedRestDocumentClass.Id;
                restProcess = httpConnector.PostDocumentClassProcess(linkedRestDocumentClass, process: process.Convert());

                if (restProcess != null && restProcess.Id > 0)
                {
                    // Update id.
                    process.Id = restProcess.Id;
                }
                else // Posting process failed.
                {
                    // Unlike the session loop this does not stop on failure, since other processes
                    // may belong to other document classes that are still fine.
                    linkedDocumentClasStatus = (linkedDocumentClasStatus == PublishStatus.Created) ? PublishStatus.CreateFailed : PublishStatus.UpdateFailed;
                    documentClassRepo.SetDocumentClassStatus(link, linkedDocumentClasStatus);

                    string message = string.Format(Resource.PostingProcessFailed, process.Name);
                    results.Add(new PublishResult() { ObjectName = linkedDocumentClassName, ObjectType = ObjectType.DocumentClass, Status = linkedDocumentClasStatus, Message = message});
                }
            }
            return results;
        }
    }

    /// <summary>
    /// Handling of repository sessions.
    /// </summary>
    public class SessionRepository : IRepository,  IEnumerable<Obnevio.QuickFields.Connection.Models.Application.Session>
    {
        /// <summary>
        /// All managed repository sessions.
        /// </summary>
        private List<Obnevio.QuickFields.Connection.Models.Application.Session> sessions;

        /// <summary>
        /// All managed repository sessions indexed by the session id.
        /// </summary>
        private Dictionary<int, Obnevio.QuickFields.Connection.Models.Rest.Session> restSessions;

        /// <summary>
        /// A list of repository sessions statuses.
        /// </summary>
        private List<PublishStatus> sessionStatuses;

        /// <summary>
        /// Returns the number of repository sessions.
        /// </summary>
        public int Count { get { return this.sessions.Count; } }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SessionRepository()
        {
            this.sessions = new List<Obnevio.QuickFields.Connection.Models.Application.Session>();
            this.restSessions = new Dictionary<int, Obnevio.QuickFields.Connection.Models.Rest.Session>();
            this.sessionStatuses = new List<PublishStatus>();
        }

        /// <summary>
        /// Returns enumerator.
        /// </summary>
        public IEnumerator<Obnevio.QuickFields.Connection.Models.Application.Session> GetEnumerator()
        {
            return this.sessions.GetEnumerator();
        }

        /// <summary>
        /// Returns enumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Ads a repository session.
        /// </summary>
        /// <param name="httpConnector">The http client to use for the connection.</param>
        /// <param name="session">The repository session to add.</param>
        public void Add(HttpConnector httpConnector, Obnevio.QuickFields.Connection.Models.Application.Session session)
        {
            // A session whose id is already known is ignored, so adding it twice neither
            // duplicates it nor appends a second status.
            if (restSessions.ContainsKey(session.Id) == true)
                return;

            // Even if the session id is 0 it's due to repository instantiation -> not considered as an error.
            if (session.Id > 0)
            {
                Models.Rest.Session restSession = null;

                // Check for existance.
                try
                {
                    restSession = httpConnector.GetSession(session.Convert());
                }
                catch (ConnectionFailedException)
                {
                    restSession = null;
                }
                catch (AggregateException ex)
                {
                    // A connection failure, bare or wrapped in an AggregateException, is treated
                    // as "session not on the server"; any other aggregate error is rethrown.
                    if (ex.InnerExceptions.Any(e => e is ConnectionFailedException))
                        restSession = null;
                    else
                        throw;
                }

                // The session is listed once its existence check has not thrown, so sessions and
                // sessionStatuses stay aligned by index in every branch.
                sessions.Add(session);

                // A session missing on the server is recreated; it gets no rest entry here, which
                // AddRestSession supplies after posting.
                if (restSession == null || restSession.Id == 0) // Not existing, new repository sessions has to be posted.
                {
                    this.sessionStatuses.Add(PublishStatus.ToBeCreated);
                    return;
                }

                // Update name and description.
                restSession.Name = session.Name;
                restSession.Description = session.Description;

                restSessions.Add(session.Id, restSession);
                this.sessionStatuses.Add(PublishStatus.ToBeUpdated);
            }
            else
            {
                sessions.Add(session);
                this.sessionStatuses.Add(PublishStatus.ToBeCreated);
            }
        }

        /// <summary>
        /// Ads a rest session.
        /// </summary>
        /// <param name="restSession">The rest session to add.</param>
        /// <param name="idx">The index of the repository session to add.</param>
        public void AddRestSession(Obnevio.QuickFields.Connection.Models.Rest.Session restSession, int idx)
        {
            // idx is the position in the sessions list, so the rest session can be tied back to
            // its repository session.
            if (idx < 0 || this.sessions.Count <= idx)
                throw new ArgumentOutOfRangeException();

            if (restSession.Id <= 0)
                throw new Exception(Resource.InvalidId);

            // An id that is already known leaves both the map and the session id unchanged, so
            // repeated calls are harmless.
            if (restSessions.ContainsKey(restSession.Id) == false)
            {
                this.restSessions.Add(restSession.Id, restSession);
                // The local session takes the server id, which is the key GetRestSession uses to
                // find the rest session.
                this.sessions[idx].Id = restSession.Id;
            }
        }

        /// <summary>
        /// Returns the status of the given repository session.
        /// </summary>
        /// <param name="idx">The index of the repository session to get the status of.</param>
        public PublishStatus GetSessionStatus(int idx)
        {
            if (idx >= 0 && sessionStatuses.Count > idx)
                return sessionStatuses[idx];

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Sets the status of the given repository session.
        /// </summary>
        /// <param name="idx">The index of the repository session to set the status of.</param>
        public void SetSessionStatus(int idx, PublishStatus status)
        {
            if (idx >= 0 && sessionStatuses.Count > idx)
            {
                sessionStatuses[idx] = status;
                return;
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Returns the repository session at the given index.
        /// </summary>
        /// <param name="idx">The index of the repository session to return.</param>
        public Obnevio.QuickFields.Connection.Models.Application.Session GetSession(int idx)
        {
            if (idx >= 0 && sessions.Count > idx)
                return this.sessions[idx];

            return null;
        }

        /// <summary>
        /// Returns the repository session associate to the given id.
        /// </summary>
        /// <param name="id">The id of the repository session to return.</param>
        public Obnevio.QuickFields.Connection.Models.Application.Session GetSessionById(int id)
        {
            if (id > 0)
            {
                foreach (Obnevio.QuickFields.Connection.Models.Application.Session session in this.sessions)
                {
                    if (session.Id == id)
                        return session;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the rest session at the given index.
        /// </summary>
        /// <param name="idx">The index of the repository session to return the rest session of.</param>
        public Obnevio.QuickFields.Connection.Models.Rest.Session GetRestSession(int idx)
        {
            Obnevio.QuickFields.Connection.Models.Application.Session session = this.GetSession(idx);

            // Lookup goes through the session id, so a session added with id 0 has no rest session
            // until AddRestSession sets its id.
            if (session != null && restSessions.ContainsKey(session.Id) == true)
                return restSessions[session.Id];

            return null;
        }

        /// <summary>
        /// Returns the rest session associate to the given id.
        /// </summary>
        /// <param name="id">The id of the repository session to return.</param>
        public Obnevio.QuickFields.Connection.Models.Rest.Session GetRestSessionById(int id)
        {
            if (restSessions.ContainsKey(id))
                return this.restSessions[id];

            return null;
        }

        /// <summary>
        /// Returns the id of the given repository session.
        /// </summary>
        /// <param name="idx">The index of the repository session to get the id of.</param>
        public int GetSessionItemId(int idx)
        {
            if (idx >= 0 && sessions.Count > idx)
                return this.sessions[idx].Id;

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Removes the repository session at the given index.
        /// </summary>
        /// <param name="idx">The index of the repository session to remove.</param>
        public bool RemoveAt(int idx)
        {
            if (idx >= 0 && sessions.Count > idx)
            {
                // The status is removed together with the session so later indexes stay aligned
                // with sessionStatuses; rest sessions are kept.
                this.sessions.RemoveAt(idx);
                this.sessionStatuses.RemoveAt(idx);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rollback the repository session to the last version before it was updated by quickfields.
        /// </summary>
        /// <param name="httpConnector">The http client to use for the connection.</param>
        public IList<PublishResult> Rollback(HttpConnector httpConnector)
        {
            List<PublishResult> results = new List<PublishResult>();

            int sessionIdx = 0;
            foreach (Obnevio.QuickFields.Connection.Models.Application.Session session in this.sessions)
            {
                // Sessions that never reached the server have no rest session and nothing to undo,
                // but the index must still advance to keep statuses aligned.
                if (restSessions.ContainsKey(session.Id) == false)
                {
                    sessionIdx++;
                    continue;
                }

                Obnevio.QuickFields.Connection.Models.Rest.Session restSession = restSessions[session.Id];

                if (sessionStatuses[sessionIdx] == PublishStatus.CreateFailed)
                {
                    // A session created during this run is undone by deleting it on the server.
                    if (httpConnector.DeleteSession(restSession) == false)
                    {
                        // Failed to delete the session created.
                        string message = string.Format(Resource.DeletingSessionFailed, restSession.Name);
                        results.Add(new PublishResult() { ObjectName = restSession.Name, ObjectType = ObjectType.Session, Status = PublishStatus.CleanupFailed, Message = message });
                    }
                }
                else if (sessionStatuses[sessionIdx] == PublishStatus.UpdateFailed)
                {
                    IList<Models.Rest.Version> versions = httpConnector.GetSessionVersions(restSession).ToList();

                    // The version matching the session's current version number is posted again
                    // with id 0, so the server stores it as a new version that restores the
                    // earlier state.
                    foreach (Models.Rest.Version version in versions)
                    {
                        // We only want to undo the modification to the selected session.
                        if (version.VersionNumber != restSession.Version)
                            continue;

                        // Id 0 makes the server treat the copy as a new version instead of the
                        // existing one.
                        version.Id = 0;

                        Models.Rest.Version restVersion = httpConnector.PostSessionVersion(restSession, version);
                        if (restVersion == null || restVersion.Id == 0)
                        {
                            // Failed to rollback the session version created.
                            string message = string.Format(Resource.DeletingSessionVersionFailed, restSession.Name);
                            results.Add(new PublishResult() { ObjectName = restSession.Name, ObjectType = ObjectType.Session, Status = PublishStatus.CleanupFailed, Message = message });
                        }
                    }
                }
                // The index tracks the status belonging to the current session and must advance on
                // every path.
                sessionIdx++;
            }
            return results;
        }

        /// <summary>
        /// Clears the collections.
        /// </summary>
        public void Clear()
        {
            this.sessions.Clear();
            this.restSessions.Clear();
            this.sessionStatuses.Clear();
        }

    }
    /// <summary>
    /// A minimum representation of a version control data.
    /// </summary>
    public class Item
    {
        /// <summary>
        /// The id number of the item (based on quickfields or repository).
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// The file path name (such as 'var.chk appl.chk').
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The id of the parent item (such as parent script or sample).
        /// </summary>
        public int ParentId { get; set; }

        /// <summary>
        /// The type of item (such as 'Script').
        /// </summary>
        public string ItemType { get; set; }

        /// <summary>
        /// The version number..
        /// </summary>
        public int Version { get; set; }
    }
    /// <summary>
    /// A minimum representation of a version control data container.
    /// </summary>
    public class ItemData
    {
        /// <summary>
        /// The item data.
        /// </summary>
        protected string Data { get; set; }

        /// <summary>
        /// The item metadata.
        /// </summary>
        protected Dictionary<string, Obnevio.QuickFields.Connection.Models.Rest.Metadata> ItemMetadata { get; set; }

        /// <summary>
        /// The item representation.
        /// </summary>
        private Item Item { get; set; }

        /// <summary>
        /// The parent item type.
        /// </summary>
        private ItemType ParentType { get; set; }

        /// <summary>
        /// Cache file, holding the images of the data container, is set.
        /// </summary>
        public string CacheFile { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="type">Item type.</param>
        public ItemData(ItemType type)
        {
            // RepositorySession, DocumentClass or Script item type.
            if (type == ItemType.Session || type == ItemType.DocumentClass || type == ItemType.Script)
            {
                // Only session, document class and script items use the base Item; samples and
                // scripts keep their own rest item instead.
                this.Item = new Item();
                this.Item.ItemType = Dictionary.Instance.LookUpItemType(type);

                this.Data = string.Empty;

                this.ItemMetadata = new Dictionary<string,Obnevio.QuickFields.Connection.Models.Rest.Metadata>();
            }
            else
                throw new Exception(Resource.InvalidItemType);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        protected ItemData()
        {
            this.Data = string.Empty;
        }

        /// <summary>
        /// Gets the item.
        /// </summary>
        public virtual Item GetItem()
        {
            return this.Item;
        }

        /// <summary>
        /// Sets the item.
        /// </summary>
        public virtual void SetItem(Item item)
        {
            this.Item = item;
        }

        /// <summary>
        /// Gets the data of the container.
        /// </summary>
        public string GetData()
        {
            return this.Data;
        }

        /// <summary>
        /// Sets the data of the container.
        /// </summary>
        public void SetData(string data)
        {
            this.Data = data;
        }

        /// <summary>
        /// Gets the metadata of the container.
        /// </summary>
        public IDictionary<string, Obnevio.QuickFields.Connection.Models.Rest.Metadata> GetMetadata()
        {
            return this.ItemMetadata;
        }

        /// <summary>
        /// Sets the metadata of the container.
        /// </summary>
        public void SetMetadata(IDictionary<string, Obnevio.QuickFields.Connection.Models.Rest.Metadata> metadata)
        {
            // A dictionary that is not a Dictionary<string, Metadata> is stored as null.
            this.ItemMetadata = metadata as Dictionary<string, Obnevio.QuickFields.Connection.Models.Rest.Metadata>;
        }

        /// <summary>
        /// Appends the provided data to the existing data.
        /// </summary>
        public void AppendData(string data)
        {
            this.Data += data;
        }

        /// <summary>
        /// Gets the id of the item.
        /// </summary>
        public virtual int GetId()
        {
            return this.Item.Id;
        }

        /// <summary>
        /// Sets the id of the item.
        /// </summary>
        public virtual void SetId(int id)
        {
            this.Item.Id = id;
        }

        /// <summary>
        /// Gets the name of the item.
        /// </summary>
        public virtual string GetName()
        {
            return this.Item.Name;
        }

        /// <summary>
        /// Sets the name of the item.
        /// </summary>
        public virtual void SetName(string name)
        {
            this.Item.Name = name;
        }

        /// <summary>
        /// Gets the parent id of the item.
        /// </summary>
        public virtual int GetParentId()
        {
            return this.Item.ParentId;
        }

        /// <summary>
        /// Sets the parent id of the item.
        /// </summary>
        public virtual void SetParentId(int parentId)
        {
            if (parentId > 0)
                this.Item.ParentId = parentId;
            else
                throw new Exception(Resource.InvalidParentId);
        }

        /// <summary>
        /// Sets the parent type of the item.
        /// </summary>
        public void SetParentType(ItemType type)
        {
            this.ParentType = type;
        }

        /// <summary>
        /// Gets the parent type of the item.
        /// </summary>
        public ItemType GetParentType()
        {
            return this.ParentType;
        }


        /// <summary>
        /// Gets the type of the item.
        /// </summary>
        public virtual string GetItemType()
        {
            return this.Item.ItemType;
        }
    }

    /// <summary>
    /// A class containing a sample.
    /// </summary>
    public class SampleData : ItemData
    {
        /// <summary>
        /// The sample item.
        /// </summary>
        private Obnevio.QuickFields.Connection.Models.Rest.Sample Item;

        /// <summary>
        /// The image data of the sample.
        /// </summary>
        string ImagePath;

        /// <summary>
        /// true if the sample is a document class
        /// </summary>
        public bool IsDocumentClass { get; set; }

        /// <summary>
        /// The id of the parent, i.e. the document class id, if sample is a page of that document class. Needed since current layout does not store page id on rest item.
        /// </summary>
        int ParentId { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SampleData() : base()
        {
            this.Item = new Models.Rest.Sample();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="type">Sample type.</param>
        public SampleData(ItemType type) : base()
        {
            // Static, compound or document image, page template and settings item type.
            if (type == ItemType.SampleImage || type == ItemType.SampleEDoc || type == ItemType.ProcessSample ||
                type == ItemType.SampleText || type == ItemType.Locations)
            {
                this.Item = new Models.Rest.Sample();
                this.Item.ItemType = type.ConvertEnumToString();
                this.ImagePath = string.Empty;

                this.Item.Name = string.Empty;

                this.SetParentType(ItemType.Session);
            }
            else
                throw new Exception(Resource.InvalidSampleType);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sample">The sample item.</param>
        public SampleData(Models.Rest.Sample sample) : base()
        {
            this.Item = sample;
            this.ImagePath = string.Empty;
        }

        /// <summary>
        /// Sets the sample name.
        /// </summary>
        public override void SetName(string name)
        {
            this.Item.Name = name;
        }

        /// <summary>
        /// Gets the sample name.
        /// </summary>
        public override string GetName()
        {
            return this.Item.Name;
        }

        /// <summary>
        /// Sets the page number of the sample.
        /// </summary>
        public void SetPageNumber(int pageNumber)
        {
            // Page numbers below 1 are stored as 1, so a page number is always 1 or more.
            if (pageNumber > 0)
                this.Item.PageNumber = pageNumber;
            else
                this.Item.PageNumber = 1;
        }

        /// <summary>
        /// Gets the page number of the sample.
        /// </summary>
        public int GetPageNumber()
        {
            return this.Item.PageNumber;
        }

        /// <summary>
        /// Sets the file extension of the sample.
        /// </summary>
        public void SetExtension(string extension)
        {
            this.Item.Extension = extension;
        }

        /// <summary>
        /// Gets the file extension of the sample.
        /// </summary>
        public string GetExtension()
        {
            return this.Item.Extension;
        }

        /// <summary>
        /// Sets the source of the sample.
        /// </summary>
        public void SetSource(string source)
        {
            this.Item.Source = source;
        }

        /// <summary>
        /// Gets the source of the sample.
        /// </summary>
        public string GetSource()
        {
            return this.Item.Source;
        }

        /// <summary>
        /// Sets the image data of the sample.
        /// </summary>
        public void SetImageData(byte[] image)
        {
            // Every call writes a new temporary file with a fresh GUID name; the previous cache
            // file is left as it is.
            this.ImagePath = GetImageFilePath();

            File.WriteAllBytes(this.ImagePath, image);
        }

        private string GetImageFilePath()
        {
            string filename = string.Empty;

            // The file suffix depends on the sample type: images keep their own extension, page
            // templates use .txt and sampling settings use .loc.
            ItemType sampleType = this.Item.ItemType.ConvertStringToEnum<ItemType>(StringComparison.InvariantCultureIgnoreCase);
            if (sampleType == ItemType.SampleImage || sampleType == ItemType.SampleEDoc || sampleType == ItemType.ProcessSample)
                filename = Guid.NewGuid().ToString() + GetExtension();
            else if (sampleType == ItemType.SampleText)
                filename = Guid.NewGuid().ToString() + ".txt";
            else if (sampleType == ItemType.Locations)
                filename = Guid.NewGuid().ToString() + ".loc";
            else
                throw new Exception("Wrong item type (no image data).");

            return Path.Combine(Path.GetTempPath(), filename);
        }
        /// <summary>
        /// Sets the image data of the sample, taking the content from the given xml element.
        /// </summary>
        public void SetImageData(XElement element)
        {
            // A FilePath attribute points at an existing file that is used directly; otherwise
            // child elements carry the content as base64.
            XAttribute filePathAttribute = element.Attribute("FilePath");

            if (filePathAttribute == null)
            {
                // An empty element leaves ImagePath unchanged, so HasData stays false for a new
                // sample.
                if (!element.IsEmpty)
                {
                    // Store a cached version of the data.
                    this.ImagePath = GetImageFilePath();

                    using (FileStream fs = new FileStream(this.ImagePath, FileMode.Create))
                    {
                        XNode data = element.FirstNode;
                        while (data != null)
                        {
                            // Each child element holds one base64 chunk; chunks are decoded and
                            // written in document order so they join into a single file.
                            byte[] byteBuf = Convert.FromBase64String(((XElement)data).Value);

                            // Write images to local path.
                            fs.Write(byteBuf, 0, byteBuf.Length);

                            data = data.NextNode;
                        }
                    }
                }
            }
            else
                ImagePath = filePathAttribute.Value;
        }

        /// <summary>
        /// Gets the image data of the sample.
        /// </summary>
        public byte[] GetImageData()
        {
            // Get (still) compressed image data from cached image.
            if (string.IsNullOrEmpty(this.ImagePath))
                return null;

            // An empty path means no data and returns null, while a path whose file has gone is an
            // error.
            if (File.Exists(this.ImagePath) == false)
                throw new Exception(Resource.ImageDataFileNotFound);

            return File.ReadAllBytes(this.ImagePath);
        }

        /// <summary>
        /// Gets the image file.
        /// </summary>
        public string GetImagePath()
        {
            return this.ImagePath;
        }

        /// <summary>
        /// Gets the sample item.
        /// </summary>
        public Models.Rest.Sample GetItem()
        {
            return this.Item;
        }

        /// <summary>
        /// Returns the indication if the sample has image data or not.
        /// </summary>
        public bool HasData()
        {
            return !string.IsNullOrEmpty(this.ImagePath) && File.Exists(this.ImagePath);
        }

        /// <summary>
        /// Sets the sample item.
        /// </summary>
        public void SetItem(Models.Rest.Sample sample)
        {
            this.Item = sample;
        }

        /// <summary>
        /// Gets the id of the sample.
        /// </summary>
        public override int GetId()
        {
            return this.Item.Id;
        }

        /// <summary>
        /// Sets the id.
        /// </summary>
        public override void SetId(int id)
        {
            this.Item.Id = id;
        }

        /// <summary>
        /// Gets the parent id.
        /// </summary>
        public override int GetParentId()
        {
            return this.ParentId;
        }

        /// <summary>
        /// Sets the parent id.
        /// </summary>
        public override void SetParentId(int parentId)
        {
            if (parentId > 0)
                this.ParentId = parentId;
            else
                throw new Exception(Resource.InvalidParentId);
        }


        /// <summary>
        /// Gets the type of the item.
        /// </summary>
        public override string GetItemType()
        {
            return this.Item.ItemType;
        }
    }

    /// <summary>
    /// A class containing a script.
    /// </summary>
    public class ScriptData : ItemData
    {
        /// <summary>
        /// An auxillary data location for storing the decompressed script data.
        /// </summary>
        private byte[] DecompressedData;

        /// <summary>
        /// The script item.
        /// </summary>
        private Obnevio.QuickFields.Connection.Models.Rest.Script Item { get; set; }

        /// <summary>
        /// The id of the parent, i.e. the document class id. Needed since DocumentClass object does not support a Parent reference.
        /// </summary>
        int ParentId { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ScriptData() : base(ItemType.Script)
        {
            this.Item = new Models.Rest.Script();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="script">The script item.</param>
        public ScriptData(Models.Rest.Script script) : base(ItemType.Script)
        {
            this.Item = script;
        }

        /// <summary>
        /// Sets the script path.
        /// </summary>
        public void SetPath(string path)
        {
            this.Item.Path = path;
        }

        /// <summary>
        /// Gets the script path.
        /// </summary>
        public string GetPath()
        {
            return this.Item.Path;
        }

        /// <summary>
        /// Sets the enabled state of the script.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            this.Item.Enabled = enabled;
        }

        /// <summary>
        /// Gets the enabled state of the script.
        /// </summary>
        public bool GetEnabled()
        {
            return this.Item.Enabled;
        }

        /// <summary>
        /// Sets the compressed script size.
        /// </summary>
        public void SetCompressedSize(int compressedSize)
        {
            this.Item.CompressedSize = compressedSize;
        }

        /// <summary>
        /// Gets the compressed script size.
        /// </summary>
        public int GetCompressedSize()
        {
            return this.Item.CompressedSize;
        }

        /// <summary>
        /// Sets the raw script size.
        /// </summary>
        public void SetRawSize(int rawSize)
        {
            this.Item.RawSize = rawSize;
        }

        /// <summary>
        /// Gets the raw script size.
        /// </summary>
        public int GetRawSize()
        {
            return this.Item.RawSize;
        }

        /// <summary>
        /// Gets the script item.
        /// </summary>
        public Models.Rest.Script GetItem()
        {
            return this.Item;
        }

        /// <summary>
        /// Sets the script item.
        /// </summary>
        public void SetItem(Models.Rest.Script script)
        {
            this.Item = script;
        }

        /// <summary>
        /// Gets the id of the script.
        /// </summary>
        public override int GetId()
        {
            return this.Item.Id;
        }

        /// <summary>
        /// Sets the id.
        /// </summary>
        public override void SetId(int id)
        {
            this.Item.Id = id;
        }

        /// <summary>
        /// Gets the parent id.
        /// </summary>
        public override int GetParentId()
        {
            return this.ParentId;
        }

        /// <summary>
        /// Sets the parent id.
        /// </summary>
        public override void SetParentId(int parentId)
        {
            if (parentId > 0)
                this.ParentId = parentId;
            else
                throw new Exception(Resource.InvalidParentId);
        }

        /// <summary>
        /// Sets decompressed data.
        /// </summary>
        public void SetDecompressedData(byte[] decompressedData) 
        {
            // The compressed size must be known first, because the compressed result is built to
            // exactly that length.
            if (this.Item.CompressedSize == 0)
                throw new Exception(Resource.ScriptRawSizeNotSet);

            this.DecompressedData = decompressedData;

            // Remember to set the compressed script data.
            // The same length is needed to make the scripts comparable!.
            this.Data = Helper.CompressScriptData(decompressedData, this.Item.CompressedSize);
        }

        /// <summary>
        /// Sets compressed data.
        /// </summary>
        public void SetCompressedData(string compressedData) 
        {
            // The raw size is needed to decompress; both the compressed and decompressed forms are
            // kept in step.
            if (this.Item.RawSize == 0)
                throw new Exception(Resource.ScriptRawSizeNotSet);

            this.Data = compressedData;

            this.DecompressedData = Helper.DecompressScriptData(compressedData, this.Item.RawSize);
        }

        /// <summary>
        /// Gets decompressed data.
        /// </summary>
        public byte[] GetDecompressedData()
        {
            return this.DecompressedData;
        }

        /// <summary>
        /// Gets compressed data.
        /// </summary>
        public string GetCompressedData()
        {
            return this.Data;
        }


        /// <summary>
        /// Gets the type of the item.
        /// </summary>
        public override string GetItemType()
        {
            // The script type is fixed, so it is looked up directly instead of read from the rest
            // item.
            return Dictionary.Instance.LookUpItemType(ItemType.Script);
        }
    }
}
