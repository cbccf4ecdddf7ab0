/*
 * Wraps one HttpClient around a REST server API. Each public method works out a target URI and
 * passes it to one of the private verb helpers. The URI is usually a hypermedia link that
 * RestHelper finds on an item the server returned, or on the root item, which is fetched lazily. A
 * few methods instead append a fixed path to Address. The helpers send GET, POST, PUT or DELETE
 * requests, and most of them pass the response through HandleResponseErrors, which turns error
 * statuses into typed exceptions, before the body is read. The root item is fetched once and
 * cached in a field that the RootItem property and GetRootItemAsync share. The synchronous methods
 * block on .Result, while the Async ones await the same helpers.
 */
using System;
using System.Net;
using System.IO;
using System.Net.Http.Headers;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using System.Configuration;
using Obnevio.QuickFields.Connection.Models.Rest;
using Obnevio.QuickFields.Connection.Exceptions;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Web.Http.OData;
using System.Security.Principal;
using System.Security;
using System.Collections.Generic;

namespace Obnevio.QuickFields.Connection
{
    /// <summary>
    /// Every field is set once in a constructor, except rootItem, which is filled on first use. A
    /// single HttpClient built there carries every request except the DELETE-with-body in
    /// DeleteObjectRelation.
    /// </summary>
    public class HttpConnector
    {
        #region Private Fields

        /// <summary>
        /// Cache level used when neither noCache nor isTest is set, and always by the
        /// scheme/parameter constructor. No constructor assigns it, so it holds the enum's zero
        /// value, RequestCacheLevel.Default.
        /// </summary>
        private readonly System.Net.Cache.RequestCacheLevel cacheLevel;
        /// <summary>
        /// Buffer size in bytes for every StreamContent this class creates. It sets how much is
        /// read from the source stream per chunk and does not limit the payload size.
        /// </summary>
        private const int bufferSize = 1024;
        private const int timeOut = 120; //Timeout value for QFS requests. Timeout is in seconds
        /// <summary>
        /// Retry handler wrapping a WebRequestHandler. It is kept as a field so that
        /// DeleteObjectRelation can copy its credential settings onto a hand-built HttpWebRequest.
        /// </summary>
        private readonly HttpRetryHandler handler;
        /// <summary>
        /// The one client used by all helper methods. Its default Authorization header, when a
        /// constructor sets one, is also copied by DeleteObjectRelation.
        /// </summary>
        private readonly HttpClient client;
        /// <summary>
        /// Server API root. Its AbsoluteUri is both the address the root item is fetched from and
        /// the base that the Address-based methods append fixed paths to.
        /// </summary>
        private readonly Uri serverApi;
        /// <summary>
        /// Cached root item; it is null until RootItem or GetRootItemAsync fetches it. If the fetch
        /// fails or returns something that is not a root item, the field is left or reset to null,
        /// so the next call tries the request again.
        /// </summary>
        private RootItem rootItem;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// QuickFields.Connection.HttpConnector constructor. Connector assumes Window's Identity and logged in user's credentials will be used to authenticate the Http request.
        /// </summary>
        /// <param name="uri">Quick Fields Server API URI</param>
        /// <param name="useWindowsAuthentication">If set to true (default), the current windows identity will be used in http requests to QFS</param>
        /// <param name="noCache">If set to true (default), http requests will ignore the cache</param>
        /// <param name="isTest">If set to true (default is false), http requests to QFS will bypass cache and will not cache anything</param>
        public HttpConnector(Uri uri, bool useWindowsAuthentication = true, bool noCache = true, bool isTest = false)
        {
            WriteLog(string.Format("Constructor UseWA={0}", useWindowsAuthentication));
            // noCache or isTest selects NoCacheNoStore, which neither reads from nor writes to the
            // cache; otherwise cacheLevel applies. Example: noCache=false with isTest=true still
            // gives NoCacheNoStore. UseDefaultCredentials sends the current Windows identity only
            // when useWindowsAuthentication is true; otherwise the handler has no credentials at
            // all.
            handler = new HttpRetryHandler(new WebRequestHandler { CachePolicy = new System.Net.Cache.RequestCachePolicy(noCache || isTest ? System.Net.Cache.RequestCacheLevel.NoCacheNoStore : cacheLevel), UseDefaultCredentials = useWindowsAuthentication }, isTest);
            // Proxy behaviour is set on the handler before the HttpClient is built over it and
            // before any request is sent. HttpClientHandler-based handlers reject setting changes
            // once they have started sending.
            SetHttpClientProxy(handler);

            // The retry handler becomes the client's pipeline, so every request sent through this
            // client passes through it.
            client = new HttpClient(handler);
            // The limit covers each whole SendAsync call through the handler chain. A call that
            // runs past it is cancelled with a TaskCanceledException, which the helpers log and
            // rethrow.
            client.Timeout = TimeSpan.FromSeconds(timeOut);
            serverApi = uri;
        }
        /// <summary>
        /// QuickFields.Connection.HttpConnector constructor. Using Basic or Negotiate authentication to authenticate the Http request.
        /// </summary>
        /// <param name="uri">Quick Fields Server API URI</param>
        /// <param name="userName">User Name</param>
        /// <param name="password">Password</param>
        /// <param name="noCache">If set to true (default), requests for resources will ignore the cache.</param>
        /// <param name="isTest">Determine if it's being used for tests. If it's test, don't cache anything.</param>
        public HttpConnector(Uri uri, string userName, SecureString password, bool noCache = false, bool isTest = false)
        {
            WriteLog("Constructor username/password");
            // Explicit credentials replace the Windows identity. UseDefaultCredentials is false,
            // and a NetworkCredential built from the name and SecureString is offered when the
            // server challenges. Unlike the Windows-identity constructor, noCache defaults to
            // false here, so caching is governed by cacheLevel unless the caller asks otherwise.
            handler = new HttpRetryHandler(new WebRequestHandler { CachePolicy = new System.Net.Cache.RequestCachePolicy(noCache || isTest ? System.Net.Cache.RequestCacheLevel.NoCacheNoStore : cacheLevel), UseDefaultCredentials = false, Credentials = new NetworkCredential(userName, password) }, isTest);
            SetHttpClientProxy(handler);

            // The client setup is the same as in the first constructor; only the handler's
            // credentials differ.
            client = new HttpClient(handler);
            client.Timeout = TimeSpan.FromSeconds(timeOut);
            serverApi = uri;
        }

        /// <summary>
        /// QuickFields.Connection.HttpConnector constructor. Using Basic or Negotiate authentication to authenticate the Http request.
        /// </summary>
        /// <param name="uri">Quick Fields Server API URI</param>
        /// <param name="scheme">"Negotiate" for windows login or "Basic" for Basic credentials login</param>
        /// <param name="parameter">Authorization header with username and password base-64 encoded</param>
        /// <example>HttpConnector("xxx", "Negotiate", encodedNamePassword)</example>
        public HttpConnector(Uri uri, string scheme, string parameter)
        {
            // This constructor has no cache switch and no test flag. The cacheLevel field always
            // applies and the retry handler gets isTest false. Handler credentials are off, so
            // authentication comes only from the header set below.
            handler = new HttpRetryHandler(new WebRequestHandler { CachePolicy = new System.Net.Cache.RequestCachePolicy(cacheLevel), UseDefaultCredentials = false }, false);
            SetHttpClientProxy(handler);
            client = new HttpClient(handler);
            client.Timeout = TimeSpan.FromSeconds(timeOut);
            // A default header is attached to every request from this client, with scheme and
            // parameter used verbatim; nothing here encodes the parameter. DeleteObjectRelation
            // copies this header onto its own request so that its DELETE authenticates the same
            // way.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(scheme, parameter);            
            serverApi = uri;
        }

        /// <summary>
        /// Set the Http client to use none proxy.
        /// </summary>
        /// <param name="handler"></param>
        private void SetHttpClientProxy(HttpRetryHandler handler)
        {
            // This is the only place proxy behaviour is set. Every constructor calls it with
            // useProxy false, before the client exists.
            handler.SetUseProxy(useProxy: false);
        }

        #endregion Public Constructors

        #region Private Properties

        /// <summary>
        /// Root item is a starting point to enumerate and discover items
        /// </summary>
        private RootItem RootItem
        {
            get
            {
                // Lazy fetch, run only while the cache field is empty. Later reads skip the
                // request entirely.
                if (rootItem == null)
                {
                    // .Result blocks the calling thread until the root GET completes. Any failure
                    // from the request or from HandleResponseErrors reaches the caller wrapped in
                    // an AggregateException.
                    rootItem = GetSingleObject<RootItem>(serverApi.AbsoluteUri).Result;
                    // The reply is kept only if its own link relation is exactly "rootitem";
                    // string != is an ordinal, case-sensitive comparison. Any other relation
                    // causes the object to be dropped rather than cached.
                    if (GetSelfRelation(rootItem) != "rootitem") rootItem = null;
                    // The exception is thrown after the field has been cleared, so a later access
                    // retries the fetch instead of returning a rejected value.
                    if (rootItem == null) throw new ConnectionFailedException(serverApi.AbsoluteUri);
                }

                // Later calls return the cached instance without a request, so the links read from
                // it stay the same for the life of the connector.
                return rootItem;
            }
        }

        /// <summary>
        /// Base for the methods in the Primary Public Methods region. They append fixed paths such
        /// as "/users" instead of following the root item's links, so they work without fetching
        /// the root item first.
        /// </summary>
        public string Address => serverApi.AbsoluteUri;

