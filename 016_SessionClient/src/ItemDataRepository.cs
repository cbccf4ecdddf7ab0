/*
 * Holds an ordered list of item data with a parallel list of parent indexes, and pushes that
 * content to a Quick Fields server through HttpConnector. Each outcome is recorded both as a
 * PublishResult and as a status in the session or document class repository. Publishing runs in
 * stages: SendSessions and SendDocumentClasses create or update the top-level objects and their
 * metadata, SendWithoutData creates or reuses sample and script records without payloads, and
 * SendData uploads image and script content. The later stages act only on objects whose status is
 * Created or Updated and on items with a nonzero id, so the stages are meant to run in that order.
 */
using Obnevio.QuickFields.Connection;
using Obnevio.QuickFields.Connection.Exceptions;
using Obnevio.QuickFields.Connection.Models.Application;
using Obnevio.QuickFields.Connection.Models.Rest;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Metadata = Obnevio.QuickFields.Connection.Models.Rest.Metadata;
using Sample = Obnevio.QuickFields.Connection.Models.Rest.Sample;
using Script = Obnevio.QuickFields.Connection.Models.Rest.Script;

namespace SessionClient
{
    /// <summary>
    /// Represents a set of item data
    /// </summary>
    public class ItemDataRepository : IEnumerable<ItemData>
    {
        /// <summary>
        /// Items in insertion order. A position in this list is the itemIdx that the send methods
        /// walk, and it lines up one-to-one with linkToParent.
        /// </summary>
        private List<ItemData> itemDataCollection;
        /// <summary>
        /// Parent index for the item at the same position in itemDataCollection. For document class
        /// samples the send methods read it as the class's position in DocumentClassRepository.
        /// Session samples and scripts are always tied to the session at index 0 instead.
        /// </summary>
        private List<int> linkToParent;

        /// <summary>
        /// Counts items only; the public Add keeps the parent links at the same length.
        /// </summary>
        public int Count
        {
            get { return this.itemDataCollection.Count; }
        }

        /// <summary>
        /// Creates a new instance of the ItemDataRepository class
        /// </summary>
        public ItemDataRepository()
        {
            // Both lists start empty, so every send method returns an empty result list until
            // items are added.
            this.itemDataCollection = new List<ItemData>();
            this.linkToParent = new List<int>();
        }

        /// <summary>
        /// Return an Enumerator object
        /// </summary>
        /// <returns>Enumerator</returns>
        public IEnumerator<ItemData> GetEnumerator()
        {
            // Enumerates items in insertion order without their parent links. Changing the
            // collection during enumeration makes the List enumerator throw.
            return this.itemDataCollection.GetEnumerator();
        }

        /// <summary>
        /// Return an Enumerator object, for IEnumerable interface
        /// </summary>
        /// <returns>Enumerator</returns>
        IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // The non-generic form forwards to the generic enumerator so both foreach forms see
            // the same sequence.
            return this.GetEnumerator();
        }

        /// <summary>
        /// Appends the item and its parent index together, which keeps both lists the same length.
        /// No check is made that parentIdx points at an existing parent. For a document class
        /// sample, the send methods use it as the class's position in DocumentClassRepository, for
        /// example 2 for the third class.
        /// </summary>
        public void Add(ItemData itemData, int parentIdx)
        {
            this.itemDataCollection.Add(itemData);
            linkToParent.Add(parentIdx);
        }

        /// <summary>
        /// Get ItemData object
        /// </summary>
        /// <param name="idx">ItemData index in this repository</param>
        /// <returns>ItemData object</returns>
        public ItemData GetItemData(int idx)
        {
            // Out-of-range indexes return null instead of throwing. For example, with 3 items both
            // idx 3 and idx -1 yield null.
            if(idx < 0 || this.itemDataCollection.Count <= idx)
            {
                return null;
            }
            return this.itemDataCollection[idx];
        }

        /// <summary>
        /// Send session items and document class items without data
        /// </summary>
        /// <param name="httpConnector">HttpConnector used to send HTTP requests</param>
        /// <param name="documentClassRepo">The document class repository that contains the document class object collection</param>
        /// <param name="sessionRepo">The session repository that contains the session object collection</param>
        /// <returns>Publish results</returns>
        public IList<PublishResult> SendWithoutData(HttpConnector httpConnector, DocumentClassRepository documentClassRepo, SessionRepository sessionRepo)
        {
            // Sessions go first, then document classes, and the results are concatenated in that
            // order. An exception rethrown inside either pass ends the whole call, and the results
            // gathered so far are lost with it.
            List<PublishResult> publishResultList = new List<PublishResult>();
            publishResultList.AddRange(this.SendSessionItemsWithoutData(httpConnector, sessionRepo));
            publishResultList.AddRange(SendDocumentClassItemsWithoutData(httpConnector, documentClassRepo));

            return publishResultList;
        }

        /// <summary>
        /// Send session items and document class items with data
        /// </summary>
        /// <param name="httpConnector">HttpConnector used to send HTTP requests</param>
        /// <param name="documentClassRepo">The document class repository that contains the document class object collection</param>
        /// <param name="sessionRepo">The session repository that contains the session object collection</param>
        /// <returns>Publish results</returns>
        public IList<PublishResult> SendData(HttpConnector httpConnector, DocumentClassRepository documentClassRepo, SessionRepository sessionRepo)
        {
            // Same ordering as SendWithoutData: session samples and scripts first, then document
            // class samples. Neither pass catches connector exceptions, so one thrown there
            // propagates out of this call.
            List<PublishResult> publishResultList = new List<PublishResult>();
            publishResultList.AddRange(this.SendSessionItemData(httpConnector, sessionRepo));
            publishResultList.AddRange(this.SendDocumentClassItemData(httpConnector, documentClassRepo));

            return publishResultList;
        }

