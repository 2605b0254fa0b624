// Stand-in for the product's web API server, written from CalneTia's callers: its own data file
// (data.json: users, places, printers, driver models), login tokens, driver zips built on request
// and an error log. Replies are {"status":"success","response":...} or
// {"status":"fail","response":"<message>"}. Usage: mono ApiServer.exe [prefix] [error log file].
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Ionic.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

static class Program
{
    static JObject data;
    static string errorLogPath;
    static readonly Dictionary<string, string> tokens = new Dictionary<string, string>();

    static void Main(string[] args)
    {
        string here = AppDomain.CurrentDomain.BaseDirectory;
        string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8390/";
        errorLogPath = args.Length > 1 ? args[1] : Path.Combine(here, "errorlog.txt");
        data = JObject.Parse(File.ReadAllText(Path.Combine(here, "data.json")));

        var listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        Console.WriteLine("API stand-in listening on " + prefix);
        while (true)
        {
            var context = listener.GetContext();
            try { Handle(context); }
            catch (Exception e) { Reply(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); }
        }
    }

    static void Handle(HttpListenerContext context)
    {
        var request = context.Request;
        string path = request.Url.AbsolutePath.Trim('/');
        var form = Form(request);
        string baseUrl = request.Url.GetLeftPart(UriPartial.Authority) + "/";
        string token = request.Headers["X-AuthToken"] ?? form["auth_token"];

        switch (path)
        {
            case "client/api/config/pc":
                var pc = Place(form["client_id"]);
                Reply(context, 200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(pc == null
                    ? "등록되지 않은 클라이언트 ID입니다. (" + form["client_id"] + ")"
                    : string.Format("{0} {1} {2} {3}\n관리자: {4}", pc["univ"], pc["bldg"], pc["room"], pc["name"], pc["manager_name"])));
                return;
            case "client6/driver/list":
                pc = Place(form["print_client_id"]);
                if (pc == null) { Fail(context, "등록되지 않은 PC입니다."); return; }
                Success(context, new JObject { ["printer_list"] = new JArray(pc["printers"].Select(name => PrinterEntry((string)name, baseUrl))) });
                return;
            case "client6/api/info":
                pc = Place(form["print_client_id"]);
                if (pc == null) { Fail(context, "등록되지 않은 PC입니다."); return; }
                Success(context, new JObject { ["iprint_banner"] = pc["banner"] });
                return;
            case "client6/api/settings/login":
                var user = data["users"].FirstOrDefault(u => (string)u["username"] == form["username"] && (string)u["password"] == form["password"]);
                if (user == null) { Fail(context, "아이디 또는 비밀번호가 올바르지 않습니다."); return; }
                string newToken = Guid.NewGuid().ToString("N");
                lock (tokens) tokens[newToken] = (string)user["username"];
                Success(context, new JObject { ["auth_token"] = newToken });
                return;
            case "client6/api/settings/logout":
                bool known;
                lock (tokens) known = token != null && tokens.Remove(token);
                if (known) Success(context, "로그아웃되었습니다."); else Fail(context, "잘못된 토큰입니다.");
                return;
            case "client6/api/settings/print_client":
                string username = null;
                lock (tokens) if (token != null) tokens.TryGetValue(token, out username);
                if (username == null) { Fail(context, "로그인이 필요합니다."); return; }
                var places = data["users"].First(u => (string)u["username"] == username)["places"].Select(id => Place((string)id));
                Success(context, new JObject { ["print_client_list"] = new JArray(places.Select(p => new JObject {
                    ["id"] = p["id"], ["manager_name"] = p["manager_name"], ["univ"] = p["univ"],
                    ["bldg"] = p["bldg"], ["room"] = p["room"], ["name"] = p["name"] })) });
                return;
            case "client6/api/settings/driver/info":
                var driver = Driver(form["model_name"]);
                if (driver == null) { Fail(context, "등록되지 않은 모델입니다."); return; }
                Success(context, new JObject { ["driver_url"] = baseUrl + "drivers/" + driver["package"] + ".zip",
                    ["driver_name"] = driver["package"], ["inf"] = driver["inf"], ["model_name"] = driver["model"] });
                return;
            case "clientuninstaller":
                Zip(context, zip => zip.AddFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Add2Uninstall.exe"), ""));
                return;
            case "errorlog":
                if (request.HttpMethod == "POST")
                {
                    File.AppendAllText(errorLogPath, string.Format("{0:s} [{1}] {2}{3}", DateTime.Now, form["info"], form["text"], Environment.NewLine));
                    Success(context, "recorded");
                }
                else
                    Reply(context, 200, "text/plain; charset=utf-8", File.Exists(errorLogPath) ? File.ReadAllBytes(errorLogPath) : new byte[0]);
                return;
        }

        if (path.StartsWith("drivers/") && path.EndsWith(".zip"))
        {
            var driver = data["drivers"].FirstOrDefault(d => "drivers/" + d["package"] + ".zip" == path);
            if (driver != null)
            {
                // The .inf lists its model, as printui checks when it installs from it.
                string inf = string.Format("[Version]\r\nSignature=\"$Windows NT$\"\r\nClass=Printer\r\n\r\n[Manufacturer]\r\n\"Stand-in\"=Models,NTamd64\r\n\r\n[Models.NTamd64]\r\n\"{0}\"={1}\r\n", driver["model"], driver["package"]);
                Zip(context, zip => zip.AddEntry((string)driver["inf"], Encoding.UTF8.GetBytes(inf)));
                return;
            }
        }
        Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
    }

    static JToken Place(string id)
    {
        return data["places"].FirstOrDefault(p => (string)p["id"] == id);
    }

    static JToken Driver(string model)
    {
        return data["drivers"].FirstOrDefault(d => (string)d["model"] == model);
    }

    static JObject PrinterEntry(string name, string baseUrl)
    {
        var printer = data["printers"].First(p => (string)p["printer_name"] == name);
        var driver = Driver((string)printer["model"]);
        return new JObject {
            ["printer_name"] = name, ["driver_url"] = baseUrl + "drivers/" + driver["package"] + ".zip",
            ["driver_model"] = driver["model"], ["driver_port"] = printer["port"], ["driver_inf"] = driver["inf"] };
    }

    /// <summary>The query string and, for a form post, its body.</summary>
    static NameValueCollection Form(HttpListenerRequest request)
    {
        var form = HttpUtility.ParseQueryString(request.Url.Query);
        if (request.HasEntityBody)
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                form.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
        return form;
    }

    static void Zip(HttpListenerContext context, Action<ZipFile> fill)
    {
        using (var zip = new ZipFile())
        using (var stream = new MemoryStream())
        {
            fill(zip);
            zip.Save(stream);
            Reply(context, 200, "application/zip", stream.ToArray());
        }
    }

    static void Success(HttpListenerContext context, JToken response)
    {
        Json(context, new JObject { ["status"] = "success", ["response"] = response });
    }

    static void Fail(HttpListenerContext context, string message)
    {
        Json(context, new JObject { ["status"] = "fail", ["response"] = message });
    }

    static void Json(HttpListenerContext context, JObject body)
    {
        Reply(context, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(body.ToString(Formatting.None)));
    }

    static void Reply(HttpListenerContext context, int status, string type, byte[] body)
    {
        context.Response.StatusCode = status;
        context.Response.ContentType = type;
        context.Response.ContentLength64 = body.Length;
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }
}