        #endregion Private Properties

        #region Private Methods
        private bool Test()
        {
            if (client == null || client.BaseAddress == null) return false;
            Uri requestUri = new Uri(client.BaseAddress?.ToString() + "api/sessions");
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Head, requestUri);
            var responseTask = client.SendAsync(request);
            return responseTask.Result.IsSuccessStatusCode;
        }

        private int GetIdFromUri(Uri uri)
        {
            string uriString = uri.AbsoluteUri;
            if (String.IsNullOrEmpty(uriString)) return 0;
            int sIdx = uriString.LastIndexOf('/') + 1;
            int size = uriString.Length - sIdx;
            return Convert.ToInt32(uriString.Substring(sIdx, size));
        }

        private string GetNameFromUri(Uri uri)
        {
            string uriString = uri.AbsoluteUri;
            if (String.IsNullOrEmpty(uriString)) return null;
            int sIdx = uriString.LastIndexOf('/') + 1;
            int size = uriString.Length - sIdx;
            return uriString.Substring(sIdx, size);
        }

        private int GetItemIdFromUri(Uri uri)
        {
            return GetIdFromUri(uri);
        }

        /// <summary>
        /// Builds the suffix for one named metadata entry. For metadataName "Index" it yields
        /// "/Index", which GetHyperLinkWithQuery receives as its query argument on the item's
        /// metadata relation.
        /// </summary>
        private string GetMetadataQuery(string query)
        {
            return "/" + query;
        }

        private string GetDataQuery()
        {
            // Query flag for the legacy data form. GetDataLinkWithQuery and the two POST link
            // builders start their query string with it, which is why those builders add further
            // flags with "&".
            return "?legacy=true";
        }

        private string GetRemoteObjIdQuery(int id)
        {
            // Query that carries a remote object id. PostLocalObjectAsync pairs it with a
            // service's localobjects relation.
            return "?remoteobjectid=" + id;
        }