        /// <summary>
        /// Send session to a Quick Fields Server.
        /// Once sent, the id of the session is set and its status changes to Created
        /// </summary>
        /// <param name="httpConnector">HttpConnector used to send HTTP requests</param>
        /// <param name="sessionRepo">The session repository that contains the session object collection</param>
        /// <param name="resolveNameConflicts">Whether to auto rename the session</param>
        /// <returns>Publish results</returns>
        public IList<PublishResult> SendSessions(HttpConnector httpConnector, SessionRepository sessionRepo, bool resolveNameConflicts)
        {
            // Walks every item but acts only on session items. sessionIdx counts session items
            // seen so far, so the nth session item is paired with repository entry n. For example,
            // items [Session, Sample, Session] map to session indexes 0 and 1.
            List<PublishResult> publishResultList = new List<PublishResult>();

            int sessionIdx = 0;
            foreach (ItemData itemData in itemDataCollection)
            {
                // Non-session items fall through without advancing sessionIdx. The comparison uses
                // the value looked up for ItemType.Session, not the enum itself.
                if (itemData.GetItemType() == Dictionary.Instance.LookUpItemType(ItemType.Session))
                {
                    // Only ToBeUpdated and ToBeCreated trigger requests. Any other status sends
                    // nothing and adds no result, but the index still advances at the bottom.
                    PublishStatus sessionStatus = sessionRepo.GetSessionStatus(sessionIdx);
                    if (sessionStatus == PublishStatus.ToBeUpdated)
                    {
                        Obnevio.QuickFields.Connection.Models.Rest.Session restSession = sessionRepo.GetRestSession(sessionIdx);
                        //put session data
                        bool bSuccess = false;
                        try
                        {
                            // The && short-circuits. If removing the session's document class
                            // links returns false, the data PUT is never attempted and the update
                            // is reported as UpdateFailed.
                            bSuccess = httpConnector.DeleteSessionDocumentClassLinks(restSession) && httpConnector.PutSessionData(restSession, itemData.GetData());
                        }
                        catch (Exception ex)
                        {
                            // HandleExceptions maps the error to NameConflict, NoAccessRight,
                            // NoPrivilege or PublishFailed. The index must be advanced here before
                            // continue, because continue skips the shared increment at the bottom
                            // of the loop.
                            PublishResult unpublishedSession = HandleExceptions(ex, restSession.Name, ObjectType.Session);
                            sessionRepo.SetSessionStatus(sessionIdx, unpublishedSession.Status);
                            publishResultList.Add(unpublishedSession);

                            sessionIdx++;
                            continue;
                        }

                        if (!bSuccess)
                        {
                            sessionRepo.SetSessionStatus(sessionIdx, PublishStatus.UpdateFailed);
                            string errMsg = string.Format(Resource.UpdatingSessionFailed, restSession.Name);
                            publishResultList.Add(new PublishResult() { ObjectName = restSession.Name, ObjectType = ObjectType.Session, Status = PublishStatus.UpdateFailed, Message = errMsg });
                        }
                        else
                        {
                            //put metadata
                            foreach (KeyValuePair<string, Metadata> fieldMetaData in itemData.GetMetadata())
                            {
                                // Metadata entries are sent one at a time. The first failure marks
                                // the session UpdateFailed, adds one result and stops the loop, so
                                // later entries stay unsent. A session with no metadata goes
                                // straight to Updated.
                                if (!httpConnector.PutSessionMetadata(restSession, fieldMetaData.Value, false))
                                {
                                    sessionRepo.SetSessionStatus(sessionIdx, PublishStatus.UpdateFailed);
                                    string errMsg = string.Format(Resource.UpdatingSessionMetadataFailed, restSession.Name);
                                    publishResultList.Add(new PublishResult() { ObjectName = restSession.Name, ObjectType = ObjectType.Session, Status = PublishStatus.UpdateFailed, Message = errMsg });
                                    break;
                                }
                            }
                            // The status is read back from the repository so that a failure
                            // recorded inside the loop is not overwritten with Updated.
                            if (sessionRepo.GetSessionStatus(sessionIdx) != PublishStatus.UpdateFailed)
                            {
                                sessionRepo.SetSessionStatus(sessionIdx, PublishStatus.Updated);
                            }
                        }
                    }
                    else if (sessionStatus == PublishStatus.ToBeCreated)
                    {
                        // The application-side session supplies the name used in messages and
                        // receives the server id on success.
                        Obnevio.QuickFields.Connection.Models.Application.Session session = sessionRepo.GetSession(sessionIdx);
                        Obnevio.QuickFields.Connection.Models.Rest.Session restSession;

                        try
                        {
                            // resolveNameConflicts is passed through to the POST. A
                            // NameConflictException thrown here, directly or as an inner
                            // exception, becomes a NameConflict result.
                            restSession = httpConnector.PostSession(itemData.GetData(), resolveNameConflicts);
                        }
                        catch (Exception ex)
                        {
                            PublishResult stopPublishedSession = HandleExceptions(ex, session.Name, ObjectType.Session);
                            sessionRepo.SetSessionStatus(sessionIdx, stopPublishedSession.Status);
                            publishResultList.Add(stopPublishedSession);

                            sessionIdx++;
                            continue;
                        }

                        // A null reply or a reply with Id 0 counts as a failed create, and no
                        // metadata is sent.
                        if (restSession == null || restSession.Id == 0)
                        {
                            sessionRepo.SetSessionStatus(sessionIdx, PublishStatus.CreateFailed);
                            string errMsg = string.Format(Resource.PostingSessionFailed, session.Name);
                            publishResultList.Add(new PublishResult() { ObjectName = session.Name, ObjectType = ObjectType.Session, Status = PublishStatus.CreateFailed, Message = errMsg });

                        }
                        else
                        {
                            // The new server id is copied to the item, to the application session
                            // and to the repository's rest session slot. Later stages read the
                            // rest session back through GetRestSession(0).
                            itemData.SetId(restSession.Id);
                            session.Id = restSession.Id;
                            sessionRepo.AddRestSession(restSession, sessionIdx);

                            //send metadata
                            foreach (KeyValuePair<string, Metadata> fieldMetaData in itemData.GetMetadata())
                            {
                                // A null return from a metadata POST counts as failure. The first
                                // failure sets CreateFailed and stops the loop, even though the
                                // session record itself already exists on the server with its id
                                // set.
                                if (httpConnector.PostSessionMetadata(restSession, fieldMetaData.Value) == null)
                                {
                                    sessionRepo.SetSessionStatus(sessionIdx, PublishStatus.CreateFailed);
                                    string errMsg = string.Format(Resource.PostingSessionMetadataFailed, session.Name);
                                    publishResultList.Add(new PublishResult() { ObjectName = session.Name, ObjectType = ObjectType.Session, Status = PublishStatus.CreateFailed, Message = errMsg });
                                    break;
                                }
                            }

                            // Same read-back as in the update branch, so Created replaces the
                            // status only when no metadata post failed.
                            if (sessionRepo.GetSessionStatus(sessionIdx) != PublishStatus.CreateFailed)
                            {
                                sessionRepo.SetSessionStatus(sessionIdx, PublishStatus.Created);
                            }
                        }
                    }
                    // Shared increment for session items that did not leave through an exception
                    // path.
                    sessionIdx++;
                }
            }

            return publishResultList;
        }

