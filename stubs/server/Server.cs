// Stand-in for the game's server: answers the game's requests on 127.0.0.1 from the files of a data
// folder: the version check, body-type and body lists (POST, form-encoded), the asset manifest and
// asset files, and the character package files.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public class Server
{
    public const int DEFAULT_PORT = 8765;

    private HttpListener mListener;
    private string mDataFolder;

    /// <summary>
    /// Listens on http://127.0.0.1:port/ and answers from dataFolder until Stop.
    /// </summary>
    public void Start(int port, string dataFolder)
    {
        mDataFolder = Path.GetFullPath(dataFolder);
        mListener = new HttpListener();
        mListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        mListener.Start();
        Task.Run(Listen);
    }

    public void Stop()
    {
        mListener.Close();
    }

    private async Task Listen()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = await mListener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            _ = Task.Run(() => Answer(context));
        }
    }

    private void Answer(HttpListenerContext context)
    {
        HttpListenerResponse response = context.Response;
        try
        {
            Reply reply = Route(context.Request);
            response.StatusCode = reply.status;
            response.ContentType = reply.contentType;
            response.ContentLength64 = reply.body.Length;
            response.OutputStream.Write(reply.body, 0, reply.body.Length);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("server: " + e.Message);
            response.StatusCode = 500;
        }
        finally
        {
            response.Close();
        }
    }

    private Reply Route(HttpListenerRequest request)
    {
        string path = request.Url.AbsolutePath;
        if (request.HttpMethod == "POST" && path.StartsWith("/api/"))
        {
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            return Api(path.Substring("/api/".Length), HttpUtility.ParseQueryString(body));
        }
        if (request.HttpMethod == "GET" && (path.StartsWith("/assets/") || path.StartsWith("/packages/")))
        {
            return FileReply(Uri.UnescapeDataString(path.Substring(1)));
        }
        return Error(404);
    }

    private Reply Api(string endpoint, NameValueCollection form)
    {
        switch (endpoint)
        {
            case "version_check":
                // is_change is "1" when the posted version is not the server's current one.
                string current = File.ReadAllText(DataPath("res_version.txt")).Trim();
                string posted = form["res_version"];
                if (posted == null)
                {
                    return Error(400);
                }
                string json = "{\"is_change\":\"" + (posted == current ? "0" : "1") + "\",\"res_version\":\"" + current + "\"}";
                return new Reply(200, "application/json", Encoding.UTF8.GetBytes(json));
            case "body_type_list":
                string sex = form["sex"];
                return sex == "0" || sex == "1" ? FileReply("body_type_" + sex + ".json") : Error(400);
            case "body_list":
                string type = form["type"];
                return type != null && Regex.IsMatch(type, "^[a-z]+$") && File.Exists(DataPath("body_list_" + type + ".json"))
                    ? FileReply("body_list_" + type + ".json") : Error(400);
            default:
                return Error(404);
        }
    }

    /// <summary>
    /// A file of the data folder; 404 when it is missing or outside the folder.
    /// </summary>
    private Reply FileReply(string relativePath)
    {
        string path = DataPath(relativePath);
        if (!path.StartsWith(mDataFolder + Path.DirectorySeparatorChar) || !File.Exists(path))
        {
            return Error(404);
        }
        string contentType = path.EndsWith(".json") ? "application/json" : "application/octet-stream";
        return new Reply(200, contentType, File.ReadAllBytes(path));
    }

    private string DataPath(string relativePath)
    {
        return Path.GetFullPath(Path.Combine(mDataFolder, relativePath));
    }

    private static Reply Error(int status)
    {
        return new Reply(status, "text/plain", Encoding.UTF8.GetBytes(status == 404 ? "Not Found" : "Bad Request"));
    }

    private class Reply
    {
        public int status;
        public string contentType;
        public byte[] body;

        public Reply(int status, string contentType, byte[] body)
        {
            this.status = status;
            this.contentType = contentType;
            this.body = body;
        }
    }

    /// <summary>
    /// Serves the data folder beside the program on the port of `--port N`, else of the
    /// environment variable JALNETRO_SERVER_PORT, else 8765, until it is stopped or its standard
    /// input, when a pipe or a terminal, closes.
    /// </summary>
    public static void Main(string[] args)
    {
        int port = DEFAULT_PORT;
        string setting = Environment.GetEnvironmentVariable("JALNETRO_SERVER_PORT");
        int index = Array.IndexOf(args, "--port");
        if (index >= 0 && index + 1 < args.Length)
        {
            setting = args[index + 1];
        }
        if (!string.IsNullOrEmpty(setting))
        {
            port = int.Parse(setting);
        }

        Server server = new Server();
        server.Start(port, Path.Combine(AppContext.BaseDirectory, "data"));
        Console.WriteLine("server: listening on http://127.0.0.1:" + port + "/");

        ManualResetEvent stop = new ManualResetEvent(false);
        Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
        string stdin = new FileInfo("/proc/self/fd/0").LinkTarget ?? string.Empty;
        if (stdin.StartsWith("pipe:") || stdin.StartsWith("/dev/pts/") || stdin.StartsWith("/dev/tty"))
        {
            new Thread(() => { while (Console.In.ReadLine() != null) { } stop.Set(); }) { IsBackground = true }.Start();
        }
        stop.WaitOne();
        server.Stop();
    }
}
