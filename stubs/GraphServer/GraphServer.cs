// Stand-in for the Microsoft Graph service (v1.0): an in-memory tenant seeded from a JSON file, on
// 127.0.0.1 only. It serves the signed-in user, the organization, joined teams with their channels, a
// files folder per channel, folder creation, content upload, upload sessions and channel messages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    /// <summary>
    /// Answers HTTP requests in the shape of a small part of Microsoft Graph. The constructor
    /// builds teams, channels, one drive per team and one files folder per channel from the seed.
    /// Start opens a listener whose thread takes requests one by one, and Answer matches each
    /// request against a fixed set of routes. Errors are thrown as Fault, which Serve turns into a
    /// Graph-style error body. All state lives in the collections below and is touched only under
    /// the lock on items.
    /// </summary>
    public class GraphServer
    {
        private static readonly string[] IdSegments = { "teams", "channels", "drives", "items" };

        private readonly string accessToken;
        private readonly JObject user;
        private readonly JObject organization;
        private readonly List<JObject> teams = new List<JObject>();
        private readonly Dictionary<string, List<JObject>> channels = new Dictionary<string, List<JObject>>();
        private readonly Dictionary<string, Item> channelFolders = new Dictionary<string, Item>();
        private readonly Dictionary<string, Item> items = new Dictionary<string, Item>();
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        private HttpListener listener;
        private string root;
        private int messageCount;

        /// <summary>
        /// The seed holds accessToken (the bearer token the service accepts), siteHost, user, organization
        /// and teams, each team with its channels. Ids, drives, files folders and web urls are made here.
        /// </summary>
        public GraphServer(string seedFile)
        {
            var seed = JObject.Parse(File.ReadAllText(seedFile));
            accessToken = (string)seed["accessToken"];
            user = (JObject)seed["user"];
            organization = (JObject)seed["organization"];
            foreach (JObject team in seed["teams"])
            {
                string teamId = Guid.NewGuid().ToString();
                var drive = new Item { Id = Guid.NewGuid().ToString("N"), WebUrl = $"https://{seed["siteHost"]}/sites/{Uri.EscapeDataString(((string)team["displayName"]).Replace(" ", ""))}/Shared%20Documents" };
                drive.DriveId = "b!" + drive.Id;
                items.Add(drive.Id, drive);

                var teamChannels = ((JArray)team["channels"]).Cast<JObject>().ToList();
                team.Remove("channels");
                foreach (var channel in teamChannels)
                {
                    string channelId = $"19:{Guid.NewGuid():N}@thread.tacv2";
                    channel["id"] = channelId;
                    channel["webUrl"] = $"https://teams.microsoft.com/l/channel/{Uri.EscapeDataString(channelId)}/{Uri.EscapeDataString((string)channel["displayName"])}?groupId={teamId}";
                    channelFolders.Add(channelId, Place(drive, (string)channel["displayName"], "fail", null));
                }
                team["id"] = teamId;
                team["webUrl"] = $"https://teams.microsoft.com/l/team/{Uri.EscapeDataString((string)teamChannels[0]["id"])}/conversations?groupId={teamId}";
                teams.Add(team);
                channels.Add(teamId, teamChannels);
            }
        }

        public string BaseUrl => root + "v1.0";

        /// <summary>
        /// The channel messages posted so far, as sent (with their hosted contents).
        /// </summary>
        public List<JObject> Messages { get; } = new List<JObject>();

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
                JToken reply;
                try
                {
                    // Requests are answered one at a time under this lock, and the request body is
                    // read inside it, unlike Graph, which serves calls in parallel; a slow client
                    // here holds up every other caller.
                    lock (items)
                    {
                        (status, reply) = Answer(context.Request);
                    }
                }
                catch (Exception e)
                {
                    status = (e as Fault)?.Status ?? 500;
                    reply = new JObject { ["error"] = new JObject { ["code"] = (e as Fault)?.Code ?? "generalException", ["message"] = e.Message } };
                }
                byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private (int, JToken) Answer(HttpListenerRequest request)
        {
            string[] path = request.RawUrl.Split('?')[0].Split('/').Skip(1).Select(Uri.UnescapeDataString).ToArray();
            if (path[0] == "upload" && request.HttpMethod == "PUT")
            {
                return Upload(path[1], request);
            }
            if (path[0] != "v1.0")
            {
                throw new Fault(404, "itemNotFound", "No such resource.");
            }
            // Only the exact seeded token string passes, with no check of signature, audience or
            // expiry, unlike Graph, which validates the token it is given.
            if (request.Headers["Authorization"] != "Bearer " + accessToken)
            {
                throw new Fault(401, "InvalidAuthenticationToken", "Access token validation failure.");
            }

            // The route with every id segment (after teams, channels, drives, items, or ending in ':') as '*'.
            string[] s = path.Skip(1).ToArray();
            string route = string.Join("/", s.Select((x, i) => (i > 0 && IdSegments.Contains(s[i - 1])) || x.EndsWith(":") ? "*" : x));
            // Any method and route not listed here gives 400 BadRequest. Lists come back whole,
            // never with a paging link as Graph may add, and $select is the only query option
            // read.
            switch (request.HttpMethod + " " + route)
            {
                case "GET me":
                    return (200, Select(user, request));
                case "GET me/joinedTeams":
                    return (200, List(teams, request));
                case "GET organization":
                    return (200, List(new[] { organization }, request));
                case "GET teams/*/channels":
                    return (200, List(Channels(s[1]), request));
                case "GET teams/*/primaryChannel":
                    return (200, Select(Channels(s[1])[0], request));
                case "GET teams/*/channels/*/filesFolder":
                    return (200, Select(Folder(s[1], s[3]).ToJson(), request));
                case "POST teams/*/channels/*/messages":
                    return (201, Post(s[1], Channel(s[1], s[3]), Body(request)));
                case "GET drives/*/items/*/children":
                    return (200, List(Children(Find(s[1], s[3])).Select(i => i.ToJson()), request));
                case "POST drives/*/items/*/children":
                    var folder = Body(request);
                    return (201, Place(Find(s[1], s[3]), (string)folder["name"], (string)folder["@microsoft.graph.conflictBehavior"] ?? "fail", null).ToJson());
                case "PUT drives/*/items/*/*/content":
                    return (201, Place(Find(s[1], s[3].TrimEnd(':')), s[4].TrimEnd(':'), "replace", ReadAll(request.InputStream)).ToJson());
                case "POST drives/*/items/*/*/createUploadSession":
                    return (200, Open(Find(s[1], s[3].TrimEnd(':')), s[4].TrimEnd(':'), (string)Body(request)["item"]?["@microsoft.graph.conflictBehavior"] ?? "replace"));
                default:
                    throw new Fault(400, "BadRequest", $"Unsupported request {request.HttpMethod} {request.RawUrl}.");
            }
        }

        private List<JObject> Channels(string teamId)
        {
            return channels.TryGetValue(teamId, out var list) ? list : throw new Fault(404, "NotFound", $"No team {teamId}.");
        }

        private JObject Channel(string teamId, string channelId)
        {
            return Channels(teamId).FirstOrDefault(c => (string)c["id"] == channelId) ?? throw new Fault(404, "NotFound", $"No channel {channelId}.");
        }

        private Item Folder(string teamId, string channelId)
        {
            return channelFolders[(string)Channel(teamId, channelId)["id"]];
        }

        private Item Find(string driveId, string itemId)
        {
            return items.TryGetValue(itemId, out var item) && item.DriveId == driveId ? item : throw new Fault(404, "itemNotFound", $"No item {itemId}.");
        }

        private IEnumerable<Item> Children(Item parent)
        {
            return items.Values.Where(i => i.ParentId == parent.Id);
        }

        /// <summary>
        /// Puts a folder (content null) or file under parent; a taken name fails, is renamed to "name 1.ext",
        /// or has its content replaced, as conflictBehavior says.
        /// </summary>
        private Item Place(Item parent, string name, string conflictBehavior, byte[] content)
        {
            var existing = Children(parent).FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
            if (existing != null && conflictBehavior == "fail")
            {
                throw new Fault(409, "nameAlreadyExists", $"An item named {name} already exists.");
            }
            if (existing != null && conflictBehavior == "replace")
            {
                existing.Content = content;
                return existing;
            }
            string free = name;
            for (int n = 1; Children(parent).Any(i => string.Equals(i.Name, free, StringComparison.OrdinalIgnoreCase)); n++)
            {
                free = $"{Path.GetFileNameWithoutExtension(name)} {n}{Path.GetExtension(name)}";
            }
            var item = new Item { Id = Guid.NewGuid().ToString("N"), DriveId = parent.DriveId, ParentId = parent.Id, Name = free, WebUrl = parent.WebUrl + "/" + Uri.EscapeDataString(free), Content = content };
            items.Add(item.Id, item);
            return item;
        }

        /// <summary>
        /// Accepts a message whose body's attachment tags all name an attachment and whose cards are JSON.
        /// </summary>
        private JObject Post(string teamId, JObject channel, JObject message)
        {
            var attachments = message["attachments"] as JArray ?? new JArray();
            foreach (Match tag in Regex.Matches((string)message["body"]?["content"] ?? "", "<attachment id=\"([^\"]*)\">"))
            {
                if (!attachments.Any(a => (string)a["id"] == tag.Groups[1].Value))
                {
                    throw new Fault(400, "BadRequest", $"Attachment {tag.Groups[1].Value} is not in the message.");
                }
            }
            foreach (var card in attachments.Where(a => (string)a["contentType"] == "application/vnd.microsoft.card.adaptive"))
            {
                try
                {
                    JObject.Parse((string)card["content"]);
                }
                catch (JsonException)
                {
                    throw new Fault(400, "BadRequest", "An adaptive card is not valid JSON.");
                }
            }
            Messages.Add((JObject)message.DeepClone());
            message.Remove("hostedContents");
            message["id"] = (++messageCount).ToString();
            message["webUrl"] = $"https://teams.microsoft.com/l/message/{Uri.EscapeDataString((string)channel["id"])}/{message["id"]}?groupId={teamId}";
            return message;
        }

        private JObject Open(Item parent, string name, string conflictBehavior)
        {
            string id = Guid.NewGuid().ToString("N");
            // The session reply has no expirationDateTime, and the session never expires, unlike a
            // Graph upload session, which expires.
            sessions.Add(id, new Session { Parent = parent, Name = name, ConflictBehavior = conflictBehavior });
            return new JObject { ["uploadUrl"] = root + "upload/" + id, ["nextExpectedRanges"] = new JArray("0-") };
        }

        /// <summary>
        /// Takes the next slice of an upload session; the last one places the file.
        /// </summary>
        private (int, JToken) Upload(string id, HttpListenerRequest request)
        {
            if (!sessions.TryGetValue(id, out var session))
            {
                throw new Fault(404, "itemNotFound", "No such upload session.");
            }
            var range = Regex.Match(request.Headers["Content-Range"] ?? "", @"^bytes (\d+)-(\d+)/(\d+)$");
            byte[] slice = ReadAll(request.InputStream);
            if (!range.Success || long.Parse(range.Groups[1].Value) != session.Received.Length || long.Parse(range.Groups[2].Value) + 1 != session.Received.Length + slice.Length)
            {
                throw new Fault(416, "invalidRange", $"Expected bytes from {session.Received.Length}.");
            }
            session.Received.Write(slice, 0, slice.Length);
            if (session.Received.Length < long.Parse(range.Groups[3].Value))
            {
                return (202, new JObject { ["nextExpectedRanges"] = new JArray(session.Received.Length + "-") });
            }
            sessions.Remove(id);
            return (201, Place(session.Parent, session.Name, session.ConflictBehavior, session.Received.ToArray()).ToJson());
        }

        private static JObject Select(JObject entity, HttpListenerRequest request)
        {
            string select = request.QueryString["$select"];
            if (select == null)
            {
                return entity;
            }
            var names = select.Split(',');
            return new JObject(entity.Properties().Where(p => names.Contains(p.Name, StringComparer.OrdinalIgnoreCase)));
        }

        private static JObject List(IEnumerable<JObject> entities, HttpListenerRequest request)
        {
            return new JObject { ["value"] = new JArray(entities.Select(e => Select(e, request))) };
        }

        private static JObject Body(HttpListenerRequest request)
        {
            return JObject.Parse(Encoding.UTF8.GetString(ReadAll(request.InputStream)));
        }

        private static byte[] ReadAll(Stream stream)
        {
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }

        private class Item
        {
            public string Id;
            public string DriveId;
            public string ParentId;
            public string Name;
            public string WebUrl;
            public byte[] Content;

            public JObject ToJson()
            {
                var json = new JObject
                {
                    ["id"] = Id,
                    ["name"] = Name,
                    ["webUrl"] = WebUrl,
                    ["size"] = Content?.Length ?? 0,
                    ["parentReference"] = new JObject { ["driveId"] = DriveId, ["id"] = ParentId }
                };
                if (Content == null)
                {
                    json["folder"] = new JObject();
                }
                else
                {
                    json["file"] = new JObject { ["hashes"] = new JObject { ["sha1Hash"] = BitConverter.ToString(SHA1.Create().ComputeHash(Content)).Replace("-", "") } };
                }
                return json;
            }
        }

        private class Session
        {
            public Item Parent;
            public string Name;
            public string ConflictBehavior;
            public readonly MemoryStream Received = new MemoryStream();
        }

        private class Fault : Exception
        {
            public Fault(int status, string code, string message) : base(message)
            {
                Status = status;
                Code = code;
            }

            public int Status { get; }

            public string Code { get; }
        }
    }
}