        /// <summary>
        /// Mirrors SendSessions for document class items, with documentClassIdx counting only
        /// document class items. Unlike sessions, an update only PUTs the class data and deletes no
        /// links first. Classes that end Created or Updated are written into
        /// allDocumentClassNameIds as name to id.
        /// </summary>
        public IList<PublishResult> SendDocumentClasses(HttpConnector httpConnector, DocumentClassRepository documentClassRepo, OrderedDictionary allDocumentClassNameIds, Obnevio.QuickFields.Connection.Models.Rest.Session restSession = null, bool resolveNameConflicts = false)
        {
            List<PublishResult> publishResultList = new List<PublishResult>();


            int documentClassIdx = 0;
            foreach (ItemData itemData in itemDataCollection)
            {
                if (itemData.GetItemType() == Dictionary.Instance.LookUpItemType(ItemType.DocumentClass))
                {
                    PublishStatus docClassStatus = documentClassRepo.GetDocumentClassStatus(documentClassIdx);
                    // Fetched before branching, because its name is needed by the create path and
                    // by the final name-to-id update.
                    Obnevio.QuickFields.Connection.Models.Application.DocumentClass documentClass = documentClassRepo.GetDocumentClass(documentClassIdx);

                    Obnevio.QuickFields.Connection.Models.Rest.DocumentClass restDocumentClass = null;
                    if (docClassStatus == PublishStatus.ToBeUpdated)
                    {
                        restDocumentClass = documentClassRepo.GetRestDocumentClass(documentClassIdx);
                        //put docClass data
                        bool bSuccess = false;

                        try
                        {
                            // Exceptions are converted by HandleExceptions and reported under the
                            // rest object's name, then the loop moves on to the next item.
                            bSuccess = httpConnector.PutDocumentClassData(restDocumentClass, itemData.GetData());
                        }
                        catch (Exception ex)
                        {
                            PublishResult unpublishedDocClass = HandleExceptions(ex, restDocumentClass.Name, ObjectType.DocumentClass);
                            documentClassRepo.SetDocumentClassStatus(documentClassIdx, unpublishedDocClass.Status);
                            publishResultList.Add(unpublishedDocClass);

                            documentClassIdx++;
                            continue;
                        }

                        if (!bSuccess)
                        {
                            documentClassRepo.SetDocumentClassStatus(documentClassIdx, PublishStatus.UpdateFailed);
                            string errMsg = string.Format(Resource.UpdatingDocumentClassFailed, restDocumentClass.Name);
                            publishResultList.Add(new PublishResult() { ObjectName = restDocumentClass.Name, ObjectType = ObjectType.DocumentClass, Status = PublishStatus.UpdateFailed, Message = errMsg });
                        }
                        else
                        {
                            //put metadata
                            foreach (KeyValuePair<string, Metadata> fieldMetaData in itemData.GetMetadata())
                            {
                                // The first failed metadata PUT sets UpdateFailed and stops the
                                // loop; the remaining entries are not sent.
                                if (!httpConnector.PutDocumentClassMetadata(restDocumentClass, fieldMetaData.Value, false))
                                {
                                    documentClassRepo.SetDocumentClassStatus(documentClassIdx, PublishStatus.UpdateFailed);
                                    string errMsg = string.Format(Resource.UpdatingDocumentClassMetadataFailed, restDocumentClass.Name);
                                    publishResultList.Add(new PublishResult() { ObjectName = restDocumentClass.Name, ObjectType = ObjectType.DocumentClass, Status = PublishStatus.UpdateFailed, Message = errMsg });
                                    break;
                                }
                            }
                            if (documentClassRepo.GetDocumentClassStatus(documentClassIdx) != PublishStatus.UpdateFailed)
                            {
                                documentClassRepo.SetDocumentClassStatus(documentClassIdx, PublishStatus.Updated);
                            }
                        }
                    }
                    else if (docClassStatus == PublishStatus.ToBeCreated)
                    {
                        //post doc class
                        try
                        {
                            restDocumentClass = httpConnector.PostDocumentClass(itemData.GetData(), resolveNameConflicts);
                        }
                        catch (Exception ex)
                        {
                            // On the create path no rest object exists yet, so failures are
                            // reported under the application class's name.
                            PublishResult unpublishedDocClass = HandleExceptions(ex, documentClass.Name, ObjectType.DocumentClass);
                            documentClassRepo.SetDocumentClassStatus(documentClassIdx, unpublishedDocClass.Status);
                            publishResultList.Add(unpublishedDocClass);

                            documentClassIdx++;
                            continue;
                        }

                        // A null reply or Id 0 means the class was not created, and its metadata
                        // is not attempted.
                        if (restDocumentClass == null || restDocumentClass.Id == 0)
                        {
                            documentClassRepo.SetDocumentClassStatus(documentClassIdx, PublishStatus.CreateFailed);
                            string errMsg = string.Format(Resource.PostingDocumentClassFailed, documentClass.Name);
                            publishResultList.Add(new PublishResult() { ObjectName = documentClass.Name, ObjectType = ObjectType.DocumentClass, Status = PublishStatus.CreateFailed, Message = errMsg });
                        }
                        else
                        {
                            // The id is propagated to the item, the application class and the
                            // repository. The sample stages then resolve the class through
                            // GetRestDocumentClass(parentId).
                            itemData.SetId(restDocumentClass.Id);
                            documentClass.Id = restDocumentClass.Id;
                            documentClassRepo.AddRestDocumentClass(restDocumentClass, documentClassIdx);

                            //send metadata
                            foreach (KeyValuePair<string, Metadata> fieldMetaData in itemData.GetMetadata())
                            {
                                // A null return marks CreateFailed and stops the loop. The class
                                // stays on the server with its new id, but it is not added to the
                                // name map below.
                                if (httpConnector.PostDocumentClassMetadata(restDocumentClass, fieldMetaData.Value) == null)
                                {
                                    documentClassRepo.SetDocumentClassStatus(documentClassIdx, PublishStatus.CreateFailed);
                                    string errMsg = string.Format(Resource.PostingDocumentClassMetadataFailed, documentClass.Name);
                                    publishResultList.Add(new PublishResult() { ObjectName = documentClass.Name, ObjectType = ObjectType.DocumentClass, Status = PublishStatus.CreateFailed, Message = errMsg });
                                    break;
                                }
                            }

                            if (documentClassRepo.GetDocumentClassStatus(documentClassIdx) != PublishStatus.CreateFailed)
                            {
                                documentClassRepo.SetDocumentClassStatus(documentClassIdx, PublishStatus.Created);
                            }
                        }
                    }

                    // The final status decides whether the class enters the map. The
                    // OrderedDictionary indexer adds a new key or overwrites an existing one, so a
                    // name sent twice keeps its latest id. For example, a class named Invoice
                    // created with id 42 sets allDocumentClassNameIds["Invoice"] to 42. Failed
                    // classes are left out.
                    if (documentClassRepo.GetDocumentClassStatus(documentClassIdx) == PublishStatus.Created || documentClassRepo.GetDocumentClassStatus(documentClassIdx) == PublishStatus.Updated)
                    {
                        allDocumentClassNameIds[documentClass.Name] = restDocumentClass.Id;
                    }
                    // Advanced for every document class item that did not take an exception path.
                    documentClassIdx++;
                }
            }

            return publishResultList;
        }