        /// <summary>
        /// Passes a null relation to RestHelper, and callers use the result as the item's own URI.
        /// GetSession, GetDocumentClass, GetSessionSample and similar methods fall back with ?? to
        /// a link built from the Id when this yields null.
        /// </summary>
        private string GetSelfLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, null);
        }

        /// <summary>
        /// Reads the relation name on the item's own Uri. RootItem and GetRootItemAsync compare it
        /// to "rootitem" to confirm what the server returned.
        /// </summary>
        private string GetSelfRelation(RestItem item)
        {
            return item.Uri.Relation;
        }

        /// <summary>
        /// This helper and the ones below each ask RestHelper for an item's link under one fixed
        /// relation name. URIs therefore come from links in earlier server replies rather than
        /// being assembled here, and the relation strings have to match the server's.
        /// </summary>
        private string GetServicesLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, "services");
        }

        private string GetLocalObjectsLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, "localobjects");
        }

        private string GetDocumentsLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, "documents");
        }

        private string GetPagesLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, "pages");
        }

        private string GetAnnotationsLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, "annotations");
        }

        private string GetImageLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, "image");
        }

        private string GetTextLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, "text");
        }

        private string GetLocationLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, "textlocations");
        }

        private string GetSessionsLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, "sessions");

        }

        /// <summary>
        /// Example: a sessions link ".../sessions" with resolveNameConflicts true becomes
        /// ".../sessions?legacy=true&amp;resolveName=true". The "&amp;" works only because
        /// GetDataQuery has already opened the query string with "?".
        /// </summary>
        private string GetPostSessionsLink(RestItem item, bool resolveNameConflicts)
        {
            string uri = GetSessionsLink(item) + GetDataQuery();

            if (resolveNameConflicts)
                uri += "&resolveName=true";

            return uri;
        }

        private string GetDocumentClassesLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, "documentclasses");
        }

        /// <summary>
        /// Same shape as GetPostSessionsLink but on the documentclasses relation. PostDocumentClass
        /// uses it on the root item.
        /// </summary>
        private string GetPostDocumentClassesLink(RestItem item, bool resolveNameConflicts)
        {
            string uri = GetDocumentClassesLink(item) + GetDataQuery();

            if (resolveNameConflicts)
                uri += "&resolveName=true";

            return uri;
        }

        /// <summary>
        /// This session-scoped link has no legacy flag, so the optional flag must open the query
        /// with "?". The result is ".../documentclasses?resolveName=true" or the bare link.
        /// </summary>
        private string GetPostSessionDocumentClassesLink(RestItem item, bool resolveNameConflicts)
        {
            string uri = GetDocumentClassesLink(item);

            if (resolveNameConflicts)
                uri += "?resolveName=true";

            return uri;
        }

        private string GetSamplesLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, "samples");
        }

        private string GetScriptsLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, "scripts");
        }

        private string GetProcessesLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, "processes");
        }

        private string GetMetadataLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, "metadata");
        }

        private string GetMessagesLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, "messages");
        }

        private string GetMetadataLinkWithQuery(RestItem item, bool newVersion)
        {
            // The bool is interpolated through bool.ToString, so the query reads
            // "?newVersion=True" or "?newVersion=False", with a capital first letter.
            return RestHelper.GetHyperLinkWithQuery<RestItem>(item, "metadata", $"?newVersion={newVersion}");
        }

        /// <summary>
        /// Data link plus "?legacy=true". The legacy string getters and setters use it, while
        /// GetDataLink leaves the query off for raw bytes.
        /// </summary>
        private string GetDataLinkWithQuery(RestItem item)
        {
            return RestHelper.GetHyperLinkWithQuery<RestItem>(item, "data", GetDataQuery());
        }

        private string GetDataLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, "data");
        }

        /// <summary>
        /// Uses the same "data" relation as GetDataLink. GetSessionPackage and GetSessionData
        /// therefore request the same link and differ only in GetSessionData's "?legacy=true".
        /// </summary>
        private string GetPackageLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, "data");
        }

        private string GetAccessRightsLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, "accessrights");
        }

        private string GetVersionsLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, "versions");
        }

        private string GetUsersLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, "users");
        }

        private string GetGroupsLink(RestItem item)
        {
            // Groups are read from the users relation filtered with "?groupsonly=true".
            // GetUserGroupsLink below uses the separate "groups" relation on a single user item
            // instead.
            return RestHelper.GetHyperLinkWithQuery<RestItem>(item, "users", "?groupsonly=true");
        }

        private string GetUserGroupsLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, "groups");
        }

        private string GetSettingsLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, "settings");
        }

        private string GetInstanceLink(RestItem item)
        {
            return RestHelper.GetHyperLink<RestItem>(item, "instance");
        }

        /// <summary>
        /// Maps a response status to an exception and returns normally only for a status from 200
        /// to 299. The checks run in the order 403, 409, 404, then any other non-success status,
        /// and each one throws, so at most one applies. The body is read as a RestError only for
        /// 403 and 409.
        /// </summary>
        private void HandleResponseErrors(HttpResponseMessage response)
        {
            // A 403 splits three ways: the NoAccessRight code, the privilege code band, and
            // everything else. Everything else includes a body that yields no RestError, and it
            // becomes UnauthorizedAccessException with the server's message or the default
            // resource text.
            if (response.StatusCode == HttpStatusCode.Forbidden)
            {
                // The error body is read synchronously with .Result. The null checks that follow
                // allow for a body that yields no RestError.
                RestError error = GetObjectFromResponse<RestError>(response).Result;
                //No access to the locked object
                if (error != null && error.ApiErrorCode == (int)RestApiErrorCode.NoAccessRight)
                    throw new NoAccessRightException(error.Message);
                else if (error != null && (error.ApiErrorCode / 10) == 21)
                {
                    // Integer division groups the codes by tens: 213 / 10 is 21, so any code from
                    // 210 to 219 counts as a missing privilege. The switch names the privilege for
                    // the four codes it knows.
                    switch (error.ApiErrorCode)
                    {
                        case (int)RestApiErrorCode.NoCreateSessionsPrivilege:
                            throw new NoPrivilegeException(error.Message, QuickFieldsPrivileges.CreateSessions);
                        case (int)RestApiErrorCode.NoCreateDocumentClassesPrivilege:
                            throw new NoPrivilegeException(error.Message, QuickFieldsPrivileges.CreateDocumentClasses);
                        case (int)RestApiErrorCode.NoDeleteSessionsPrivilege:
                            throw new NoPrivilegeException(error.Message, QuickFieldsPrivileges.DeleteSessions);
                        case (int)RestApiErrorCode.NoDeleteDocumentClassesPrivilege:
                            throw new NoPrivilegeException(error.Message, QuickFieldsPrivileges.DeleteDocumentClasses);
                        // Other codes in the 210–219 band still become NoPrivilegeException, just
                        // without a named privilege.
                        default:
                            throw new NoPrivilegeException(error.Message);
                    }
                }
                else throw new UnauthorizedAccessException(error != null ? error.Message : Resource.DefaultForbiddenErrorMessage);
            }
            if (response.StatusCode == HttpStatusCode.Conflict)
            {
                RestError error = GetObjectFromResponse<RestError>(response).Result;
                // A 409 becomes NameConflictException carrying the server's message.
                throw new NameConflictException(error.Message);
            }
            // A 404 becomes ConnectionFailedException naming the requested URI. RootItem throws
            // the same exception type, so a missing item and an unreachable root cannot be told
            // apart by type alone.
            if (response.StatusCode == HttpStatusCode.NotFound) throw new ConnectionFailedException(response.RequestMessage.RequestUri.AbsoluteUri);
            // Any other status outside 200–299 throws a plain Exception whose message is the enum
            // name, for example "InternalServerError" for 500.
            if (!response.IsSuccessStatusCode) throw new Exception(response.StatusCode.ToString());
        }
        #endregion Private Methods


        #region Internal Methods
        internal static void WriteLog(string message)
        {
        }
        #endregion Internal Methods


        #region Responses to Models

        /// <summary>
        /// Deserializes the body with the formatter-based ReadAsAsync extension, which chooses a
        /// formatter from the response's content type. It is called both from the helpers below
        /// and, through .Result, from HandleResponseErrors.
        /// </summary>
        private async Task<T> GetObjectFromResponse<T>(System.Net.Http.HttpResponseMessage response) where T : class
        {
            try
            {
                WriteLog(string.Format("GetObjectFromResponse<{0}> - Start", typeof(T).Name));
                // ConfigureAwait(false) lets the continuation run without returning to the
                // caller's synchronization context. This matters because the synchronous public
                // methods block on .Result while the helpers complete.
                T result = await response.Content.ReadAsAsync<T>().ConfigureAwait(continueOnCapturedContext: false);
                WriteLog(string.Format("GetObjectFromResponse<{0}> - End Succeeded", typeof(T).Name));
                return result;
            }
            catch (Exception ex)
            {
                string error = string.Format("GetObjectFromResponse<{0}> - End Failed\n{1}\n", typeof(T).Name, ex.ToString());
                WriteLog(error);
                // throw; rethrows the same exception object with its stack trace intact. Every
                // helper below ends its catch this way, so callers see the original type, such as
                // NoAccessRightException, rather than a wrapper.
                throw;
            }
        }

        /// <summary>
        /// Fetches a collection. It GETs the URI, checks the status, then reads the body as an
        /// OData PageResult&lt;T&gt; and returns only its Items, so the result holds exactly what
        /// the server put in this one response.
        /// </summary>
        private async Task<IEnumerable<T>> GetObjects<T>(string uri) where T : class
        {
            try
            {
                WriteLog(string.Format("GetObjects<{0}> - Start", typeof(T).Name));
                HttpResponseMessage response = await client.GetAsync(uri).ConfigureAwait(continueOnCapturedContext: false);
                // HandleResponseErrors runs before any body is read, so a failing status throws
                // its mapped exception and no deserialization is attempted. The other helpers
                // follow the same order.
                HandleResponseErrors(response);
                WriteLog(string.Format("GetObjects<{0}> - End Succeeded", typeof(T).Name));
                if (response.IsSuccessStatusCode)
                {
                    // The reply is expected to wrap its items in a page envelope. A bare JSON
                    // array would not fit PageResult<T>.
                    PageResult<T> pageResult = await response.Content.ReadAsAsync<PageResult<T>>();
                    return pageResult.Items;
                }
                return null;
            }
            catch (Exception ex)
            {
                string error = string.Format("GetObjects<{0}> - End Failed\n{1}\n", typeof(T).Name, ex.ToString());
                WriteLog(error);
                throw;
            }
        }

        /// <summary>
        /// response is declared outside the try so that only the send and the status check run
        /// inside it. Deserialization happens after the try, through GetObjectFromResponse, which
        /// has its own catch.
        /// </summary>
        private async Task<T> GetSingleObject<T>(string uri) where T : class
        {
            HttpResponseMessage response = null;
            try
            {
                WriteLog(string.Format("GetSingleObject<{0}> - Start, {1}", typeof(T).Name, uri));
                response = await client.GetAsync(uri).ConfigureAwait(continueOnCapturedContext: false);
                HandleResponseErrors(response);
                WriteLog(string.Format("GetSingleObject<{0}> - End Succeeded", typeof(T).Name));
            }
            catch (Exception ex)
            {
                string error = string.Format("GetSingleObject<{0}> - End Failed\n{1}\n", typeof(T).Name, ex.ToString());
                WriteLog(error);
                throw;
            }

            if (response == null) return null;
            // Reads the single object only after HandleResponseErrors has returned, that is, for a
            // success status.
            return await GetObjectFromResponse<T>(response).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Like GetSingleObject but fixed to Metadata, with the body read inside the same try.
        /// </summary>
        private async Task<Metadata> GetMetadata(string uri)
        {
            try
            {
                WriteLog("GetMetadata - Start");
                HttpResponseMessage response = await client.GetAsync(uri).ConfigureAwait(continueOnCapturedContext: false);
                HandleResponseErrors(response);
                WriteLog("GetMetadata - End Succeeded");
                if (response.IsSuccessStatusCode) return await response.Content.ReadAsAsync<Metadata>();
                return null;
            }
            catch (Exception ex)
            {
                string error = string.Format("GetMetadata - End Failed\n{0}\n", ex.ToString());
                WriteLog(error);
                throw;
            }
        }

        /// <summary>
        /// Returns the raw body bytes. String-returning callers convert them with
        /// Util.ConvertBytesToString, while sample, script and other byte[] callers return them
        /// unchanged.
        /// </summary>
        private async Task<byte[]> GetData(string uri)
        {
            try
            {
                WriteLog(string.Format("GetData - Start ({0})", uri));
                HttpResponseMessage response = await client.GetAsync(uri).ConfigureAwait(continueOnCapturedContext: false);
                HandleResponseErrors(response);
                WriteLog(string.Format("GetData - End Succeeded ({0})", uri));
                // Reads the whole body into memory as one array, so a large download is held
                // entirely in memory.
                if (response.IsSuccessStatusCode) return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(continueOnCapturedContext: false);
                return null;
            }
            catch (Exception ex)
            {
                string error = string.Format("GetData - End Failed ({1})\n{0}\n", ex.ToString(), uri);
                WriteLog(error);
                throw;
            }
        }

        /// <summary>
        /// Sends obj as JSON with PostAsJsonAsync and returns the object the server sends back. The
        /// caller therefore receives the server's version rather than its own argument, and several
        /// public methods overwrite their parameter with it.
        /// </summary>
        private async Task<T> PostItem<T>(string uri, T obj) where T : class
        {
            try
            {
                WriteLog(string.Format("PostItem<{0}> - Start", typeof(T).Name));
                // The JSON formatter used here comes from the same formatting library as
                // ReadAsAsync, so requests and replies share its serializer settings.
                HttpResponseMessage response = await client.PostAsJsonAsync(uri, obj).ConfigureAwait(continueOnCapturedContext: false);
                HandleResponseErrors(response);
                WriteLog(string.Format("PostItem<{0}> - End Succeeded", typeof(T).Name));
                if (response.IsSuccessStatusCode)
                {
                    return await GetObjectFromResponse<T>(response);
                }
                return obj;
            }
            catch (Exception ex)
            {
                string error = string.Format("PostItem<{0}> - End Failed\n{1}\n", typeof(T).Name, ex.ToString());
                WriteLog(error);
                throw;
            }
        }

        /// <summary>
        /// Sends raw bytes as the body instead of JSON, then reads the reply as T. T is limited to
        /// RestNamedItem types, such as the Session and DocumentClass that PostSession and
        /// PostDocumentClass create.
        /// </summary>
        private async Task<T> PostObject<T>(string uri, byte[] data) where T : RestNamedItem
        {
            try
            {
                WriteLog(string.Format("PostObject<{0}> - Start", typeof(T).Name));
                // The using keeps the memory stream open until the response has been awaited,
                // because StreamContent reads from it while the request is sent. A null data array
                // makes the MemoryStream constructor throw ArgumentNullException, which is caught
                // and rethrown.
                using (MemoryStream dataStream = new MemoryStream(data))
                {
                    // StreamContent pulls from the memory stream in bufferSize chunks of 1024
                    // bytes as the request goes out.
                    StreamContent content = new StreamContent(dataStream, bufferSize);
                    HttpResponseMessage response = await client.PostAsync(uri, content).ConfigureAwait(continueOnCapturedContext: false);
                    HandleResponseErrors(response);
                    WriteLog(string.Format("PostObject<{0}> - End Succeeded", typeof(T).Name));
                    if (response.IsSuccessStatusCode) return await GetObjectFromResponse<T>(response);
                    return null;
                }
            }
            catch (Exception ex)
            {
                string error = string.Format("PostObject<{0}> - End Failed\n{1}\n", typeof(T).Name, ex.ToString());
                WriteLog(error);
                throw;
            }
        }

        private async Task<bool> PostMetadata(string uri, Metadata metadata)
        {
            try
            {
                WriteLog("PostMetadata - Start");
                HttpResponseMessage response = await client.PostAsJsonAsync(uri, metadata).ConfigureAwait(continueOnCapturedContext: false);
                HandleResponseErrors(response);
                WriteLog("PostMetadata - End Succeeded");
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                string error = string.Format("PostMetadata - End Failed\n{0}\n", ex.ToString());
                WriteLog(error);
                throw;
            }
        }

        /// <summary>
        /// Byte-array upload whose only result is whether the status was a success; the reply body
        /// is not read.
        /// </summary>
        private async Task<bool> PostData(string uri, byte[] data)
        {
            try
            {
                WriteLog("PostData - Start");
                using (MemoryStream dataStream = new MemoryStream(data))
                {
                    StreamContent content = new StreamContent(dataStream, bufferSize);
                    HttpResponseMessage response = await client.PostAsync(uri, content).ConfigureAwait(continueOnCapturedContext: false);
                    HandleResponseErrors(response);
                    WriteLog("PostData - End Succeeded");
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception ex)
            {
                string error = string.Format("PostData - End Failed\n{0}\n", ex.ToString());
                WriteLog(error);
                throw;
            }
        }

        /// <summary>
        /// Stream overload for callers that already hold the content. StreamContent reads the
        /// stream from its current position during the send.
        /// </summary>
        private async Task<bool> PostData(string uri, Stream stream)
        {
            try
            {
                WriteLog("PostData - Start");
                StreamContent content = new StreamContent(stream, bufferSize);
                HttpResponseMessage response = await client.PostAsync(uri, content).ConfigureAwait(continueOnCapturedContext: false);
                HandleResponseErrors(response);
                WriteLog("PostData - End Succeeded");
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                string error = string.Format("PostData - End Failed\n{0}\n", ex.ToString());
                WriteLog(error);
                throw;
            }
        }

        /// <summary>
        /// Unlike PostObject, there is no success check before the read. HandleResponseErrors has
        /// already thrown for any status outside 200–299, so every reply that gets this far is
        /// deserialized as T.
        /// </summary>
        private async Task<T> PostPackage<T>(string uri, byte[] data) where T : class
        {
            try
            {
                WriteLog(string.Format("PostPackage<{0}> - Start", typeof(T).Name));
                using (MemoryStream dataStream = new MemoryStream(data))
                {
                    StreamContent content = new StreamContent(dataStream, bufferSize);
                    HttpResponseMessage response = await client.PostAsync(uri, content).ConfigureAwait(continueOnCapturedContext: false);
                    HandleResponseErrors(response);
                    WriteLog(string.Format("PostPackage<{0}> - End Succeeded", typeof(T).Name));
                    return await GetObjectFromResponse<T>(response);
                }
            }
            catch (Exception ex)
            {
                string error = string.Format("PostPackage<{0}> - End Failed\n{1}\n", typeof(T).Name, ex.ToString());
                WriteLog(error);
                throw;
            }
        }

        /// <summary>
        /// Builds a two-part multipart/form-data body. The first part is obj serialized to JSON by
        /// Json.NET; the second is the data stream. Neither part is given a form name. T1 is the
        /// request object's type and T2 the type the reply is read as.
        /// </summary>
        private async Task<T2> PostMultipartData<T1, T2>(string uri, T1 obj, Stream data) where T1 : class where T2 : class
        {
            // The content is built before the try, so a serialization failure here propagates
            // without passing through the catch below.
            MultipartFormDataContent method = new MultipartFormDataContent();
            // StringContent keeps its default text/plain type with UTF-8, so the JSON part is not
            // labelled application/json.
            method.Add(new StringContent(JsonConvert.SerializeObject(obj)));
            var dataContent = new StreamContent(data, bufferSize);
            // Only the binary part gets an explicit content type.
            dataContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            method.Add(dataContent);            
            try
            {
                WriteLog(string.Format("PostMultipartData<{0}> - Start", typeof(T1).Name));
                HttpResponseMessage response = await client.PostAsync(uri, method).ConfigureAwait(continueOnCapturedContext: false);
                HandleResponseErrors(response);
                WriteLog(string.Format("PostMultipartData<{0}> - End Succeeded", typeof(T1).Name));
                // The reply is read as T2, not T1, because the server answers with a different
                // model than the one posted.
                return await GetObjectFromResponse<T2>(response);
            }
            catch (Exception ex)
            {
                string error = string.Format("PostMultipartData<{0}> - End Failed\n{1}\n", typeof(T1).Name, ex.ToString());
                WriteLog(error);
                throw;
            }
        }

        /// <summary>
        /// PUTs obj as JSON and reports success. The reply body is not read, so any values the
        /// server changes are not returned to the caller.
        /// </summary>
        private async Task<bool> PutObject<T>(string uri, T obj)
        {
            try
            {
                WriteLog(string.Format("PutObject<{0}> - Start", typeof(T).Name));
                HttpResponseMessage response = await client.PutAsJsonAsync(uri, obj).ConfigureAwait(continueOnCapturedContext: false);
                HandleResponseErrors(response);
                WriteLog(string.Format("PutObject<{0}> - End Succeeded", typeof(T).Name));
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                string error = string.Format("PutObject<{0}> - End Failed\n{1}\n", typeof(T).Name, ex.ToString());
                WriteLog(error);
                throw;
            }
        }

        /// <summary>
        /// Metadata counterpart of PutObject. PutSessionMetadata and PutDocumentClassMetadata call
        /// it with a newVersion query, and UpdateDocumentMetadataAsync calls it with a named entry.
        /// </summary>
        private async Task<bool> PutMetadata(string uri, Metadata metadata)
        {
            try
            {
                WriteLog("PutMetadata - Start");
                HttpResponseMessage response = await client.PutAsJsonAsync(uri, metadata).ConfigureAwait(continueOnCapturedContext: false);
                HandleResponseErrors(response);
                WriteLog("PutMetadata - End Succeeded");
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                string error = string.Format("PutMetadata - End Failed\n{0}\n", ex.ToString());
                WriteLog(error);
                throw;
            }
        }

        /// <summary>
        /// Byte-array PUT used for legacy data strings and for sample, thumbnail and script data.
        /// The using keeps the stream open until the response arrives.
        /// </summary>
        private async Task<bool> PutData(string uri, byte[] data)
        {
            try
            {
                WriteLog("PutData - Start (" + uri + ")");
                using (MemoryStream dataStream = new MemoryStream(data))
                {
                    StreamContent content = new StreamContent(dataStream, bufferSize);
                    HttpResponseMessage response = await client.PutAsync(uri, content).ConfigureAwait(continueOnCapturedContext: false);
                    HandleResponseErrors(response);
                    WriteLog("PutData - End Succeeded (" + uri + ")");
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception ex)
            {
                string error = string.Format("PutData - End Failed ({0})\n{1}\n", uri, ex.ToString());
                WriteLog(error);
                throw;
            }
        }

        /// <summary>
        /// Stream PUT used for page images and page text. The stream is read from its current
        /// position.
        /// </summary>
        private async Task<bool> PutData(string uri, Stream stream)
        {
            try
            {
                WriteLog("PutData - Start (" + uri + ")");
                StreamContent content = new StreamContent(stream, bufferSize);
                HttpResponseMessage response = await client.PutAsync(uri, content).ConfigureAwait(continueOnCapturedContext: false);
                HandleResponseErrors(response);
                WriteLog("PutData - End Succeeded (" + uri + ")");
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                string error = string.Format("PutData - End Failed ({0})\n{1}\n", uri, ex.ToString());
                WriteLog(error);
                throw;
            }
        }

        /// <summary>
        /// Plain DELETE with no body. It returns the success flag after HandleResponseErrors has
        /// mapped any failure to an exception.
        /// </summary>
        private async Task<bool> DeleteObject(string uri)
        {
            try
            {
                WriteLog("DeleteObject - Start");
                HttpResponseMessage response = await client.DeleteAsync(uri).ConfigureAwait(continueOnCapturedContext: false);
                HandleResponseErrors(response);
                WriteLog("DeleteObject - End Succeeded");
                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                string error = string.Format("DeleteObject - End Failed\n{0}\n", ex.ToString());
                WriteLog(error);
                throw;
            }
        }

        /// <summary>
        /// Sends a DELETE that carries a JSON body, which HttpClient.DeleteAsync has no overload
        /// for. It therefore builds an HttpWebRequest by hand and copies the client's
        /// authentication onto it.
        /// </summary>
        private bool DeleteObjectRelation<T>(string uri, T obj)
        {
            // This request does not pass through the client or the retry handler. Proxy, cache
            // policy and timeout come from HttpWebRequest's own defaults, not from the constructor
            // settings.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "DELETE";
            request.ContentType = "application/json";
            request.Accept = "application/json";
            // Credentials mirror the handler: the Windows identity when the handler uses default
            // credentials, otherwise the handler's explicit credentials.
            request.UseDefaultCredentials = handler.UseDefaultCredentials;

            if (!request.UseDefaultCredentials)
                request.Credentials = handler.Credentials;

            // Carries over the header set by the scheme/parameter constructor; the other
            // constructors leave it null, so it is skipped for them.
            if (client.DefaultRequestHeaders.Authorization != null)
                request.Headers[HttpRequestHeader.Authorization] = client.DefaultRequestHeaders.Authorization.ToString();

            // The body must be written and the request stream closed before GetResponse, because
            // HttpWebRequest sends the body from that stream.
            using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
            {
                // The JSON comes from QFServiceSerializer rather than Json.NET, so its format can
                // differ from the bodies the HttpClient helpers send.
                string json = QFServiceSerializer.SerializeToJson<T>(obj);
                streamWriter.Write(json);
                streamWriter.Flush();
            }

            // HandleResponseErrors is not used here. GetResponse throws a WebException for error
            // statuses, and only 204 No Content counts as success, so a 200 reply returns false.
            using (HttpWebResponse httpResponse = (HttpWebResponse)request.GetResponse())
            {
                return httpResponse.StatusCode == HttpStatusCode.NoContent;
            }
        }
        #endregion Responses To Models



        #region Primary Public Methods

        /// <summary>
        /// Async counterpart of the RootItem property that fills the same cached field. Because it
        /// awaits, a failed fetch throws the original exception rather than an AggregateException.
        /// </summary>
        public async Task<RootItem> GetRootItemAsync()
        {
            if (rootItem == null)
            {
                rootItem = await GetSingleObject<RootItem>(serverApi.AbsoluteUri);
                // Same "rootitem" check as the RootItem property, so both entry points cache only
                // a verified root item.
                if (GetSelfRelation(rootItem) != "rootitem") rootItem = null;
                if (rootItem == null) throw new ConnectionFailedException(serverApi.AbsoluteUri);
            }

            return rootItem;
        }

        public async Task<IEnumerable<User>> GetUsersAsync()
        {
            // Appends a fixed path to Address instead of following the root item's users link, so
            // no root fetch is needed. GetUsers below reaches the list through RootItem instead.
            string uri = Address + "/users";
            return await GetObjects<User>(uri);
        }

        public async Task<IEnumerable<User>> GetGroupsAsync()
        {
            // Same users path filtered to groups; the results are still read as User objects.
            string uri = Address + "/users?groupsonly=true";
            return await GetObjects<User>(uri);
        }

        /// <summary>
        /// Checks the fixed sessions path. With modifiedSince null, no If-Modified-Since header is
        /// sent and the answer rests on Last-Modified alone.
        /// </summary>
        public async Task<bool> IsSessionsModifiedAsync(DateTime? modifiedSince = null)
        {
            string uri = Address + "/sessions";
            return await IsModified(uri, modifiedSince);
        }

        public async Task<bool> IsDocumentClassesModifiedAsync(DateTime? modifiedSince = null)
        {
            string uri = Address + "/documentclasses";
            return await IsModified(uri, modifiedSince);
        }

        /// <summary>
        /// Conditional GET. With modifiedSince set, an If-Modified-Since header lets the server
        /// answer 304, which means nothing changed; any other reply is judged by its Last-Modified
        /// header. The response is not passed to HandleResponseErrors, so an error status goes
        /// through the same date test instead of throwing.
        /// </summary>
        public async Task<bool> IsModified(string uri, DateTime? modifiedSince = null)
        {
            try
            {
                WriteLog(string.Format("IsModified - Start\n"));
                // A new request message is built on each call because an HttpRequestMessage can be
                // sent only once.
                HttpRequestMessage request = new HttpRequestMessage { RequestUri = new Uri(uri), Method = HttpMethod.Get };
                if (modifiedSince != null)
                {
                    // The DateTime is converted to a DateTimeOffset according to its Kind, so a
                    // value of Kind Unspecified is taken as local time.
                    request.Headers.IfModifiedSince = (DateTimeOffset)modifiedSince.Value;
                }
                HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(continueOnCapturedContext: false);
                bool result = false;
                // 304 Not Modified is the server's direct answer that nothing has changed since
                // modifiedSince.
                if (response.StatusCode == HttpStatusCode.NotModified)
                {
                    result = false;
                }
                else
                {
                    // Last-Modified is taken in UTC, and a missing header is marked with
                    // DateTime.MinValue.
                    DateTime modifiedDate = (response.Content.Headers.LastModified != null) ? response.Content.Headers.LastModified.Value.UtcDateTime : DateTime.MinValue;

                    if (modifiedDate == DateTime.MinValue)
                    {
                        // With no Last-Modified header there is no date to compare, so the target
                        // is reported as modified.
                        result = true;
                    }
                    else
                    {
                        // Both sides are compared in UTC. Example: modifiedSince 10:00:00 UTC with
                        // Last-Modified 10:05:00 gives true, and with 09:59:00 gives false. HTTP
                        // dates carry whole seconds, so modifiedSince 10:00:00.5 against
                        // Last-Modified 10:00:00 gives false. With no modifiedSince, any dated
                        // reply counts as modified.
                        result = modifiedDate > (modifiedSince != null ? ((DateTime)modifiedSince).ToUniversalTime() : DateTime.MinValue);
                    }
                }
                WriteLog(string.Format("IsModified - End Succeeded"));
                return result;
            }
            catch (Exception ex)
            {
                string error = string.Format("IsModified - End Failed\n{0}\n", ex.ToString());
                WriteLog(error);
                throw;
            }
        }

        /// <summary>
        /// Async list of sessions from the fixed "/sessions" path; GetSessions uses the root item's
        /// sessions link instead.
        /// </summary>
        public async Task<IEnumerable<Session>> GetSessionsAsync()
        {
            string uri = Address + "/sessions";
            return await GetObjects<Session>(uri);
        }

        public async Task<IEnumerable<DocumentClass>> GetDocumentClassesAsync()
        {
            string uri = Address + "/documentclasses";
            return await GetObjects<DocumentClass>(uri);
        }

        /// <summary>
        /// Legacy form: the same data link as GetSessionDataAsync plus "?legacy=true", with the
        /// bytes converted to a string by Util.ConvertBytesToString.
        /// </summary>
        public async Task<String> GetSessionLegacyDataAsync(Session session)
        {
            string uri = GetDataLinkWithQuery(session);
            return Util.ConvertBytesToString(await GetData(uri));
        }

        /// <summary>
        /// Raw bytes of the session data without the legacy flag, returned unconverted.
        /// </summary>
        public async Task<byte[]> GetSessionDataAsync(Session session)
        {
            string uri = GetDataLink(session);
            return await GetData(uri);
        }

        public async Task<String> GetDocumentClassLegacyDataAsync(DocumentClass documentClass)
        {
            string uri = GetDataLinkWithQuery(documentClass);
            return Util.ConvertBytesToString(await GetData(uri));
        }

        public async Task<byte[]> GetDocumentClassDataAsync(DocumentClass documentClass)
        {
            string uri = GetDataLink(documentClass);
            return await GetData(uri);
        }

        /// <summary>
        /// Posts to the fixed "/documents" path and returns the server's reply. The document
        /// methods below find their URIs through the links on the Document they are given.
        /// </summary>
        public async Task<Document> PostDocumentAsync(Document document)
        {
            string uri = Address + "/documents";
            return await PostItem<Document>(uri, document);
        }

        /// <summary>
        /// The page is posted under the document's pages link, and the server's Page is returned
        /// for use with the page methods below.
        /// </summary>
        public async Task<Page> PostDocumentPageAsync(Document document, Page page)
        {
            string uri = GetPagesLink(document);
            return await PostItem<Page>(uri, page);
        }

        /// <summary>
        /// Metadata is posted as JSON to the document's metadata relation, and the server's reply
        /// is returned.
        /// </summary>
        public async Task<Metadata> PostDocumentMetadataAsync(Document document, Metadata metadata)
        {
            string uri = GetMetadataLink(document);
            return await PostItem<Metadata>(uri, metadata);
        }

        /// <summary>
        /// Messages go to the document's messages relation, in the same pattern as metadata.
        /// </summary>
        public async Task<Message> PostDocumentMessageAsync(Document document, Message message)
        {
            string uri = GetMessagesLink(document);
            return await PostItem<Message>(uri, message);
        }

        /// <summary>
        /// Annotations are posted under the page's annotations link, so the Page passed in must
        /// carry that link.
        /// </summary>
        public async Task<Annotation> PostPageAnnotationAsync(Page page, Annotation annotation)
        {
            string uri = GetAnnotationsLink(page);
            return await PostItem<Annotation>(uri, annotation);
        }

        /// <summary>
        /// Page image and page text are uploaded by PUTting the caller's stream as the body of the
        /// page's image or text link.
        /// </summary>
        public async Task<bool> PutPageImageAsync(Page page, Stream stream)
        {
            string uri = GetImageLink(page);
            return await PutData(uri, stream);
        }

        public async Task<bool> PutPageTextAsync(Page page, Stream stream)
        {
            string uri = GetTextLink(page);
            return await PutData(uri, stream);
        }

        /// <summary>
        /// Synchronous, unlike the neighbouring page methods: it blocks on PutObject, and the text
        /// locations are sent as JSON to the page's textlocations link.
        /// </summary>
        public bool PutPageLocations(Page page, TextLocations textLocations)
        {
            string uri = GetLocationLink(page);
            return PutObject<TextLocations>(uri, textLocations).Result;
        }

        /// <summary>
        /// Services are created at the fixed "/services" path. PostLocalObjectAsync follows the
        /// localobjects link on a service like the one returned here.
        /// </summary>
        public async Task<ExternalService> PostExternalServiceAsync(ExternalService service)
        {
            string uri = Address + "/services";
            return await PostItem<ExternalService>(uri, service);
        }

        public async Task<LocalObject> PostLocalObjectAsync(ExternalService service, LocalObject localObj, int remoteObjId)
        {
            // The remote id travels as a query on the service's localobjects link; for example, id
            // 42 gives that link plus "?remoteobjectid=42".
            string uri = RestHelper.GetHyperLinkWithQuery<ExternalService>(service, "localobjects", GetRemoteObjIdQuery(remoteObjId));
            return await PostItem<LocalObject>(uri, localObj);
        }

        public async Task<bool> UpdateDocumentMetadataAsync(Document document, Metadata metadata)
        {
            // metadata.Name selects the entry, so metadata must be non-null. For example, "Index"
            // addresses the document's metadata link plus "/Index".
            string uri = RestHelper.GetHyperLinkWithQuery<Document>(document, "metadata", GetMetadataQuery(metadata.Name));
            return await PutMetadata(uri, metadata);
        }

        public async Task<IEnumerable<ExternalService>> GetServicesAsync()
        {
            string uri = Address + "/services";
            return await GetObjects<ExternalService>(uri);
        }

        #endregion Primary Public Methods

        #region General API

        /// <summary>
        /// Synchronous access to the cached root item; the first call performs the blocking fetch
        /// in the RootItem property.
        /// </summary>
        public RootItem GetRootItem()
        {
            return RootItem;
        }

        #endregion General API

        #region Session API

        public IEnumerable<Session> GetSessions()
        {
            // Reading RootItem may trigger the one-time root fetch first, so this call can send
            // two requests.
            string uri = GetSessionsLink(RootItem);
            return GetObjects<Session>(uri).Result;
        }

        public Session GetSession(Session session, DateTime? modifiedSince = null)
        {
            // Uses the session's own link when RestHelper finds one; otherwise it builds a link
            // from the root's sessions link and the session Id.
            string uri = GetSelfLink(session) ?? RestHelper.BuildItemLink(GetSessionsLink(RootItem), session.Id);
            return GetSingleObject<Session>(uri).Result;
        }

        public async Task<Session> GetSessionAsync(Session session, DateTime? modifiedSince = null)
        {
            // Same link choice as GetSession. The fetch is awaited with ConfigureAwait(false)
            // instead of blocking, although RootItem in the fallback can still block.
            string uri = GetSelfLink(session) ?? RestHelper.BuildItemLink(GetSessionsLink(RootItem), session.Id);
            return await GetSingleObject<Session>(uri).ConfigureAwait(false);
        }

        /// <summary>
        /// Lists sessions through a document class's sessions relation rather than the root's.
        /// </summary>
        public IEnumerable<Session> GetSessionsByDocumentClass(DocumentClass documentClass)
        {
            string uri = GetSessionsLink(documentClass);
            return GetObjects<Session>(uri).Result;
        }

        public Metadata GetSessionMetadata(Session session, string metadataName)
        {
            // Addresses one named metadata entry of the session through GetMetadataQuery.
            string uri = RestHelper.GetHyperLinkWithQuery<Session>(session, "metadata", GetMetadataQuery(metadataName));
            return GetMetadata(uri).Result;
        }

        /// <summary>
        /// Legacy string form of the session data. GetSessionPackage below fetches the same data
        /// link without "?legacy=true".
        /// </summary>
        public string GetSessionData(Session session)
        {
            string uri = GetDataLinkWithQuery(session);
            return Util.ConvertBytesToString(GetData(uri).Result);
        }

        /// <summary>
        /// Reads a version's data through that version's own data link, in the legacy form.
        /// </summary>
        public string GetSessionVersionData(Obnevio.QuickFields.Connection.Models.Rest.Version version)
        {
            string uri = GetDataLinkWithQuery(version);
            return Util.ConvertBytesToString(GetData(uri).Result);
        }

        public string GetSessionPackage(Session session)
        {
            // Same "data" relation as GetSessionData but without the legacy flag; the bytes are
            // still converted to a string.
            string uri = GetPackageLink(session);
            return Util.ConvertBytesToString(GetData(uri).Result);
        }

        public string GetSessionVersionPackage(Obnevio.QuickFields.Connection.Models.Rest.Version version)
        {
            string uri = GetPackageLink(version);
            return Util.ConvertBytesToString(GetData(uri).Result);
        }

        /// <summary>
        /// Re-reads an access right through its own link. GetDocumentClassAccessRight sends the
        /// same request.
        /// </summary>
        public AccessRight GetSessionAccessRight(AccessRight accessRight)
        {
            string uri = GetSelfLink(accessRight);
            return GetSingleObject<AccessRight>(uri).Result;
        }

        public IEnumerable<AccessRight> GetSessionAccessRights(Session session)
        {
            string uri = GetAccessRightsLink(session);
            return GetObjects<AccessRight>(uri).Result;
        }

        public Obnevio.QuickFields.Connection.Models.Rest.Version GetSessionVersion(Obnevio.QuickFields.Connection.Models.Rest.Version version)
        {
            string uri = GetSelfLink(version);
            return GetSingleObject<Obnevio.QuickFields.Connection.Models.Rest.Version>(uri).Result;
        }

        public IEnumerable<Obnevio.QuickFields.Connection.Models.Rest.Version> GetSessionVersions(Session session)
        {
            string uri = GetVersionsLink(session);
            return GetObjects<Obnevio.QuickFields.Connection.Models.Rest.Version>(uri).Result;
        }

        public Session PostSession(string data, bool resolveNameConflicts)
        {
            // The session definition is converted to bytes by Util.ConvertStringToBytes and posted
            // as the raw body to the root's sessions link with the legacy flag. The reply is read
            // back as a Session.
            string uri = GetPostSessionsLink(RootItem, resolveNameConflicts);
            return PostObject<Session>(uri, Util.ConvertStringToBytes(data)).Result;
        }

        public AccessRight PostSessionAccessRight(Session session, AccessRight accessRight)
        {
            string uri = GetAccessRightsLink(session);
            // The argument is replaced by the server's reply before being returned.
            accessRight = PostItem<AccessRight>(uri, accessRight).Result;
            return accessRight;
        }

        public Obnevio.QuickFields.Connection.Models.Rest.Version PostSessionVersion(Session session, Obnevio.QuickFields.Connection.Models.Rest.Version version)
        {
            string uri = GetVersionsLink(session);
            version = PostItem<Obnevio.QuickFields.Connection.Models.Rest.Version>(uri, version).Result;
            return version;
        }

        public Metadata PostSessionMetadata(Session session, Metadata metadata)
        {
            string uri = GetMetadataLink(session);
            metadata = PostItem<Metadata>(uri, metadata).Result;
            return metadata;
        }

        public Session PostSessionPackage(Session session, byte[] data)
        {
            // Uploads a package as raw bytes to the session's data link and reads the reply as a
            // Session.
            string uri = GetPackageLink(session);
            return PostPackage<Session>(uri, data).Result;
        }

        public bool PutSession(Session session)
        {
            // PUTs the whole session as JSON to its own link. Failures throw first, so the return
            // value is true whenever this method returns.
            string uri = GetSelfLink(session);
            return PutObject<Session>(uri, session).Result;
        }

        public bool PutSessionAccessRight(AccessRight accessRight)
        {
            string uri = GetSelfLink(accessRight);
            return PutObject<AccessRight>(uri, accessRight).Result;
        }

        public bool PutSessionVersion(Obnevio.QuickFields.Connection.Models.Rest.Version version)
        {
            string uri = GetSelfLink(version);
            return PutObject<Obnevio.QuickFields.Connection.Models.Rest.Version>(uri, version).Result;
        }

        public bool PutSessionMetadata(Session session, Metadata metadata, bool newVersion = true)
        {
            // newVersion defaults to true, which sends "?newVersion=True"; false sends
            // "?newVersion=False".
            string uri = GetMetadataLinkWithQuery(session, newVersion);
            return PutMetadata(uri, metadata).Result;
        }

        public bool PutSessionData(Session session, string data)
        {
            // Writes the legacy string form back to the same link GetSessionData reads.
            string uri = GetDataLinkWithQuery(session);
            return PutData(uri, Util.ConvertStringToBytes(data)).Result;
        }

        public bool DeleteSession(Session session)
        {
            // Deletes through the session's own link, so the Session must carry links from a
            // server reply. Unlike GetSession, there is no fallback built from the Id.
            string uri = GetSelfLink(session);
            return DeleteObject(uri).Result;
        }

        public bool DeleteSessionAccessRight(AccessRight accessRight)
        {
            string uri = GetSelfLink(accessRight);
            return DeleteObject(uri).Result;
        }

        public bool DeleteSessionVersion(Obnevio.QuickFields.Connection.Models.Rest.Version version)
        {
            string uri = GetSelfLink(version);
            return DeleteObject(uri).Result;
        }

        public bool DeleteSessionDocumentClassLinks(Session session)
        {
            // Sends DELETE with no body to the session's documentclasses link itself.
            // DeleteDocumentClassLink instead sends one class as the DELETE body.
            string uri = GetDocumentClassesLink(session);
            return DeleteObject(uri).Result;
        }

        #endregion Session API

        #region DocumentClass API

        public IEnumerable<DocumentClass> GetDocumentClasses()
        {
            // Reads RootItem first, which may trigger the root fetch, then lists classes from the
            // root's documentclasses link.
            string uri = GetDocumentClassesLink(RootItem);
            return GetObjects<DocumentClass>(uri).Result;
        }

        public DocumentClass GetDocumentClass(DocumentClass documentClass, DateTime? modifiedSince = null)
        {
            // Document-class counterpart of GetSession: the class's own link first, otherwise the
            // root's documentclasses link plus the Id.
            string uri = GetSelfLink(documentClass) ?? RestHelper.BuildItemLink(GetDocumentClassesLink(RootItem), documentClass.Id);
            return GetSingleObject<DocumentClass>(uri).Result;
        }

        public async Task<DocumentClass> GetDocumentClassAsync(DocumentClass docClass, DateTime? modifiedSince = null)
        {
            string uri = GetSelfLink(docClass) ?? RestHelper.BuildItemLink(GetDocumentClassesLink(RootItem), docClass.Id);
            return await GetSingleObject<DocumentClass>(uri).ConfigureAwait(false);
        }

        public IEnumerable<DocumentClass> GetDocumentClassesBySession(Session session)
        {
            string uri = GetDocumentClassesLink(session);
            return GetObjects<DocumentClass>(uri).Result;
        }

        public async Task<IEnumerable<DocumentClass>> GetDocumentClassesBySessionAsync(Session session)
        {
            string uri = GetDocumentClassesLink(session);
            return await GetObjects<DocumentClass>(uri);
        }

        public Metadata GetDocumentClassMetadata(DocumentClass documentClass, string metadataName)
        {
            // Named metadata entry of a document class, addressed the same way as for sessions.
            string uri = RestHelper.GetHyperLinkWithQuery<DocumentClass>(documentClass, "metadata", GetMetadataQuery(metadataName));
            return GetMetadata(uri).Result;
        }

        public string GetDocumentClassData(DocumentClass documentClass)
        {
            // Legacy string form. GetDocumentClassPackage reads the same data link without the
            // legacy flag.
            string uri = GetDataLinkWithQuery(documentClass);
            return Util.ConvertBytesToString(GetData(uri).Result);
        }

        public string GetDocumentClassVersionData(Obnevio.QuickFields.Connection.Models.Rest.Version version)
        {
            string uri = GetDataLinkWithQuery(version);
            return Util.ConvertBytesToString(GetData(uri).Result);
        }

        public string GetDocumentClassPackage(DocumentClass documentClass)
        {
            string uri = GetPackageLink(documentClass);
            return Util.ConvertBytesToString(GetData(uri).Result);
        }

        public string GetDocumentClassVersionPackage(Obnevio.QuickFields.Connection.Models.Rest.Version version)
        {
            string uri = GetPackageLink(version);
            return Util.ConvertBytesToString(GetData(uri).Result);
        }

        public AccessRight GetEffectiveRights(RestItem item)
        {
            // Returns null only when the item has no "effectiverights" link. Otherwise it takes
            // the first entry of the returned list.
            string uri = RestHelper.GetHyperLink<RestItem>(item, "effectiverights");
            if (!String.IsNullOrEmpty(uri))
            {
                List<AccessRight> accessRights = new List<AccessRight>(GetObjects<AccessRight>(uri).Result);
                // An empty list throws ArgumentOutOfRangeException here, directly, while request
                // failures arrive wrapped in AggregateException by .Result.
                return accessRights[0];
            }
            return null;
        }

        public AccessRight GetDocumentClassAccessRight(AccessRight accessRight)
        {
            string uri = GetSelfLink(accessRight);
            return GetSingleObject<AccessRight>(uri).Result;
        }

        public IEnumerable<AccessRight> GetDocumentClassAccessRights(DocumentClass documentClass)
        {
            string uri = GetAccessRightsLink(documentClass);
            return GetObjects<AccessRight>(uri).Result;
        }

        public Obnevio.QuickFields.Connection.Models.Rest.Version GetDocumentClassVersion(Obnevio.QuickFields.Connection.Models.Rest.Version version)
        {
            string uri = GetSelfLink(version);
            return GetSingleObject<Obnevio.QuickFields.Connection.Models.Rest.Version>(uri).Result;
        }

        public IEnumerable<Obnevio.QuickFields.Connection.Models.Rest.Version> GetDocumentClassVersions(DocumentClass documentClass)
        {
            string uri = GetVersionsLink(documentClass);
            return GetObjects<Obnevio.QuickFields.Connection.Models.Rest.Version>(uri).Result;
        }

        public DocumentClass PostDocumentClass(string data, bool resolveNameConflicts)
        {
            // One of two ways to create a document class. This overload posts to the root's
            // documentclasses link with "?legacy=true"; the session overload posts to that
            // session's link with no legacy flag.
            string uri = GetPostDocumentClassesLink(RootItem, resolveNameConflicts);
            return PostObject<DocumentClass>(uri, Util.ConvertStringToBytes(data)).Result;
        }

        public DocumentClass PostDocumentClass(Session session, string data, bool resolveNameConflicts)
        {
            // The class is created under the session. resolveNameConflicts becomes
            // "?resolveName=true" here because there is no other query.
            string uri = GetPostSessionDocumentClassesLink(session, resolveNameConflicts);
            return PostObject<DocumentClass>(uri, Util.ConvertStringToBytes(data)).Result;
        }

        public AccessRight PostDocumentClassAccessRight(DocumentClass documentClass, AccessRight accessRight)
        {
            string uri = GetAccessRightsLink(documentClass);
            accessRight = PostItem<AccessRight>(uri, accessRight).Result;
            return accessRight;
        }

        public Obnevio.QuickFields.Connection.Models.Rest.Version PostDocumentClassVersion(DocumentClass documentClass, Obnevio.QuickFields.Connection.Models.Rest.Version version)
        {
            string uri = GetVersionsLink(documentClass);
            version = PostItem<Obnevio.QuickFields.Connection.Models.Rest.Version>(uri, version).Result;
            return version;
        }

        public Metadata PostDocumentClassMetadata(DocumentClass documentClass, Metadata metadata)
        {
            string uri = GetMetadataLink(documentClass);
            metadata = PostItem<Metadata>(uri, metadata).Result;
            return metadata;
        }

        public DocumentClass PostDocumentClassPackage(DocumentClass documentClass, byte[] data)
        {
            // Uploads a package as raw bytes to the class's data link and reads the reply as a
            // DocumentClass.
            string uri = GetPackageLink(documentClass);
            return PostPackage<DocumentClass>(uri, data).Result;
        }

        public bool PutDocumentClass(DocumentClass documentClass)
        {
            string uri = GetSelfLink(documentClass);
            return PutObject<DocumentClass>(uri, documentClass).Result;
        }

        public bool PutDocumentClassAccessRight(AccessRight accessRight)
        {
            string uri = GetSelfLink(accessRight);
            return PutObject<AccessRight>(uri, accessRight).Result;
        }

        public bool PutDocumentClassVersion(Obnevio.QuickFields.Connection.Models.Rest.Version version)
        {
            string uri = GetSelfLink(version);
            return PutObject<Obnevio.QuickFields.Connection.Models.Rest.Version>(uri, version).Result;
        }

        public bool PutDocumentClassMetadata(DocumentClass documentClass, Metadata metadata, bool newVersion = true)
        {
            string uri = GetMetadataLinkWithQuery(documentClass, newVersion);
            // Same newVersion handling as PutSessionMetadata.
            return PutMetadata(uri, metadata).Result;
        }

        public bool PutDocumentClassData(DocumentClass documentClass, string data)
        {
            string uri = GetDataLinkWithQuery(documentClass);
            return PutData(uri, Util.ConvertStringToBytes(data)).Result;
        }

        public bool PutDocumentClassLink(Session session, DocumentClass documentClass)
        {
            // Links a class to a session by PUTting the class as JSON to the session's
            // documentclasses link. DeleteDocumentClassLink sends the class to the same link with
            // DELETE.
            string uri = GetDocumentClassesLink(session);
            return PutObject<DocumentClass>(uri, documentClass).Result;
        }

        public bool DeleteDocumentClass(DocumentClass documentClass)
        {
            string uri = GetSelfLink(documentClass);
            return DeleteObject(uri).Result;
        }

        public bool DeleteDocumentClassLink(Session session, DocumentClass documentClass)
        {
            string uri = GetDocumentClassesLink(session);
            // Goes through DeleteObjectRelation, so it does not block on a task and reports true
            // only for 204 No Content. Error statuses arrive as WebException, not as the typed
            // exceptions of HandleResponseErrors.
            return DeleteObjectRelation<DocumentClass>(uri, documentClass);
        }

        public bool DeleteDocumentClassAccessRight(AccessRight accessRight)
        {
            string uri = GetSelfLink(accessRight);
            return DeleteObject(uri).Result;
        }

        public bool DeleteDocumentClassVersion(Obnevio.QuickFields.Connection.Models.Rest.Version version)
        {
            string uri = GetSelfLink(version);
            return DeleteObject(uri).Result;
        }

        #endregion DocumentClass API

        #region Process API

        public Process GetProcess(Process process)
        {
            // Processes are read, updated and deleted through their own links. Only creation
            // depends on the parent, through its processes relation.
            string uri = GetSelfLink(process);
            return GetSingleObject<Process>(uri).Result;
        }

        public IEnumerable<Process> GetProcesses()
        {
            string uri = GetProcessesLink(RootItem);
            return GetObjects<Process>(uri).Result;
        }

        public IEnumerable<Process> GetProcessesByDocumentClass(DocumentClass documentClass)
        {
            string uri = GetProcessesLink(documentClass);
            return GetObjects<Process>(uri).Result;
        }

        public IEnumerable<Process> GetProcessesBySession(Session session)
        {
            string uri = GetProcessesLink(session);
            return GetObjects<Process>(uri).Result;
        }

        public Process PostSessionProcess(Session session, Process process)
        {
            string uri = GetProcessesLink(session);
            // Creates a process under the session's processes link; PostDocumentClassProcess does
            // the same under a document class.
            process = PostItem<Process>(uri, process).Result;
            return process;
        }

        public Process PostDocumentClassProcess(DocumentClass documentClass, Process process)
        {
            string uri = GetProcessesLink(documentClass);
            process = PostItem<Process>(uri, process).Result;
            return process;
        }

        public bool PutSessionProcess(Process process)
        {
            string uri = GetSelfLink(process);
            // The type argument of PutObject is inferred as Process from the argument.
            return PutObject(uri, process).Result;
        }

        public bool PutDocumentClassProcess(Process process)
        {
            string uri = GetSelfLink(process);
            return PutObject(uri, process).Result;
        }

        public bool DeleteProcess(Process process)
        {
            string uri = GetSelfLink(process);
            // Deletes a process through its own link, whichever parent it belongs to.
            return DeleteObject(uri).Result;
        }

        #endregion Process API

        #region Sample API

        public Sample GetSample(Sample sample)
        {
            string uri = GetSelfLink(sample);
            return GetSingleObject<Sample>(uri).Result;
        }

        public Sample GetSessionSample(Session session, Sample sample)
        {
            // When the sample has no own link, the URI is built from the session's samples link
            // plus the sample Id, so a sample known only by Id can still be fetched.
            string uri = GetSelfLink(sample) ?? RestHelper.BuildItemLink(GetSamplesLink(session), sample.Id);
            return GetSingleObject<Sample>(uri).Result;
        }

        public Sample GetDocumentClassSample(DocumentClass documentClass, Sample sample)
        {
            // Same fallback through the document class's samples link.
            string uri = GetSelfLink(sample) ?? RestHelper.BuildItemLink(GetSamplesLink(documentClass), sample.Id);
            return GetSingleObject<Sample>(uri).Result;
        }

        public IEnumerable<Sample> GetSamples()
        {
            // Reads RootItem, so the first call may also fetch the root.
            string uri = GetSamplesLink(RootItem);
            return GetObjects<Sample>(uri).Result;
        }

        public IEnumerable<Sample> GetSamplesByDocumentClass(DocumentClass documentClass)
        {
            string uri = GetSamplesLink(documentClass);
            return GetObjects<Sample>(uri).Result;
        }

        public IEnumerable<Sample> GetSamplesBySession(Session session)
        {
            string uri = GetSamplesLink(session);
            return GetObjects<Sample>(uri).Result;
        }

        public byte[] GetSessionSampleData(Sample sample)
        {
            string uri = GetDataLink(sample);
            return GetData(uri).Result;
        }

        public byte[] GetDocumentClassSampleData(Sample sample, bool getThumbnail = false)
        {
            // getThumbnail switches to the sample's "thumbnail" relation; both branches return raw
            // bytes.
            if (!getThumbnail)
            {
                string uri = GetDataLink(sample);
                return GetData(uri).Result;
            }
            else
            {
                string uri = RestHelper.GetHyperLink<Sample>(sample, "thumbnail");
                return GetData(uri).Result;
            }
        }

        public bool PostSessionSampleData(Sample sample, byte[] data)
        {
            // Posts raw bytes to the sample's data link, so the Sample must carry that link.
            string uri = GetDataLink(sample);
            return PostData(uri, data).Result;
        }

        public bool PostDocumentClassSampleData(Sample sample, byte[] data)
        {
            string uri = GetDataLink(sample);
            return PostData(uri, data).Result;
        }

        public Sample PostSessionSampleWithoutData(Session session, Sample sample)
        {
            // Creates the sample item only. Its data is sent in a separate call through the
            // sample's data link.
            string uri = GetSamplesLink(session);
            sample = PostItem<Sample>(uri, sample).Result;
            return sample;
        }

        public Sample PostDocumentClassSampleWithoutData(DocumentClass documentClass, Sample sample)
        {
            string uri = GetSamplesLink(documentClass);
            sample = PostItem<Sample>(uri, sample).Result;
            return sample;
        }

        public bool PutSessionSampleData(Sample sample, byte[] data)
        {
            string uri = GetDataLink(sample);
            return PutData(uri, data).Result;
        }

        public bool PutSessionampleThumbnailData(Sample sample, byte[] data)
        {
            // PUTs thumbnail bytes to the sample's "thumbnail" relation, the same link
            // GetDocumentClassSampleData reads when getThumbnail is true.
            string uri = RestHelper.GetHyperLink<Sample>(sample, "thumbnail");
            return PutData(uri, data).Result;
        }

        public bool PutDocumentClassSampleData(Sample sample, byte[] data)
        {
            string uri = GetDataLink(sample);
            return PutData(uri, data).Result;
        }

        public bool PutDocumentClassSampleThumbnailData(Sample sample, byte[] data)
        {
            string uri = RestHelper.GetHyperLink<Sample>(sample, "thumbnail");
            return PutData(uri, data).Result;
        }

        public bool DeleteSessionSample(Sample sample)
        {
            string uri = GetSelfLink(sample);
            return DeleteObject(uri).Result;
        }

        public bool DeleteDocumentClassSample(Sample sample)
        {
            string uri = GetSelfLink(sample);
            return DeleteObject(uri).Result;
        }

        public bool DeleteSample(Sample sample)
        {
            // DeleteSessionSample, DeleteDocumentClassSample and this method send the same
            // request, through the sample's own link.
            string uri = GetSelfLink(sample);
            return DeleteObject(uri).Result;
        }

        #endregion Sample API

        #region Script API

        public Script GetScript(Script script)
        {
            string uri = GetSelfLink(script);
            return GetSingleObject<Script>(uri).Result;
        }

        public Script GetSessionScript(Session session, Script script)
        {
            // When the script has no own link, the URI is built from the session's scripts link
            // plus the script Id.
            string uri = GetSelfLink(script) ?? RestHelper.BuildItemLink(GetScriptsLink(session), script.Id);
            return GetSingleObject<Script>(uri).Result;
        }

        public IEnumerable<Script> GetScripts()
        {
            string uri = GetScriptsLink(RootItem);
            return GetObjects<Script>(uri).Result;
        }

        public IEnumerable<Script> GetScriptsBySession(Session session)
        {
            string uri = GetScriptsLink(session);
            return GetObjects<Script>(uri).Result;
        }

        public byte[] GetSessionScriptData(Script script)
        {
            string uri = GetDataLink(script);
            // Returns the script body as raw bytes with no string conversion.
            return GetData(uri).Result;
        }

        public bool PostSessionScriptData(Script script, byte[] data)
        {
            string uri = GetDataLink(script);
            return PostData(uri, data).Result;
        }

        public Script PostSessionScriptWithoutData(Session session, Script script)
        {
            string uri = GetScriptsLink(session);
            // Creates the script item only. Its data is posted or put later through the script's
            // data link.
            script = PostItem<Script>(uri, script).Result;
            return script;
        }

        public bool PutSessionScriptData(Script script, byte[] data)
        {
            string uri = GetDataLink(script);
            return PutData(uri, data).Result;
        }

        public bool DeleteScript(Script script)
        {
            string uri = GetSelfLink(script);
            return DeleteObject(uri).Result;
        }

        #endregion Script API

        #region User API

        public User GetUser(User user)
        {
            string uri = GetSelfLink(user);
            // Re-reads a user through its own link.
            return GetSingleObject<User>(uri).Result;
        }

        public IEnumerable<User> GetUsers()
        {
            string uri = GetUsersLink(RootItem);
            return GetObjects<User>(uri).Result;
        }

        public IEnumerable<User> GetUserGroups(User user)
        {
            // Groups of one user are read as User objects through the user's groups relation.
            string uri = GetUserGroupsLink(user);
            return GetObjects<User>(uri).Result;
        }

        public IEnumerable<AccessRight> GetUserAccessRights(User user)
        {
            string uri = GetAccessRightsLink(user);
            return GetObjects<AccessRight>(uri).Result;
        }

        public User PostUser(User user)
        {
            string uri = GetUsersLink(RootItem);
            // New users are posted to the root's users link, and the reply replaces the argument.
            user = PostItem<User>(uri, user).Result;
            return user;
        }

        public bool PutUser(User user)
        {
            string uri = GetSelfLink(user);
            return PutObject<User>(uri, user).Result;
        }

        public bool DeleteUser(User user)
        {
            string uri = GetSelfLink(user);
            return DeleteObject(uri).Result;
        }

        #endregion User API

        #region Setting API

        public bool DeleteSetting(Settings setting)
        {
            // Settings are created under the root's settings link and then changed or removed
            // through their own link.
            string uri = GetSelfLink(setting);
            return DeleteObject(uri).Result;
        }

        public Settings PostSetting(Settings setting)
        {
            string uri = GetSettingsLink(RootItem);
            return PostItem<Settings>(uri, setting).Result;
        }

        public bool PutUserSetting(Settings setting)
        {
            string uri = GetSelfLink(setting);
            // PutUserSetting and PutSetting send the same request.
            return PutObject<Settings>(uri, setting).Result;
        }

        public bool PutSetting(Settings setting)
        {
            string uri = GetSelfLink(setting);
            return PutObject<Settings>(uri, setting).Result;
        }
        #endregion Setting API

        #region Runtime API

        public Obnevio.QuickFields.Connection.Models.Rest.Runtime.ProcessingInstance PostRuntimeProcess(Obnevio.QuickFields.Connection.Models.Rest.Runtime.Process process, Stream data)
        {
            // Posts the runtime process as the JSON part and data as the binary part of a
            // multipart request to the process's "instance" link, and reads the reply as a
            // ProcessingInstance.
            string uri = GetInstanceLink(process);
            return PostMultipartData<Obnevio.QuickFields.Connection.Models.Rest.Runtime.Process, Obnevio.QuickFields.Connection.Models.Rest.Runtime.ProcessingInstance>(uri, process, data).Result;
        }
        #endregion Runtime API
    }

}
