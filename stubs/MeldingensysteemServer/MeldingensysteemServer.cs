// Stand-in for the Meldingensysteem ticket service: an in-memory service seeded from a JSON file, on
// 127.0.0.1 only. It gives bearer tokens for a user name and password, serves the lookups (applications,
// environments, versions, categories with their priorities, subcategories, statuses, sources, users) and
// the calls, creates calls, attaches documents (multipart uploads), updates a call's status and log, and
// serves the program's update feed (latest version and installer, without a token).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class MeldingensysteemServer
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        private readonly JObject seed;
        private readonly string seedFolder;
        private readonly Dictionary<string, List<JObject>> tables = new Dictionary<string, List<JObject>>(StringComparer.OrdinalIgnoreCase);
        private readonly List<JObject> calls;
        private readonly List<Document> documents = new List<Document>();
        private readonly Dictionary<string, JObject> tokens = new Dictionary<string, JObject>();
        private HttpListener listener;
        private string root;

        /// <summary>
        /// The seed holds users (id, userName, password, windowsName, fullName, roleIds), applications,
        /// environments (with zalsavexApplicationId and versionId), versions (with zalsavexApplicationId),
        /// categories, priorities, categoryPriorities (categoryId, priorityId), subcategories, statuses,
        /// sources, documentTypes (extension, isAllowed), calls, and optionally update (version, installer:
        /// a file path, relative to the seed's folder).
        /// </summary>
        public MeldingensysteemServer(string seedFile)
        {
            seed = JObject.Parse(File.ReadAllText(seedFile));
            seedFolder = Path.GetDirectoryName(Path.GetFullPath(seedFile));
            foreach (var property in seed.Properties().Where(p => p.Value is JArray))
            {
                tables[property.Name] = property.Value.Cast<JObject>().ToList();
            }
            calls = Table("calls");
        }

        public string BaseUrl => root;

        /// <summary>
        /// Starts listening on http://127.0.0.1:port/; port 0 takes a free one.
        /// </summary>
        public void Start(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            root = $"http://127.0.0.1:{port}/";
            listener = new HttpListener();
            listener.Prefixes.Add(root);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        /// <summary>
        /// The documents attached to a call, in upload order.
        /// </summary>
        public List<(string FileName, byte[] Data)> Documents(int callId)
        {
            lock (calls)
            {
                return documents.Where(d => d.CallId == callId).Select(d => (d.FileName, d.Data)).ToList();
            }
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                int status;
                object reply;
                try
                {
                    lock (calls)
                    {
                        (status, reply) = Answer(context.Request);
                    }
                }
                catch (Exception e)
                {
                    status = (e as Fault)?.Status ?? 500;
                    reply = new JObject { ["message"] = e.Message };
                }
                byte[] bytes = reply as byte[] ?? Encoding.UTF8.GetBytes(((JToken)reply).ToString(Formatting.None));
                context.Response.StatusCode = status;
                context.Response.ContentType = reply is byte[] ? "application/octet-stream" : "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private (int, object) Answer(HttpListenerRequest request)
        {
            string[] path = request.Url.AbsolutePath.Split('/').Skip(1).Select(Uri.UnescapeDataString).ToArray();
            string route = request.HttpMethod + " " + string.Join("/", path.Select(x => int.TryParse(x, out _) ? "*" : x));
            switch (route)
            {
                case "POST token":
                    return (200, Token(Latin1.GetString(ReadAll(request.InputStream))));
                case "GET api/update/latest":
                    var update = seed["update"] as JObject ?? throw new Fault(404, "No update is published.");
                    return (200, new JObject { ["version"] = update["version"], ["installerUrl"] = root + "api/update/installer" });
                case "GET api/update/installer":
                    return (200, File.ReadAllBytes(Path.Combine(seedFolder, (string)seed["update"]?["installer"] ?? throw new Fault(404, "No update is published."))));
                case "GET calls/*":
                    return (200, Call(path[1]));
            }

            string token = request.Headers["Authorization"] ?? "";
            if (!token.StartsWith("Bearer ") || !tokens.TryGetValue(token.Substring(7), out var user))
            {
                throw new Fault(401, "The access token is missing or not valid.");
            }
            int id = path.Length > 2 && int.TryParse(path[2], out int n) ? n : 0;
            switch (route)
            {
                case "GET api/users/me":
                    return (200, new JObject { ["id"] = Get(user, "id"), ["roleIds"] = Get(user, "roleIds") ?? new JArray() });
                case "GET api/users":
                    return (200, new JArray(Table("users").Select(u => new JObject { ["id"] = Get(u, "id"), ["windowsName"] = Get(u, "windowsName"), ["fullName"] = Get(u, "fullName") })));
                case "GET api/applications":
                case "GET api/categories":
                case "GET api/subcategories":
                case "GET api/statuses":
                case "GET api/sources":
                case "GET api/calls":
                    return (200, new JArray(Table(path[1])));
                case "GET api/applications/*/environments":
                    Find("applications", id);
                    return (200, new JArray(Table("environments").Where(e => (int)Get(e, "zalsavexApplicationId") == id)));
                case "GET api/versions":
                    return (200, new JArray(Versions(request.QueryString["applicationId"], request.QueryString["environmentId"])));
                case "GET api/categories/*/priorities":
                    Find("categories", id);
                    var allowed = Table("categoryPriorities").Where(l => (int)Get(l, "categoryId") == id).Select(l => (int)Get(l, "priorityId")).ToList();
                    return (200, new JArray(Table("priorities").Where(p => allowed.Contains((int)Get(p, "id")))));
                case "POST api/calls":
                    return (201, Create(Body(request), user));
                case "PATCH api/calls/*":
                    return (200, Update(Call(path[2]), Body(request), user));
                case "POST api/calls/*/documents":
                    return (201, Attach(Call(path[2]), request, user));
                default:
                    throw new Fault(400, $"Unsupported request {request.HttpMethod} {request.RawUrl}.");
            }
        }

        /// <summary>
        /// The password grant: a new token for the user with this user name and password.
        /// </summary>
        private JObject Token(string form)
        {
            var fields = form.Split('&').Select(f => f.Split(new[] { '=' }, 2)).ToDictionary(f => Unescape(f[0]), f => f.Length > 1 ? Unescape(f[1]) : "");
            if (!fields.TryGetValue("grant_type", out var grant) || grant != "password")
            {
                throw new Fault(400, "unsupported_grant_type");
            }
            var user = Table("users").FirstOrDefault(u => (string)Get(u, "userName") == fields["username"] && (string)Get(u, "password") == fields["password"])
                ?? throw new Fault(400, "invalid_grant: the user name or password is incorrect.");
            string token = Guid.NewGuid().ToString("N");
            tokens.Add(token, user);
            return new JObject { ["access_token"] = token, ["token_type"] = "bearer", ["expires_in"] = 86400 };
        }

        /// <summary>
        /// Versions of the application; with an environment, the version installed there.
        /// </summary>
        private IEnumerable<JObject> Versions(string applicationId, string environmentId)
        {
            var versions = Table("versions").AsEnumerable();
            if (!string.IsNullOrEmpty(applicationId))
            {
                versions = versions.Where(v => (string)Get(v, "zalsavexApplicationId") == applicationId);
            }
            if (!string.IsNullOrEmpty(environmentId))
            {
                var environment = Find("environments", int.Parse(environmentId));
                versions = versions.Where(v => (int)Get(v, "id") == (int)Get(environment, "versionId"));
            }
            return versions;
        }

        /// <summary>
        /// A call from the add model; every id it names must exist.
        /// </summary>
        private JObject Create(JObject model, JObject user)
        {
            if (string.IsNullOrWhiteSpace((string)Get(model, "title")))
            {
                throw new Fault(400, "A call needs a title.");
            }
            var references = new[]
            {
                ("zalsavexApplicationId", "applications", true), ("environmentId", "environments", false), ("categoryId", "categories", true),
                ("subCategoryId", "subcategories", false), ("statusId", "statuses", true), ("sourceId", "sources", true), ("priorityId", "priorities", true),
                ("assignedToUserId", "users", false), ("createdByUserId", "users", true), ("detectedInFullVersionId", "versions", false)
            };
            foreach (var (field, table, required) in references)
            {
                var value = Get(model, field);
                if (value != null && value.Type != JTokenType.Null)
                {
                    Find(table, (int)value);
                }
                else if (required)
                {
                    throw new Fault(400, $"A call needs {field}.");
                }
            }
            var call = new JObject();
            foreach (var property in model.Properties())
            {
                call[property.Name.Equals("subCategoryId", StringComparison.OrdinalIgnoreCase) ? "SubcategoryId" : property.Name] = property.Value;
            }
            int id = calls.Select(c => (int)Get(c, "id")).DefaultIfEmpty(0).Max() + 1;
            call["Id"] = id;
            call["RemarksLog"] = "";
            call["CreatedOnAt"] = call["ModifiedOnAt"] = DateTime.Now;
            call["ModifiedByUserId"] = Get(user, "id");
            calls.Add(call);
            return Link(id);
        }

        /// <summary>
        /// Sets the call's status and appends the log, if any, to its remarks.
        /// </summary>
        private JObject Update(JObject call, JObject change, JObject user)
        {
            var status = Find("statuses", (int?)Get(change, "statusId") ?? throw new Fault(400, "An update needs statusId."));
            string log = (string)Get(call, "remarksLog"), added = (string)Get(change, "log");
            Set(call, "StatusId", Get(status, "id"));
            Set(call, "RemarksLog", string.IsNullOrEmpty(added) ? log : string.IsNullOrEmpty(log) ? added : log + "\r\n" + added);
            Set(call, "ModifiedOnAt", DateTime.Now);
            Set(call, "ModifiedByUserId", Get(user, "id"));
            return Link((int)Get(call, "id"));
        }

        /// <summary>
        /// Stores the "file" part of a multipart upload as a document of the call; its extension must
        /// be an allowed document type.
        /// </summary>
        private JObject Attach(JObject call, HttpListenerRequest request, JObject user)
        {
            string boundary = Regex.Match(request.ContentType ?? "", "boundary=\"?([^\";]+)").Groups[1].Value;
            string body = Latin1.GetString(ReadAll(request.InputStream));
            foreach (string part in body.Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                string headers = split < 0 ? "" : part.Substring(0, split);
                if (!Regex.IsMatch(headers, "[;\\s]name=\"?file\"?\\s*(;|$)", RegexOptions.Multiline))
                {
                    continue;
                }
                var star = Regex.Match(headers, "filename\\*=utf-8''([^;\r\n]+)", RegexOptions.IgnoreCase);
                string fileName = star.Success
                    ? Uri.UnescapeDataString(star.Groups[1].Value)
                    : Regex.Match(headers, "filename=\"?([^\";\r\n]+)").Groups[1].Value;
                var type = Table("documentTypes").FirstOrDefault(t => string.Equals((string)Get(t, "extension"), Path.GetExtension(fileName), StringComparison.OrdinalIgnoreCase) && (bool)Get(t, "isAllowed"))
                    ?? throw new Fault(415, $"Documents of type '{Path.GetExtension(fileName)}' are not allowed.");
                string content = part.Substring(split + 4);
                var document = new Document { Id = documents.Count + 1, CallId = (int)Get(call, "id"), FileName = fileName, Data = Latin1.GetBytes(content.Substring(0, content.Length - 2)) };
                documents.Add(document);
                return new JObject { ["id"] = document.Id, ["documentTypeId"] = Get(type, "id"), ["createdByUserId"] = Get(user, "id") };
            }
            throw new Fault(400, "The upload has no file part.");
        }

        private JObject Link(int callId)
        {
            return new JObject { ["id"] = callId, ["callViewLink"] = root + "calls/" + callId };
        }

        private JObject Call(string id)
        {
            return calls.FirstOrDefault(c => (string)Get(c, "id") == id) ?? throw new Fault(404, $"No call {id}.");
        }

        private JObject Find(string table, int id)
        {
            return Table(table).FirstOrDefault(x => (int)Get(x, "id") == id) ?? throw new Fault(400, $"No {table} with id {id}.");
        }

        private List<JObject> Table(string name)
        {
            if (!tables.TryGetValue(name, out var table))
            {
                tables[name] = table = new List<JObject>();
            }
            return table;
        }

        private static JToken Get(JObject entity, string name)
        {
            return entity.GetValue(name, StringComparison.OrdinalIgnoreCase);
        }

        private static void Set(JObject entity, string name, JToken value)
        {
            entity.Property(name, StringComparison.OrdinalIgnoreCase)?.Remove();
            entity[name] = value;
        }

        private static JObject Body(HttpListenerRequest request)
        {
            return JObject.Parse(Encoding.UTF8.GetString(ReadAll(request.InputStream)));
        }

        private static string Unescape(string value)
        {
            return Uri.UnescapeDataString(value.Replace('+', ' '));
        }

        private static byte[] ReadAll(Stream stream)
        {
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }

        private class Document
        {
            public int Id;
            public int CallId;
            public string FileName;
            public byte[] Data;
        }

        private class Fault : Exception
        {
            public Fault(int status, string message) : base(message)
            {
                Status = status;
            }

            public int Status { get; }
        }
    }
}
