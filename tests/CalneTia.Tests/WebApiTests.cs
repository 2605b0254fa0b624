/*
 * Drives the settings client's web calls against a local HTTP server on a fixed port, covering
 * login, the place list, logout, starting the uninstaller, error reporting and the values every
 * request carries. xUnit builds a new instance for each test, so the constructor sets the client
 * id back to 101 before every test. The last test uses its own HttpListener on the next port to
 * record the raw requests that ApiWebClientEx sends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CalneTia.Network;
using CalneTia.Printer;
using CalneTia.Settings;
using CalneTia.UI.Windows.Setting;
using Microsoft.Win32;
using Newtonsoft.Json;
using Xunit;

namespace CalneTia.Tests
{
    /// <summary>The web API through SettingModel and ApiWebClientEx, against the API stand-in (P2, P3, P8, L3, L4).</summary>
    public class WebApiTests
    {
        /// <summary>
        /// Used only by the direct ApiWebClientEx and WebClient calls below; SettingModel is never
        /// given this address.
        /// </summary>
        private const string Api = "http://127.0.0.1:8390/";
        private readonly SettingModel model = new SettingModel();

        public WebApiTests()
        {
            Machine.Init();
            // Reset for each test because P3 switches it to 102, while L3 and L4 expect 101 in the
            // error log and in cookies and parameters.
            ClientSettings.Default.ClientID = "101";
        }

        [Fact]
        public async Task P2_Login_succeeds_and_a_wrong_password_shows_the_servers_message()
        {
            // The wrong password comes first, so no token exists yet; LoginAsync returns the
            // server's text on failure and "success" when it succeeds.
            Assert.Equal("아이디 또는 비밀번호가 올바르지 않습니다.", await model.LoginAsync("manager", "wrong"));
            Assert.Equal("success", await model.LoginAsync("manager", "manager1234"));
        }

        [Fact]
        public async Task P3_Places_need_a_login_and_a_place_gives_its_printers_and_banner()
        {
            string message;
            // Without a login the list is empty and the reason comes back through message.
            Assert.Empty(model.GetClientList(out message));
            Assert.Equal("로그인이 필요합니다.", message);

            // With a token GetClientList (and GetInstallablePrinterList) builds SettingViewModel's
            // nested types through dynamic calls, which load SettingViewModel and so WPF, absent
            // under Mono: their requests are made here as they make them.
            var client = new ApiWebClientEx(Api);
            // The token is read from response.auth_token. L4 shows that an auth_token entry
            // travels in the X-AuthToken header.
            var login = client.ExecutePost("client6/api/settings/login/", new Dictionary<string, string> { { "username", "manager" }, { "password", "manager1234" } });
            var places = client.ExecuteGet("client6/api/settings/print_client/", new Dictionary<string, string> { { "auth_token", (string)login.response.auth_token } });
            // Places come back in order, 101 then 102, and the second one carries a building name.
            Assert.Equal(new[] { 101, 102 }, ((IEnumerable<dynamic>)places.response.print_client_list).Select(p => (int)p.id));
            Assert.Equal("도서관", (string)places.response.print_client_list[1].bldg);

            // Platform 64 gives the x64 list, as the Inf path checked below shows.
            var list = client.ExecutePost("client6/driver/list/", new Dictionary<string, string> { { "platform", "64" } });
            // printer_list is turned back into JSON text so that Json.NET can map it onto
            // InstallablePrinter.
            string json = Convert.ToString(list.response.printer_list);
            var printers = JsonConvert.DeserializeObject<List<SettingViewModel.InstallablePrinter>>(json);
            Assert.Equal(new[] { "Lab Color", "Lab Mono" }, printers.Select(p => p.Name));
            Assert.Equal("x64/colorlaser.inf", printers[0].Inf);
            // CheckItasa depends on the current ClientID: false for place 101 and true once the id
            // is 102.
            Assert.False(await model.CheckItasa());
            ClientSettings.Default.ClientID = "102";
            Assert.True(await model.CheckItasa());
        }

        [Fact]
        public async Task Logout_ends_the_token_and_needs_a_login()
        {
            string message;
            // Logging out without a token fails and returns the server's message.
            Assert.False(model.Logout(out message));
            Assert.Equal("잘못된 접근입니다.", message);

            await model.LoginAsync("lab", "lab1234");
            // After a successful logout the token is gone, so the place list again asks for a
            // login.
            Assert.True(model.Logout(out message));
            Assert.Empty(model.GetClientList(out message));
            Assert.Equal("로그인이 필요합니다.", message);
        }

        [Fact]
        public async Task P8_The_uninstaller_is_fetched_and_started_with_the_token()
        {
            string log = Path.Combine(Path.GetTempPath(), "Add2Uninstall.log");
            // The log is deleted first so that the wait below cannot pass on a file left by an
            // earlier run.
            File.Delete(log);
            await model.LoginAsync("manager", "manager1234");
            model.RunUninstaller();
            // RunUninstaller returns before the started program writes its log, so the test waits
            // until the file appears.
            Machine.Until(() => File.Exists(log));
            Assert.Matches("token=[0-9a-f]{32}", File.ReadAllText(log));
        }

        [Fact]
        public void L3_Reports_reach_the_error_log()
        {
            // A stored printer whose driver model is not registered makes RestoreDrivers report an
            // InvalidOperationException.
            using (var stored = Registry.LocalMachine.CreateSubKey(PrinterManagement.STORED_PRINTERS + @"\Unknown Model Printer"))
                stored.SetValue("DriverName", "No Such Model");
            try
            {
                DriverManagement.RestoreDrivers();
                PrinterDriver.AddPort("IP_127.0.0.1");
                // Reports reach the server after the calls return, so the error log is polled
                // until it holds the message, the client id and the AddPort stack frame.
                Machine.Until(() =>
                {
                    string errors = new WebClient().DownloadString(Api + "errorlog/");
                    return errors.Contains("RestoreDrivers | System.InvalidOperationException: No Such Model 모델이 등록되지 않음")
                        && errors.Contains("ClientID = 101") && errors.Contains("at CalneTia.Printer.PrinterDriver.AddPort");
                });
            }
            finally
            {
                // Runs even when the wait fails, so the fake printer entry does not affect later
                // runs.
                Registry.LocalMachine.DeleteSubKeyTree(PrinterManagement.STORED_PRINTERS + @"\Unknown Model Printer");
            }
        }

        [Fact]
        public async Task L4_Requests_carry_the_client_id_version_cookie_and_token()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:8391/");
            listener.Start();
            var seen = new List<string>();
            var serve = Task.Run(() =>
            {
                // Exactly two requests are served, the GET and then the POST, and each is answered
                // with its loop index as the response.
                for (int i = 0; i < 2; i++)
                {
                    var context = listener.GetContext();
                    var request = context.Request;
                    seen.Add(request.HttpMethod + " " + request.Url.PathAndQuery + " " + new StreamReader(request.InputStream).ReadToEnd()
                        + " | " + request.Headers["Cookie"] + " | " + request.Headers["X-AuthToken"]);
                    var body = System.Text.Encoding.UTF8.GetBytes("{\"status\":\"success\",\"response\":" + i + "}");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            var client = new ApiWebClientEx("http://127.0.0.1:8391/");
            string version = Utility.GetVersion();

            // T1 and T2 differ so that each recorded header can be matched to its own call.
            var got = client.ExecuteGet("get/", new Dictionary<string, string> { { "auth_token", "T1" } });
            var posted = await client.ExecutePostAsync("post/", new Dictionary<string, string> { { "a", "1" }, { "auth_token", "T2" } });
            await serve;
            listener.Stop();

            Assert.Equal(0, (int)got.response);
            Assert.Equal("success", (string)posted.status);
            // The token travels only in its header, never in the query string or the body.
            Assert.Equal("GET /get/?cid=101&version=" + version + "  | a2ppcid=101; a2ppcversion=" + version + " | T1", seen[0]);
            // The POST puts its own fields, print_client_id and version into the form body and
            // leaves the query empty.
            Assert.Equal("POST /post/ a=1&print_client_id=101&version=" + version + " | a2ppcid=101; a2ppcversion=" + version + " | T2", seen[1]);
        }
    }
}