        /// <summary>
        /// Add ItemData object at the end of itemDataCollection
        /// </summary>
        /// <param name="itemData">The itemData be added</param>
        private void Add(ItemData itemData)
        {
            // Appends to itemDataCollection only. If it is not matched by AddLinkToParent, the two
            // lists differ in length and CheckLinkToParent returns false.
            this.itemDataCollection.Add(itemData);
        }

        /// <summary>
        /// Logs the item's parent id
        /// </summary>
        /// <param name="id">The parent id</param>
        private void AddLinkToParent(int id)
        {
            // Appends to linkToParent only, so pairing depends on calls alternating with the
            // private Add.
            this.linkToParent.Add(id);
        }

        /// <summary>
        /// Check if the link between the item and its parent is set correctly 
        /// </summary>
        /// <returns>True if the link is set correctly, false otherwise</returns>
        private bool CheckLinkToParent()
        {
            // Compares lengths only. Equal counts return true even when an individual index is out
            // of range for its repository.
            if (this.linkToParent.Count == this.itemDataCollection.Count)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Send only sessions (including its samples and scripts) and without data
        /// </summary>
        /// <param name="httpConnector">httpConnector</param>
        /// <param name="sessionRepo">The session repository</param>
        /// <returns>returns result list</returns>
        private IList<PublishResult> SendSessionItemsWithoutData(HttpConnector httpConnector, SessionRepository sessionRepo)
        {
            // Prepares server records for session samples and scripts without uploading their
            // payloads, all under the session at index 0. It needs the rest session that
            // SendSessions stored, so it acts only when that session is Created or Updated.
            List<PublishResult> publishResultList = new List<PublishResult>();

            // With no sessions there is nothing to attach samples or scripts to.
            if(sessionRepo.Count == 0)
            {
                return publishResultList;
            }

            //sessions
            PublishStatus sessionStatus = sessionRepo.GetSessionStatus(0);
            if ((sessionStatus != PublishStatus.Created)
              && (sessionStatus != PublishStatus.Updated))
            {
                return publishResultList;
            }
            Obnevio.QuickFields.Connection.Models.Rest.Session restSession = sessionRepo.GetRestSession(0);
            Obnevio.QuickFields.Connection.Models.Application.Session session = sessionRepo.GetSession(0);

            // itemIdx tracks the position across all items, so linkToParent stays aligned when
            // items are skipped. Every path that continues increments it first.
            int itemIdx = 0;
            foreach(ItemData itemData in itemDataCollection)
            {
                int parentId = this.linkToParent[itemIdx];
                bool bNeedCreate = false;

                if (itemData is SampleData)//samples
                {
                    SampleData sampleData = itemData as SampleData;
                    Sample restSample = sampleData.GetItem();

                    // Document class samples are left for SendDocumentClassItemsWithoutData.
                    if (sampleData.GetParentType() == ItemType.DocumentClass)
                    {
                        itemIdx++;
                        continue;
                    }

                    // A new record is needed when the session was just created or the sample has
                    // no server id. Otherwise the existing server sample is fetched to see whether
                    // it can be reused.
                    bNeedCreate = (sessionStatus == PublishStatus.Created) || restSample == null || restSample.Id == 0;
                    // The sample is pointed at the session's server id before any request uses it.
                    sampleData.SetParentId(restSession.Id);
                    if (!bNeedCreate)
                    {
                        try
                        {
                            restSample = httpConnector.GetSessionSample(restSession, sampleData.GetItem());
                            // A sample older than the session is discarded and reposted. For
                            // example, session Version 5 with sample Version 4 sets restSample to
                            // null; sample Version 5 or 6 is kept.
                            if(restSample.Version < restSession.Version)
                            {
                                restSample = null;
                            }
                        }
                        catch(Exception ex)
                        {
                            // A not-found error means the sample is gone on the server, so it is
                            // treated like a missing one. Any other error is rethrown and ends the
                            // whole pass.
                            if(CheckIsDeleted(ex))
                            {
                                restSample = null;
                            }
                            else
                            {
                                throw ex;
                            }
                        }
                    }

                    if (restSample == null || restSample.Id == 0)
                    {
                        // Only samples with local data get a record. A missing or stale sample
                        // without data is simply dropped.
                        if (sampleData.HasData())
                        {
                            restSample = httpConnector.PostSessionSampleWithoutData(restSession, sampleData.GetItem());
                            if(restSample != null && restSample.Id > 0)
                            {
                                if(bNeedCreate)
                                {
                                    // A freshly created sample gets Version 0, which
                                    // SendSessionItemData reads as "POST the image" instead of
                                    // "PUT". A sample recreated because it was stale keeps the
                                    // version the server returned.
                                    restSample.Version = 0;
                                }
                                sampleData.SetItem(restSample);
                            }
                            else
                            {
                                // A failure turns Created into CreateFailed and anything else into
                                // UpdateFailed. It reports under the session's name and stops
                                // processing all remaining items.
                                sessionStatus = sessionStatus == PublishStatus.Created ? PublishStatus.CreateFailed : PublishStatus.UpdateFailed;
                                sessionRepo.SetSessionStatus(0, sessionStatus);
                                string errMsg = string.Format(Resource.PostingSampleFailed, sampleData.GetName());
                                publishResultList.Add(new PublishResult() { ObjectName = session.Name, ObjectType = ObjectType.Session, Status = sessionStatus, Message = errMsg });
                                break;
                            }
                        }
                    }
                    else if(restSample != null && restSample.Id > 0)
                    {
                        // An up-to-date server sample is reused when local data exists. Otherwise
                        // it is deleted, and any error from the delete is ignored.
                        if(sampleData.HasData())
                        {
                            sampleData.SetItem(restSample);
                        }
                        else
                        {
                            try
                            {
                                httpConnector.DeleteSessionSample(restSample);
                            }
                            catch
                            { }
                        }
                    }
                }
                else if(itemData is ScriptData)//scripts
                {
                    ScriptData scriptData = itemData as ScriptData;
                    Script script = null;
                    // Scripts decide from the item's own id, not the rest object: id 0 or a
                    // just-created session forces creation.
                    bNeedCreate = (sessionStatus == PublishStatus.Created) || scriptData.GetId() == 0;
                    scriptData.SetParentId(restSession.Id);

                    if (!bNeedCreate)
                    {
                        try
                        {
                            script = httpConnector.GetSessionScript(restSession, scriptData.GetItem());
                            // Same staleness rule as samples: a script older than the session is
                            // reposted.
                            if(script.Version < restSession.Version)
                            {
                                script = null;
                            }
                        }
                        catch (Exception ex)
                        {
                            if (CheckIsDeleted(ex))
                            {
                                script = null;
                            }
                            else
                            {
                                throw ex;
                            }
                        }
                    }

                    // Unlike samples, a missing or stale script is always posted, whether or not
                    // it has data.
                    if(script == null || script.Id == 0)
                    {
                        script = httpConnector.PostSessionScriptWithoutData(restSession, scriptData.GetItem());
                    }

                    // This check covers both a reused script and a just-posted one. Version is
                    // reset to 0 only when creation was forced, so the data pass POSTs its
                    // content.
                    if(script != null && script.Id > 0)
                    {
                        if(bNeedCreate)
                        {
                            script.Version = 0;
                        }
                        scriptData.SetItem(script);
                    }
                    else
                    {
                        // A script failure ends the pass the same way a sample failure does.
                        sessionStatus = sessionStatus == PublishStatus.Created ? PublishStatus.CreateFailed : PublishStatus.UpdateFailed;
                        sessionRepo.SetSessionStatus(0, sessionStatus);
                        string errMsg = string.Format(Resource.PostingScriptFailed, scriptData.GetName());
                        publishResultList.Add(new PublishResult() { ObjectName = session.Name, ObjectType = ObjectType.Session, Status = sessionStatus, Message = errMsg });
                        break;
                    }
                }

                itemIdx++;
            }

            return publishResultList;
        }

        /// <summary>
        /// Send only document class (including its samples) and without data
        /// </summary>
        /// <param name="httpConnector">httpConnector</param>
        /// <param name="documentClassRepo">The document class repository</param>
        /// <returns>returns result list</returns>
        private IList<PublishResult> SendDocumentClassItemsWithoutData(HttpConnector httpConnector, DocumentClassRepository documentClassRepo)
        {
            // Document class counterpart of the session pass; it handles samples only, and each
            // sample finds its class through linkToParent. A failed post marks only that class
            // failed and the loop goes on. The class's status then leaves Created or Updated, so
            // its later samples are skipped while other classes continue.
            List<PublishResult> publishResultList = new List<PublishResult>();

            int itemIdx = 0;
            foreach (ItemData itemData in itemDataCollection)
            {
                int parentId = this.linkToParent[itemIdx];

                PublishStatus docClassStatus;
                string docClassName;
                bool bMetadataValidated = true;

                if (itemData is SampleData)//samples
                {
                    SampleData sampleData = itemData as SampleData;
                    Sample restSample = sampleData.GetItem();

                    // Session samples were handled by SendSessionItemsWithoutData.
                    if (sampleData.GetParentType() == ItemType.Session)
                    {
                        itemIdx++;
                        continue;
                    }

                    // parentId indexes documentClassRepo. Samples of a class that is not Created
                    // or Updated are skipped.
                    docClassStatus = documentClassRepo.GetDocumentClassStatus(parentId);
                    if ((docClassStatus != PublishStatus.Created)
                      && (docClassStatus != PublishStatus.Updated))
                    {
                        itemIdx++;
                        continue;
                    }

                    docClassName = documentClassRepo.GetDocumentClass(parentId).Name;
                    Obnevio.QuickFields.Connection.Models.Rest.DocumentClass restDocumentClass = documentClassRepo.GetRestDocumentClass(parentId);

                    sampleData.SetParentId(restDocumentClass.Id);

                    // bMetadataValidated is true when a new record is needed: the class was just
                    // created, or the sample has no server id. When it is false, the existing
                    // sample is fetched first.
                    bMetadataValidated = docClassStatus == PublishStatus.Created || restSample == null || restSample.Id == 0;
                    if (!bMetadataValidated)
                    {
                        try
                        {
                            restSample = httpConnector.GetDocumentClassSample(restDocumentClass, sampleData.GetItem());
                            // A sample older than its class is reposted. For example, class
                            // Version 3 with sample Version 2 sets restSample to null.
                            if(restSample.Version < restDocumentClass.Version)
                            {
                                restSample = null;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A not-found error leads to a repost; any other error is rethrown and
                            // ends the pass.
                            if (CheckIsDeleted(ex))
                            {
                                restSample = null;
                            }
                            else
                            {
                                throw ex;
                            }
                        }
                    }

                    if (restSample == null || restSample.Id == 0)
                    {
                        if (sampleData.HasData())
                        {
                            restSample = httpConnector.PostDocumentClassSampleWithoutData(restDocumentClass, sampleData.GetItem());
                            if (restSample != null && restSample.Id > 0)
                            {
                                // Version 0 marks a freshly created sample so that the data pass
                                // POSTs its image.
                                if(bMetadataValidated)
                                {
                                    restSample.Version = 0;
                                }
                                sampleData.SetItem(restSample);
                            }
                            else
                            {
                                // There is no break here, unlike the session pass, so samples of
                                // other classes are still processed.
                                docClassStatus = docClassStatus == PublishStatus.Created ? PublishStatus.CreateFailed : PublishStatus.UpdateFailed;
                                documentClassRepo.SetDocumentClassStatus(parentId, docClassStatus);
                                string errMsg = string.Format(Resource.PostingSampleFailed, sampleData.GetName());
                                publishResultList.Add(new PublishResult() { ObjectName = docClassName, ObjectType = ObjectType.DocumentClass, Status = docClassStatus, Message = errMsg });
                            }
                        }
                    }
                    else if (restSample != null && restSample.Id > 0)
                    {
                        // A valid server sample is reused if local data exists; otherwise it is
                        // deleted and delete errors are ignored.
                        if (sampleData.HasData())
                        {
                            sampleData.SetItem(restSample);
                        }
                        else
                        {
                            try
                            {
                                httpConnector.DeleteDocumentClassSample(restSample);
                            }
                            catch
                            { }
                        }
                    }
                }

                itemIdx++;
            }

            return publishResultList;
        }

        /// <summary>
        /// Send data for session base item and samples' data
        /// </summary>
        /// <param name="httpConnector">httpConnector</param>
        /// <param name="sessionRepo">The session repository</param>
        /// <returns>return result list</returns>
        private IList<PublishResult> SendSessionItemData(HttpConnector httpConnector, SessionRepository sessionRepo)
        {
            // Uploads sample images and script contents for session 0 after their records were
            // prepared. Version picks the method: above 0 means PUT to replace, 0 means POST and
            // then set Version to 1, so a later run switches to PUT.
            List<PublishResult> publishResultList = new List<PublishResult>();

            if (sessionRepo.Count == 0)
            {
                return publishResultList;
            }

            //sessions
            PublishStatus sessionStatus = sessionRepo.GetSessionStatus(0);
            if ((sessionStatus != PublishStatus.Created)
              && (sessionStatus != PublishStatus.Updated))
            {
                return publishResultList;
            }
            Obnevio.QuickFields.Connection.Models.Rest.Session restSession = sessionRepo.GetRestSession(0);
            Obnevio.QuickFields.Connection.Models.Application.Session session = sessionRepo.GetSession(0);

            int itemIdx = 0;
            foreach (ItemData itemData in itemDataCollection)
            {
                int parentId = this.linkToParent[itemIdx];

                bool bSuccess = true;
                string errMsg = string.Empty;

                if (itemData is SampleData)//samples
                {
                    SampleData sampleData = itemData as SampleData;
                    // A sample with id 0 has no server record to upload to, so it is skipped.
                    if (sampleData.GetId() == 0)
                    {
                        itemIdx++;
                        continue;
                    }

                    ItemType parentType = sampleData.GetParentType();

                    Sample restSample = sampleData.GetItem();

                    // Document class samples are uploaded by SendDocumentClassItemData.
                    if (parentType == ItemType.DocumentClass)
                    {
                        itemIdx++;
                        continue;
                    }

                    // If a sample has no image bytes, nothing is sent and the item counts as a
                    // success.
                    if(restSample.Version > 0)
                    {
                        byte[] imgBinary = sampleData.GetImageData();
                        if(imgBinary != null)
                        {
                            bSuccess = httpConnector.PutSessionSampleData(restSample, imgBinary);
                            if (!bSuccess)
                            {
                                errMsg = string.Format(Resource.UpdatingSampleFailed, sampleData.GetName());
                            }
                        }
                    }
                    else
                    {
                        byte[] imgBinary = sampleData.GetImageData();
                        if (imgBinary != null)
                        {
                            bSuccess = httpConnector.PostSessionSampleData(restSample, imgBinary);
                            if (bSuccess)
                            {
                                // After the first successful POST the local version becomes 1, so
                                // the next upload of this sample uses PUT.
                                restSample.Version = 1;
                            }
                            else
                            {
                                errMsg = string.Format(Resource.PostingSampleFailed, sampleData.GetName());
                            }
                        }
                    }
                }
                else if (itemData is ScriptData)//scripts
                {
                    ScriptData scriptData = itemData as ScriptData;
                    // Scripts with id 0 have no server record and are skipped.
                    if(scriptData.GetId() == 0)
                    {
                        itemIdx++;
                        continue;
                    }
                    Script script = scriptData.GetItem();

                    // Script content is sent in decompressed form; the Version rule is the same as
                    // for samples.
                    if(script.Version > 0)
                    {
                        bSuccess = httpConnector.PutSessionScriptData(script, scriptData.GetDecompressedData());
                        if (!bSuccess)
                        {
                            errMsg = string.Format(Resource.UpdatingScriptFailed, scriptData.GetName());
                        }
                    }
                    else
                    {
                        bSuccess = httpConnector.PostSessionScriptData(script, scriptData.GetDecompressedData());
                        if(bSuccess)
                        {
                            script.Version = 1;
                        }
                        else
                        {
                            errMsg = string.Format(Resource.PostingScriptFailed, scriptData.GetName());
                        }
                    }
                }

                // The first failure of any item moves the session to CreateFailed or UpdateFailed
                // and adds one result with that item's message. It then stops the pass.
                if (!bSuccess)
                {
                    sessionStatus = sessionStatus == PublishStatus.Created ? PublishStatus.CreateFailed : PublishStatus.UpdateFailed;
                    sessionRepo.SetSessionStatus(0, sessionStatus);
                    publishResultList.Add(new PublishResult() { ObjectName = session.Name, ObjectType = ObjectType.Session, Status = sessionStatus, Message = errMsg });
                    break;
                }

                itemIdx++;
            }

            return publishResultList;
        }

        /// <summary>
        /// Send data for document class base item and sample items' data
        /// </summary>
        /// <param name="httpConnector">httpConnector</param>
        /// <param name="documentClassRepo">The document class repository</param>
        /// <returns>return result list</returns>
        private IList<PublishResult> SendDocumentClassItemData(HttpConnector httpConnector, DocumentClassRepository documentClassRepo)
        {
            // Uploads document class sample images, reading each sample's class through
            // linkToParent. A failure changes only that class's status, and the loop continues.
            // The class is then no longer Created or Updated, so its later samples are skipped by
            // the status check while other classes still upload.
            List<PublishResult> publishResultList = new List<PublishResult>();

            int itemIdx = 0;
            foreach (ItemData itemData in itemDataCollection)
            {
                int parentId = this.linkToParent[itemIdx];

                if (itemData is SampleData)//samples
                {
                    SampleData sampleData = itemData as SampleData;

                    if (sampleData.GetId() == 0)
                    {
                        itemIdx++;
                        continue;
                    }

                    ItemType parentType = sampleData.GetParentType();
                    Sample restSample = sampleData.GetItem();
                    // Session samples are uploaded by SendSessionItemData.
                    if (parentType == ItemType.Session)
                    {
                        itemIdx++;
                        continue;
                    }

                    // Classes that were not created or updated, or that already failed in this
                    // run, are skipped.
                    PublishStatus docClassStatus = documentClassRepo.GetDocumentClassStatus(parentId);
                    if ((docClassStatus != PublishStatus.Created)
                      && (docClassStatus != PublishStatus.Updated))
                    {
                        itemIdx++;
                        continue;
                    }

                    Obnevio.QuickFields.Connection.Models.Rest.DocumentClass restDocumentClass = documentClassRepo.GetRestDocumentClass(parentId);

                    string docClassName = documentClassRepo.GetDocumentClass(parentId).Name;

                    bool bSuccess = true;
                    string errMsg = string.Empty;

                    // Version above 0 means PUT and 0 means POST followed by Version 1, as in the
                    // session pass. Missing image bytes send nothing and count as success.
                    if (restSample.Version > 0)
                    {
                        byte[] imgBinary = sampleData.GetImageData();
                        if (imgBinary != null)
                        {
                            bSuccess = httpConnector.PutDocumentClassSampleData(restSample, imgBinary);
                            if (!bSuccess)
                            {
                                errMsg = string.Format(Resource.UpdatingSampleFailed, sampleData.GetName());
                            }
                        }
                    }
                    else
                    {
                        byte[] imgBinary = sampleData.GetImageData();
                        if (imgBinary != null)
                        {
                            bSuccess = httpConnector.PostDocumentClassSampleData(restSample, imgBinary);
                            if (bSuccess)
                            {
                                restSample.Version = 1;
                            }
                            else
                            {
                                errMsg = string.Format(Resource.PostingSampleFailed, sampleData.GetName());
                            }
                        }
                    }

                    // The failure is reported under the class's name with the failing sample's
                    // message.
                    if (!bSuccess)
                    {
                        docClassStatus = docClassStatus == PublishStatus.Created ? PublishStatus.CreateFailed : PublishStatus.UpdateFailed;
                        documentClassRepo.SetDocumentClassStatus(parentId, docClassStatus);
                        publishResultList.Add(new PublishResult() { ObjectName = docClassName, ObjectType = ObjectType.DocumentClass, Status = docClassStatus, Message = errMsg });
                    }
                }

                itemIdx++;
            }

            return publishResultList;
        }

        /// <summary>
        /// Handle related exceptions
        /// </summary>
        /// <param name="ex">exception to be handled</param>
        /// <param name="objectName">name of the object</param>
        /// <param name="objectType">type of the object</param>
        /// <returns>publish result</returns>
        private PublishResult HandleExceptions(Exception ex, string objectName, ObjectType objectType)
        {
            // Checks the exception and its direct inner exception for three known types in a fixed
            // order: name conflict, no access right, no privilege. The matching exception's
            // message goes into the result. For example, a wrapper whose inner exception is
            // NoPrivilegeException gives Status NoPrivilege with the inner message. Deeper nesting
            // is not searched for these types.
            if (ex is NameConflictException || ex.InnerException is NameConflictException)
            {
                ex = ex is NameConflictException ? ex : ex.InnerException;
                return new PublishResult() { ObjectName = objectName, ObjectType = objectType, Status = PublishStatus.NameConflict, Message = ex.Message };
            }
            else if (ex is NoAccessRightException || ex.InnerException is NoAccessRightException)
            {
                ex = ex is NoAccessRightException ? ex : ex.InnerException;
                return new PublishResult() { ObjectName = objectName, ObjectType = objectType, Status = PublishStatus.NoAccessRight, Message = ex.Message };
            }
            else if (ex is NoPrivilegeException || ex.InnerException is NoPrivilegeException)
            {
                ex = ex is NoPrivilegeException ? ex : ex.InnerException;
                return new PublishResult() { ObjectName = objectName, ObjectType = objectType, Status = PublishStatus.NoPrivilege, Message = ex.Message };
            }

            //others
            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
            }

            return new PublishResult() { ObjectName = objectName, ObjectType = objectType, Status = PublishStatus.PublishFailed, Message = ex.Message };
        }

        /// <summary>
        /// Treats an error as "deleted on the server" only when the innermost exception is the
        /// ConnectionFailedException that HttpConnector throws on a 404, or its message equals the
        /// text of HttpStatusCode.NotFound, which is "NotFound". Anything else makes callers
        /// rethrow the error.
        /// </summary>
        private bool CheckIsDeleted(Exception ex)
        {
            // Only the innermost exception is inspected. An outer ConnectionFailedException whose
            // inner exception is of another type is not treated as deleted.
            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
            }

            // The message comparison is exact and case-sensitive, so any extra text around the
            // status name does not match.
            return ex is ConnectionFailedException || ex.Message == System.Net.HttpStatusCode.NotFound.ToString();
        }
    }
}
