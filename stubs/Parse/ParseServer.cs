// Stands in for the Parse REST endpoint that ParseHelper calls: classes/LoadError on 127.0.0.1, kept as JSON files.
// As Parse does, it honours X-HTTP-Method-Override on a POST only.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace Parse
{
    public static class ParseServer
    {
        const string ClassPath = "/1/classes/LoadError";
        static readonly object gate = new object();
        static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static HttpListener listener;
        static string store;

        // Serves on a free port; records go to dataDir/parse/LoadError/<objectId>.json. Replaces a running server.
        public static string Start(string dataDir)
        {
            Stop();
            lock (gate) store = Path.Combine(dataDir, "parse", "LoadError");
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string address = "http://127.0.0.1:" + port + "/";
            listener = new HttpListener();
            listener.Prefixes.Add(address);
            listener.Start();
            HttpListener serving = listener;
            new Thread(() => Serve(serving)) { IsBackground = true, Name = "Parse" }.Start();
            return address;
        }

        public static void Stop()
        {
            if (listener == null) return;
            listener.Close();
            listener = null;
        }

        // Operator side: marks a record solved, with the data to restore. False when there is no such record.
        public static bool Solve(string objectId, string data)
        {
            lock (gate)
            {
                JsonObject record = Read(objectId);
                if (record == null) return false;
                record["isSolved"] = true;
                record["data"] = data;
                record["updatedAt"] = Now();
                Write(objectId, record);
                return true;
            }
        }

        static void Serve(HttpListener serving)
        {
            while (serving.IsListening)
            {
                HttpListenerContext context;
                try { context = serving.GetContext(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception e) { Reply(context.Response, 500, Error(1, e.Message)); }
            }
        }

        static void Answer(HttpListenerContext context)
        {
            // No application id or REST key header is checked, while Parse refuses requests that
            // lack valid keys.
            HttpListenerRequest request = context.Request;
            string method = request.HttpMethod == "POST" ? request.Headers["X-HTTP-Method-Override"] ?? "POST" : request.HttpMethod;
            string path = request.Url.AbsolutePath.TrimEnd('/');
            string id = path.StartsWith(ClassPath + "/") ? path.Substring(ClassPath.Length + 1) : null;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();

            lock (gate)
            {
                // Only three requests are handled: create (POST to the class), fetch (GET of one
                // object) and delete of one object. An update by PUT or a query on the whole
                // class, both of which Parse serves, gets 400 here.
                if (path == ClassPath && method == "POST")
                {
                    JsonObject record = JsonNode.Parse(body).AsObject();
                    string objectId = NextId();
                    string now = Now();
                    record["objectId"] = objectId;
                    record["createdAt"] = now;
                    record["updatedAt"] = now;
                    Write(objectId, record);
                    Reply(context.Response, 201, new JsonObject { ["objectId"] = objectId, ["createdAt"] = now });
                }
                else if (id != null && Read(id) == null)
                    Reply(context.Response, 404, Error(101, "object not found for " + method.ToLowerInvariant()));
                else if (id != null && method == "GET")
                    Reply(context.Response, 200, Read(id));
                else if (id != null && method == "DELETE")
                {
                    File.Delete(FileOf(id));
                    Reply(context.Response, 200, new JsonObject());
                }
                else
                    Reply(context.Response, 400, Error(107, "unsupported request: " + method + " " + path));
            }
        }

        static string NextId()
        {
            Directory.CreateDirectory(store);
            // Parse gives each object a random ten-character alphanumeric objectId. Here the id is
            // the lowest unused number, padded to ten digits, so the first record is 0000000001
            // and the id of a deleted record is reused.
            int n = 1;
            while (File.Exists(FileOf(n.ToString("D10")))) n++;
            return n.ToString("D10");
        }

        static string Now()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
        }

        static string FileOf(string objectId)
        {
            return Path.Combine(store, objectId + ".json");
        }

        static JsonObject Read(string objectId)
        {
            if (store == null || objectId.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !File.Exists(FileOf(objectId))) return null;
            return JsonNode.Parse(File.ReadAllText(FileOf(objectId))).AsObject();
        }

        static void Write(string objectId, JsonObject record)
        {
            Directory.CreateDirectory(store);
            File.WriteAllText(FileOf(objectId), record.ToJsonString(Plain));
        }

        static JsonObject Error(int code, string message)
        {
            return new JsonObject { ["code"] = code, ["error"] = message };
        }

        static void Reply(HttpListenerResponse response, int status, JsonObject answer)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJsonString(Plain));
            response.StatusCode = status;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
