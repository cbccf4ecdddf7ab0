// Stand-in for the capture server's REST web service ("QFS") that 003's HttpConnector, 016 and 004 talk to:
// an HttpListener on 127.0.0.1 serving items with hypermedia links, lists wrapped as OData PageResult,
// legacy XML data, Basic sign-in of its own users, metadata, versions, access rights, samples, scripts, processes, documents and runtime instances.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuickFieldsServer
{
    public class Server : IDisposable
    {
        private const string ApiPath = "/api";
        private static readonly string[] Modifiable = { "sessions", "documentclasses", "samples", "scripts", "documents" };
        private static readonly Dictionary<string, string[]> Relations = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            ["sessions"] = new[] { "metadata", "data", "versions", "accessrights", "effectiverights", "documentclasses", "samples", "scripts", "processes" },
            ["documentclasses"] = new[] { "metadata", "data", "versions", "accessrights", "effectiverights", "sessions", "samples", "processes" },
            ["samples"] = new[] { "data", "thumbnail" },
            ["scripts"] = new[] { "data" },
            ["versions"] = new[] { "data" },
            ["processes"] = new[] { "instance" },
            ["users"] = new[] { "groups", "accessrights" },
            ["documents"] = new[] { "pages", "metadata", "messages" },
            ["pages"] = new[] { "image", "text", "textlocations", "annotations" },
            ["services"] = new[] { "localobjects" },
        };
        private static readonly string[] RootRelations = { "sessions", "documentclasses", "processes", "samples", "scripts", "users", "groups", "settings", "documents", "services" };

        private readonly HttpListener listener = new HttpListener();
        private readonly Store store = new Store();
        private readonly string prefix;

        public int Port { get; private set; }

        /// <summary>The API address to give HttpConnector, e.g. http://127.0.0.1:8094/api</summary>
        public Uri BaseUri { get { return new Uri(prefix + ApiPath.TrimStart('/')); } }

        /// <param name="port">Port on 127.0.0.1; 0 picks a free one.</param>
        public Server(int port)
        {
            Port = port > 0 ? port : FreePort();
            prefix = "http://127.0.0.1:" + Port + "/";
            listener.Prefixes.Add(prefix);
        }

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>Adds a user of the server's own, who signs in with this password.</summary>
        public void AddUser(string name, string password)
        {
            lock (store)
                store.Add("users", new JObject { ["Name"] = name, ["IsGroup"] = false }, null, name).Password = password;
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnContext, null);
        }

        public void Stop()
        {
            if (listener.IsListening)
                listener.Stop();
        }

        public void Dispose()
        {
            Stop();
            listener.Close();
        }

        private void OnContext(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return; // stopped
            }

            Reply reply;
            try
            {
                lock (store)
                    reply = Handle(context);
            }
            catch (Exception ex)
            {
                reply = Error(HttpStatusCode.InternalServerError, 0, ex.Message);
            }
            Send(context.Response, reply);
        }

        #region Replies

        private class Reply
        {
            public HttpStatusCode Status = HttpStatusCode.OK;
            public byte[] Body;
            public string ContentType;
            public DateTime? LastModified;
        }

        private class HttpError : Exception
        {
            public readonly Reply Reply;
            public HttpError(Reply reply) { Reply = reply; }
        }

        private static Reply Json(JToken token, HttpStatusCode status = HttpStatusCode.OK)
        {
            return new Reply { Status = status, Body = Encoding.UTF8.GetBytes(token.ToString(Formatting.None)), ContentType = "application/json; charset=utf-8" };
        }

        private static Reply Bytes(byte[] data)
        {
            return new Reply { Body = data ?? new byte[0], ContentType = "application/octet-stream" };
        }

        private static Reply Status(HttpStatusCode status)
        {
            return new Reply { Status = status };
        }

        /// <summary>The RestError body HttpConnector reads: HttpStatusCode, ApiErrorCode, Message.</summary>
        private static Reply Error(HttpStatusCode status, int apiErrorCode, string message)
        {
            return Json(new JObject { ["HttpStatusCode"] = (int)status, ["ApiErrorCode"] = apiErrorCode, ["Message"] = message }, status);
        }

        private static HttpError NotFound(string what)
        {
            return new HttpError(Error(HttpStatusCode.NotFound, 100, "Not found: " + what));
        }

        private static void Send(HttpListenerResponse response, Reply reply)
        {
            try
            {
                response.StatusCode = (int)reply.Status;
                if (reply.LastModified.HasValue)
                    response.AddHeader("Last-Modified", reply.LastModified.Value.ToString("R"));
                if (reply.ContentType != null)
                    response.ContentType = reply.ContentType;
                byte[] body = reply.Body ?? new byte[0];
                response.ContentLength64 = body.Length;
                if (body.Length > 0)
                    response.OutputStream.Write(body, 0, body.Length);
                response.OutputStream.Close();
            }
            catch (Exception)
            {
                // the client went away
            }
        }

        #endregion Replies

        #region Routing

        private class Request
        {
            public string Method;
            public string[] Segments;
            public Dictionary<string, string> Query;
            public byte[] Body;
            public string ContentType;
            public DateTime? IfModifiedSince;
            public string User;

            public string Text { get { return Encoding.UTF8.GetString(Body).TrimStart('\uFEFF'); } }
            public JObject JsonBody { get { return Body.Length == 0 ? new JObject() : JObject.Parse(Text); } }
            public bool Flag(string name)
            {
                string value;
                return Query.TryGetValue(name, out value) && value.Equals("true", StringComparison.OrdinalIgnoreCase);
            }
        }

        private Reply Handle(HttpListenerContext context)
        {
            HttpListenerRequest http = context.Request;
            string path = http.Url.AbsolutePath;
            if (!path.StartsWith(ApiPath, StringComparison.OrdinalIgnoreCase))
                return Error(HttpStatusCode.NotFound, 100, "Not found: " + path);

            var request = new Request
            {
                Method = http.HttpMethod.ToUpperInvariant(),
                Segments = path.Substring(ApiPath.Length).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(s => Uri.UnescapeDataString(s).ToLowerInvariant()).ToArray(),
                Query = http.QueryString.AllKeys.Where(k => k != null).ToDictionary(k => k, k => http.QueryString[k], StringComparer.OrdinalIgnoreCase),
                ContentType = http.ContentType,
                User = SignedInUser(http.Headers["Authorization"]),
            };
            if (request.User == null)
                return Error(HttpStatusCode.Unauthorized, 0, "The user name or password is wrong.");
            using (var buffer = new MemoryStream())
            {
                http.InputStream.CopyTo(buffer);
                request.Body = buffer.ToArray();
            }
            DateTime since;
            if (DateTime.TryParse(http.Headers["If-Modified-Since"], System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out since))
                request.IfModifiedSince = since;

            try
            {
                return Route(request, request.Segments);
            }
            catch (HttpError error)
            {
                return error.Reply;
            }
            catch (JsonException ex)
            {
                return Error(HttpStatusCode.BadRequest, 102, ex.Message);
            }
            catch (System.Xml.XmlException ex)
            {
                return Error(HttpStatusCode.BadRequest, 102, ex.Message);
            }
        }

        /// <summary>
        /// Basic credentials must name a user added with that password (null: refused); a Windows sign-in
        /// (Negotiate, or no credentials) is the account the stand-in runs as.
        /// </summary>
        private string SignedInUser(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return Environment.UserName;
            string[] pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim())).Split(new[] { ':' }, 2);
            Item user = store.All("users").FirstOrDefault(u => string.Equals(u.Name, pair[0], StringComparison.OrdinalIgnoreCase));
            return user != null && user.Password != null && pair.Length == 2 && user.Password == pair[1] ? user.Name : null;
        }

        private Reply Route(Request request, string[] segments)
        {
            if (segments.Length == 0)
                return Json(Root());

            string kind = segments[0];
            if (segments.Length == 1)
                return Collection(request, kind == "groups" ? "users" : kind);

            int id;
            if (!int.TryParse(segments[1], out id))
                throw NotFound(string.Join("/", segments));
            Item item = store.Get(kind, id);
            if (item == null)
                throw NotFound(kind + "/" + id);

            if (segments.Length == 2)
                return ItemReply(request, item);

            string relation = segments[2];
            if (segments.Length == 4 && relation == "metadata")
                return NamedMetadata(request, item, segments[3]);
            if (segments.Length >= 4)
            {
                // {list}/{id} under a parent, e.g. sessions/5/samples/7: the child must belong to the parent.
                int childId;
                Item child = int.TryParse(segments[3], out childId) ? store.Get(relation, childId) : null;
                bool belongs = child != null && ((child.ParentId == item.Id && child.ParentKind == item.Kind) || item.Links.Contains(child.Id));
                if (!belongs)
                    throw NotFound(string.Join("/", segments));
                return Route(request, segments.Skip(2).ToArray());
            }
            return RelationReply(request, item, relation);
        }

        #endregion Routing

        #region JSON of items

        private string Href(string kind, int id, string relation = null)
        {
            return BaseUri.AbsoluteUri + "/" + kind + "/" + id + (relation != null ? "/" + relation : string.Empty);
        }

        private static JObject Link(string relation, string href)
        {
            return new JObject { ["rel"] = relation, ["href"] = href, ["relativeHref"] = new Uri(href).PathAndQuery, ["type"] = "application/json" };
        }

        private JObject Root()
        {
            return new JObject
            {
                ["Id"] = 0,
                ["Uri"] = Link("rootitem", BaseUri.AbsoluteUri),
                ["Hyperlinks"] = new JArray(RootRelations.Select(r => Link(r, BaseUri.AbsoluteUri + "/" + (r == "groups" ? "users?groupsonly=true" : r)))),
            };
        }

        private JObject ToJson(Item item)
        {
            var json = (JObject)item.Body.DeepClone();
            json["Id"] = item.Id;
            if (Modifiable.Contains(item.Kind))
            {
                json["CreationDate"] = item.Created;
                json["ModificationDate"] = item.Modified;
                json["Creator"] = item.Creator;
                json["Modifier"] = item.Modifier;
                json["Version"] = item.Version;
            }
            json["Uri"] = Link("self", Href(item.Kind, item.Id));
            string[] relations;
            json["Hyperlinks"] = new JArray((Relations.TryGetValue(item.Kind, out relations) ? relations : new string[0]).Select(r => Link(r, Href(item.Kind, item.Id, r))));
            return json;
        }

        /// <summary>A list as System.Web.Http.OData.PageResult&lt;T&gt; is read: Items, NextPageLink, Count.</summary>
        private Reply Page(IEnumerable<Item> list)
        {
            var items = new JArray(list.Select(ToJson));
            return Json(new JObject { ["Items"] = items, ["NextPageLink"] = null, ["Count"] = items.Count });
        }

        #endregion JSON of items

        #region Collections and items

        private Reply Collection(Request request, string kind)
        {
            switch (request.Method)
            {
                case "GET":
                    DateTime lastModified = store.LastModified(kind);
                    lastModified = lastModified.AddTicks(-(lastModified.Ticks % TimeSpan.TicksPerSecond));
                    if (request.IfModifiedSince.HasValue && lastModified <= request.IfModifiedSince.Value)
                        return Status(HttpStatusCode.NotModified);
                    IEnumerable<Item> list = store.All(kind);
                    if (kind == "users" && request.Flag("groupsonly"))
                        list = list.Where(u => (bool?)u.Body["IsGroup"] == true);
                    Reply page = Page(list);
                    if (lastModified != DateTime.MinValue)
                        page.LastModified = lastModified;
                    return page;
                case "POST":
                    if (kind == "sessions" || kind == "documentclasses")
                        return Json(ToJson(CreateFromXml(request, kind, null)));
                    return Json(ToJson(store.Add(kind, request.JsonBody, null, request.User)));
                default:
                    return Status(HttpStatusCode.MethodNotAllowed);
            }
        }

        /// <summary>A session or document class posted as legacy XML: its name and description come from the XML.</summary>
        private Item CreateFromXml(Request request, string kind, Item session)
        {
            XElement xml = XElement.Parse(request.Text);
            string name = (string)xml.Element("Name");
            if (string.IsNullOrWhiteSpace(name))
                throw new HttpError(Error(HttpStatusCode.BadRequest, 102, "The data has no Name."));
            if (store.NameTaken(kind, name, 0))
            {
                if (!request.Flag("resolveName"))
                    throw Conflict(kind, name);
                string baseName = name;
                for (int n = 2; store.NameTaken(kind, name, 0); n++)
                    name = baseName + " (" + n + ")";
                xml.Element("Name").Value = name;
            }
            var body = new JObject { ["Name"] = name, ["Description"] = (string)xml.Element("Description") ?? string.Empty };
            if (kind == "sessions")
                body["DocumentClassOrder"] = string.Empty;
            Item item = store.Add(kind, body, null, request.User);
            item.Data = Encoding.UTF8.GetBytes(xml.ToString(SaveOptions.DisableFormatting));
            store.AddVersion(item, string.Empty, request.User);
            if (session != null)
                store.Link(session, item.Id);
            return item;
        }

        private static HttpError Conflict(string kind, string name)
        {
            return new HttpError(Error(HttpStatusCode.Conflict, 103, string.Format("A {0} named '{1}' already exists.", kind == "sessions" ? "session" : "document class", name)));
        }

        /// <summary>Sessions and document classes whose access rights deny or only allow viewing can't be changed.</summary>
        private void CheckWritable(Request request, Item item)
        {
            if (request.Method == "GET")
                return;
            foreach (Item right in store.Children("accessrights", item))
            {
                string rights = (string)right.Body["Rights"];
                if (rights == "Deny Access" || rights == "Viewer")
                    throw new HttpError(Error(HttpStatusCode.Forbidden, 220, string.Format("'{0}' is locked: no access right to change it.", item.Name)));
            }
        }

        private Reply ItemReply(Request request, Item item)
        {
            CheckWritable(request, item);
            switch (request.Method)
            {
                case "GET":
                    return Json(ToJson(item));
                case "PUT":
                    JObject body = request.JsonBody;
                    string newName = (string)body.GetValue("Name", StringComparison.OrdinalIgnoreCase);
                    if ((item.Kind == "sessions" || item.Kind == "documentclasses") && newName != null && store.NameTaken(item.Kind, newName, item.Id))
                        throw Conflict(item.Kind, newName);
                    foreach (var name in new[] { "Id", "Uri", "Hyperlinks", "CreationDate", "ModificationDate", "Creator", "Modifier", "Version" })
                        body.Remove(name);
                    if (item.Kind == "versions")
                        body.Remove("VersionNumber");
                    item.Body.Merge(body);
                    store.Touch(item, request.User);
                    return Status(HttpStatusCode.NoContent);
                case "DELETE":
                    store.Remove(item);
                    return Status(HttpStatusCode.NoContent);
                default:
                    return Status(HttpStatusCode.MethodNotAllowed);
            }
        }

        #endregion Collections and items

        #region Relations

        private Reply RelationReply(Request request, Item item, string relation)
        {
            string[] relations;
            if (!Relations.TryGetValue(item.Kind, out relations) || !relations.Contains(relation))
                throw NotFound(item.Kind + "/" + item.Id + "/" + relation);
            if (relation != "accessrights")
                CheckWritable(request, item);

            switch (relation)
            {
                case "data":
                    return DataReply(request, item);
                case "thumbnail":
                case "image":
                case "text":
                    if (request.Method == "GET")
                        return Bytes(relation == "thumbnail" ? item.Thumbnail : (item.Metadata.ContainsKey(relation) ? Convert.FromBase64String((string)item.Metadata[relation]) : null));
                    if (relation == "thumbnail")
                        item.Thumbnail = request.Body;
                    else
                        item.Metadata[relation] = Convert.ToBase64String(request.Body);
                    store.Touch(item, request.User);
                    return Status(HttpStatusCode.NoContent);
                case "textlocations":
                    if (request.Method == "GET")
                        return Json(item.Metadata.ContainsKey(relation) ? item.Metadata[relation] : new JObject());
                    item.Metadata[relation] = request.JsonBody;
                    return Status(HttpStatusCode.NoContent);
                case "metadata":
                    return MetadataReply(request, item);
                case "versions":
                    return VersionsReply(request, item);
                case "effectiverights":
                    List<Item> rights = store.Children("accessrights", item).ToList();
                    if (rights.Count > 0)
                        return Page(rights);
                    // Without a stored right the owner's full access applies.
                    return Json(new JObject { ["Items"] = new JArray(new JObject { ["Id"] = 0, ["UserId"] = 0, ["ObjectId"] = item.Id, ["Name"] = request.User, ["Rights"] = "Full Access" }), ["NextPageLink"] = null, ["Count"] = 1 });
                case "documentclasses":
                    return SessionLinksReply(request, item);
                case "sessions":
                    return Page(store.All("sessions").Where(s => s.Links.Contains(item.Id)));
                case "groups":
                    return Page(store.All("users").Where(u => item.Links.Contains(u.Id)));
                case "instance":
                    return InstanceReply(request, item);
                default:
                    // Child lists: samples, scripts, processes, accessrights, pages, annotations, messages, localobjects.
                    if (request.Method == "GET")
                        return Page(store.Children(relation, item));
                    if (request.Method != "POST")
                        return Status(HttpStatusCode.MethodNotAllowed);
                    JObject body = request.JsonBody;
                    if (relation == "accessrights")
                        body["ObjectId"] = item.Id;
                    if (relation == "localobjects" && request.Query.ContainsKey("remoteobjectid"))
                        body["RemoteObjectId"] = int.Parse(request.Query["remoteobjectid"]);
                    Item child = store.Add(relation, body, item, request.User);
                    // A new part changes the item; a new access right does not.
                    if (relation != "accessrights")
                        store.Touch(item, request.User);
                    return Json(ToJson(child));
            }
        }

        /// <summary>Session and document-class data (legacy XML), sample and script bytes, version snapshots.</summary>
        private Reply DataReply(Request request, Item item)
        {
            bool versioned = item.Kind == "sessions" || item.Kind == "documentclasses";
            switch (request.Method)
            {
                case "GET":
                    return Bytes(item.Data);
                case "PUT":
                case "POST":
                    if (item.Kind == "versions")
                        return Status(HttpStatusCode.MethodNotAllowed);
                    item.Data = request.Body;
                    if (versioned)
                    {
                        string name = (string)XElement.Parse(request.Text).Element("Name");
                        if (name != null && !store.NameTaken(item.Kind, name, item.Id))
                            item.Name = name;
                        item.Version++;
                        store.AddVersion(item, string.Empty, request.User);
                    }
                    else if (request.Method == "PUT")
                        item.Version++;
                    store.Touch(item, request.User);
                    // A package posted to a session or document class answers with the item.
                    return versioned && request.Method == "POST" ? Json(ToJson(item)) : Status(HttpStatusCode.NoContent);
                default:
                    return Status(HttpStatusCode.MethodNotAllowed);
            }
        }

        private Reply MetadataReply(Request request, Item item)
        {
            if (request.Method == "GET")
                return Json(new JArray(item.Metadata.Select(m => new JObject { ["Name"] = m.Key, ["Value"] = m.Value })));
            JObject body = request.JsonBody;
            string name = (string)body.GetValue("Name", StringComparison.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(name))
                throw new HttpError(Error(HttpStatusCode.BadRequest, 102, "Metadata without a name."));
            item.Metadata[name] = body.GetValue("Value", StringComparison.OrdinalIgnoreCase);
            if (request.Method == "PUT" && request.Flag("newVersion") && (item.Kind == "sessions" || item.Kind == "documentclasses"))
            {
                item.Version++;
                store.AddVersion(item, string.Empty, request.User);
            }
            else
            {
                // The current version keeps what it was given.
                Item current = store.Children("versions", item).FirstOrDefault(v => (int)v.Body["VersionNumber"] == item.Version);
                if (current != null)
                    current.Metadata[name] = item.Metadata[name];
            }
            store.Touch(item, request.User);
            return request.Method == "POST" ? Json(new JObject { ["Name"] = name, ["Value"] = item.Metadata[name] }) : Status(HttpStatusCode.NoContent);
        }

        /// <summary>One metadata by name; a name never set answers with a null Value.</summary>
        private Reply NamedMetadata(Request request, Item item, string name)
        {
            CheckWritable(request, item);
            if (request.Method == "GET")
            {
                JToken value;
                item.Metadata.TryGetValue(name, out value);
                string storedName = item.Metadata.Keys.FirstOrDefault(k => k.Equals(name, StringComparison.OrdinalIgnoreCase)) ?? name;
                return Json(new JObject { ["Name"] = storedName, ["Value"] = value });
            }
            item.Metadata[name] = request.JsonBody.GetValue("Value", StringComparison.OrdinalIgnoreCase);
            store.Touch(item, request.User);
            return Status(HttpStatusCode.NoContent);
        }

        /// <summary>The versions of an item; posting a version brings its data and metadata back as a new version.</summary>
        private Reply VersionsReply(Request request, Item item)
        {
            if (request.Method == "GET")
                return Page(store.Children("versions", item));
            if (request.Method != "POST")
                return Status(HttpStatusCode.MethodNotAllowed);
            JObject body = request.JsonBody;
            int number = (int?)body.GetValue("VersionNumber", StringComparison.OrdinalIgnoreCase) ?? 0;
            Item old = store.Children("versions", item).FirstOrDefault(v => (int)v.Body["VersionNumber"] == number);
            if (old == null)
                throw NotFound("version " + number + " of " + item.Kind + "/" + item.Id);
            item.Data = old.Data;
            item.Metadata = new Dictionary<string, JToken>(old.Metadata, StringComparer.OrdinalIgnoreCase);
            if (old.Data != null && (item.Kind == "sessions" || item.Kind == "documentclasses"))
                item.Name = (string)XElement.Parse(Encoding.UTF8.GetString(old.Data).TrimStart('\uFEFF')).Element("Name") ?? item.Name;
            item.Version++;
            store.Touch(item, request.User);
            return Json(ToJson(store.AddVersion(item, (string)body.GetValue("Comment", StringComparison.OrdinalIgnoreCase), request.User)));
        }

        /// <summary>A session's document classes: list, link (PUT), create and link (POST XML), unlink one (DELETE with body) or all.</summary>
        private Reply SessionLinksReply(Request request, Item session)
        {
            switch (request.Method)
            {
                case "GET":
                    return Page(session.Links.Select(id => store.Get("documentclasses", id)).Where(d => d != null));
                case "POST":
                    return Json(ToJson(CreateFromXml(request, "documentclasses", session)));
                case "PUT":
                    int id = (int?)request.JsonBody.GetValue("Id", StringComparison.OrdinalIgnoreCase) ?? 0;
                    if (store.Get("documentclasses", id) == null)
                        throw NotFound("documentclasses/" + id);
                    store.Link(session, id);
                    store.Touch(session, request.User);
                    return Status(HttpStatusCode.NoContent);
                case "DELETE":
                    if (request.Body.Length == 0)
                        session.Links.ToList().ForEach(l => store.Unlink(session, l));
                    else if (!store.Unlink(session, (int?)request.JsonBody.GetValue("Id", StringComparison.OrdinalIgnoreCase) ?? 0))
                        throw new HttpError(Error(HttpStatusCode.NotFound, 107, "The document class is not linked to the session."));
                    store.Touch(session, request.User);
                    return Status(HttpStatusCode.NoContent);
                default:
                    return Status(HttpStatusCode.MethodNotAllowed);
            }
        }

        /// <summary>A runtime process run: multipart (process JSON, then the input as octet-stream) in, a processing instance out.</summary>
        private Reply InstanceReply(Request request, Item process)
        {
            if (request.Method == "GET")
                return Page(store.Children("instances", process));
            List<byte[]> parts = MultipartParts(request);
            if (parts.Count < 2)
                throw new HttpError(Error(HttpStatusCode.BadRequest, 102, "Expected the process and its input."));
            var instance = store.Add("instances", new JObject
            {
                ["InstanceId"] = Guid.NewGuid().ToString(),
                ["StartDate"] = DateTime.UtcNow,
                ["ModificationDate"] = DateTime.UtcNow,
                ["Host"] = "127.0.0.1",
                ["Status"] = "Queued",
                ["Process"] = JObject.Parse(Encoding.UTF8.GetString(parts[0])),
                ["InputSize"] = parts[1].Length,
            }, process, request.User);
            instance.Data = parts[1];
            return Json(ToJson(instance));
        }

        private static List<byte[]> MultipartParts(Request request)
        {
            var parts = new List<byte[]>();
            string type = request.ContentType ?? string.Empty;
            int at = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (at < 0)
                return parts;
            byte[] boundary = Encoding.ASCII.GetBytes("--" + type.Substring(at + 9).Trim('"', ' '));
            byte[] body = request.Body;
            int start = IndexOf(body, boundary, 0);
            while (start >= 0)
            {
                int headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                int next = IndexOf(body, boundary, start + boundary.Length);
                if (headersEnd < 0 || next < 0 || headersEnd > next)
                    break;
                int from = headersEnd + 4, to = next - 2; // the part ends with CRLF before the boundary
                parts.Add(body.Skip(from).Take(Math.Max(0, to - from)).ToArray());
                start = next;
            }
            return parts;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                    j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }

        #endregion Relations
    }
}
