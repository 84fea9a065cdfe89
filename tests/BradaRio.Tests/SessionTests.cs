using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace BradaRio.Tests
{
    /// <summary>
    /// The device as the README starts it, in a process of its own (a phone has its own process: the app's
    /// process-wide state stays apart from the other tests), its screen read and its touches typed.
    /// </summary>
    public sealed class Device : IDisposable
    {
        const string Rule = "----------------------------------------";
        readonly Process _process;
        readonly StringBuilder _output = new StringBuilder();
        int _from;

        public Device(string data, string apiUrl)
        {
            // Run on the tests' dependencies: with the API stand-in here, some libraries come from the ASP.NET framework.
            var start = new ProcessStartInfo("dotnet", "exec --runtimeconfig BradaRio.Tests.runtimeconfig.json --depsfile BradaRio.Tests.deps.json AndroidHost.dll")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["BRADARIO_DEVICE_DATA"] = data;
            start.Environment["BRADARIO_LOCAL_API_URL"] = apiUrl;
            start.Environment["BRADARIO_DEMO_ACCESS_URL"] = apiUrl.Replace("bradario.api", "demo-access");
            _process = Process.Start(start);
            _process.OutputDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
            _process.ErrorDataReceived += (_, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
        }

        /// <summary>All the device printed since the last command.</summary>
        public string Since
        {
            get { lock (_output) return _output.ToString(_from, _output.Length - _from); }
        }

        /// <summary>The screen as last printed.</summary>
        public string Screen
        {
            get { lock (_output) return Last(_output.ToString()); }
        }

        public void Send(string line)
        {
            lock (_output) _from = _output.Length;
            _process.StandardInput.WriteLine(line);
        }

        public string Do(string line, string shows, string gone = null)
        {
            Send(line);
            return WaitFor(shows, gone);
        }

        /// <summary>The screen once it shows the text (and not the gone one) and holds still (after 30 s, the screen as it is).</summary>
        public string WaitFor(string text, string gone = null)
        {
            var end = DateTime.UtcNow.AddSeconds(30);
            var still = DateTime.UtcNow;
            string seen = Since;
            while (DateTime.UtcNow < end)
            {
                Thread.Sleep(50);
                string now = Since;
                if (now != seen)
                {
                    (seen, still) = (now, DateTime.UtcNow);
                }
                else if (DateTime.UtcNow - still > TimeSpan.FromMilliseconds(300) && Last(now).Contains(text) && !(gone != null && Last(now).Contains(gone)))
                {
                    break;
                }
            }
            return Last(seen);
        }

        static string Last(string output) => output.Substring(Math.Max(0, output.LastIndexOf(Rule)));

        /// <summary>On the login page: ten quick taps on the logo, then the local server picked.</summary>
        public string PickLocalServer()
        {
            for (int i = 0; i < 10; i++)
            {
                Send("tap bradariologoWhite");
            }
            WaitFor("Are you sure you want to change the server?");
            Do("answer Yes", "DeveloperLocalEmulator");
            return Do("answer DeveloperLocalEmulator", "alternative server");
        }

        /// <summary>From the login page (the local server picked first unless it is): the account's companies.</summary>
        public string SignIn(string account)
        {
            if (!Screen.Contains("alternative server"))
            {
                PickLocalServer();
            }
            Do("tap Login", "Password:");
            Do("type Account " + account, account);
            Do("type Password secret", "Password: secret");
            return Do("tap Sign in", "Greenfield Dairy");
        }

        /// <summary>Greenfield Dairy's home page, from the login page (signed in as the farmer) or a page above it.</summary>
        public string Greenfield()
        {
            if (Screen.Contains("== Login =="))
            {
                SignIn("farmer@bradario.test");
                Do("tap Greenfield Dairy", "Heat alerts\n(", "Loading data");
            }
            for (int i = 0; i < 6 && !Screen.Contains("== Greenfield Dairy =="); i++)
            {
                Do("back", "==");
            }
            return Screen;
        }

        public void Dispose()
        {
            _process.StandardInput.WriteLine("quit");
            if (!_process.WaitForExit(10000))
            {
                _process.Kill(true);
            }
        }
    }

    /// <summary>The API stand-in on a free port and one device with its own data folder.</summary>
    public sealed class SessionFixture : IDisposable
    {
        public readonly string Data = Directory.CreateTempSubdirectory("bradario-session").FullName;
        public readonly string ApiUrl;
        public Device Device;
        readonly Microsoft.AspNetCore.Builder.WebApplication _api;

        public SessionFixture()
        {
            _api = BradaRioApi.Program.Build(new[] { "--BRADARIO_API_PORT=0" });
            _api.StartAsync().Wait();
            ApiUrl = _api.Urls.Single() + "/bradario.api";
            Device = new Device(Data, ApiUrl);
            Device.WaitFor("POST_NOTIFICATIONS");
            Device.Do("answer Allow", "== Login ==");
        }

        public void Dispose()
        {
            Device.Dispose();
            _api.StopAsync().Wait();
        }
    }

    [Collection("Device")]
    public class SessionTests : IClassFixture<SessionFixture>
    {
        const string Warning = "The user you entered belongs to an alternative server";
        const string Heat3 = "Heat alerts\n(3)\n";
        readonly SessionFixture _fixture;

        public SessionTests(SessionFixture fixture)
        {
            _fixture = fixture;
        }

        Device Device => _fixture.Device;

        /// <summary>Back to the login page from wherever the phone is, with the local server picked.</summary>
        string LoginPage()
        {
            var screen = Device.Screen;
            if (screen.Contains("== Company list =="))
            {
                screen = Device.Do("tap Logout", "== Login ==");
            }
            else if (!screen.Contains("== Login =="))
            {
                Device.Do("menu", "Switch company");
                Device.Do("tap Logout", "Are you sure you want to log out?");
                screen = Device.Do("answer Yes", "== Login ==");
            }
            return screen.Contains(Warning) ? screen : Device.PickLocalServer();
        }

        /// <summary>Picks the company: the spinner, the sync, then its home page showing the text.</summary>
        void Home(string company, string shows)
        {
            var screen = Device.Do("tap " + company, shows);
            Assert.Contains("Loading data", Device.Since);
            Assert.Contains($"== {company} ==", screen);
            Assert.Contains(shows, screen);
        }

        /// <summary>The home page of Greenfield Dairy, signed in as the farmer, from wherever the phone is.</summary>
        void HomeOfGreenfield()
        {
            var screen = Device.Screen;
            if (screen.Contains("== Login =="))
            {
                Device.SignIn("farmer@bradario.test");
            }
            else if (!screen.Contains("== Company list ==") && !screen.Contains("== Greenfield Dairy =="))
            {
                Device.Do("menu", "Switch company");
                Device.Do("tap Switch company", "Greenfield Dairy");
            }
            if (!Device.Screen.Contains("== Greenfield Dairy =="))
            {
                Home("Greenfield Dairy", Heat3);
            }
        }

        [Fact]
        public void SignInPickACompanyAndSeeItsLists()
        {
            string login = LoginPage();
            Assert.Contains(Warning, login);

            Device.Do("tap Login", "Password:");
            Assert.Equal(login, Device.Do("answer Cancel", "] (LOGIN)"));

            var companies = Device.SignIn("farmer@bradario.test");
            Assert.Contains("Hilltop Farm", companies);
            Assert.DoesNotContain("Riverside Milchhof", companies);
            Assert.DoesNotContain("Greenfield Dairy", Device.Do("type Search hill", "Hilltop Farm", "Greenfield Dairy"));
            var all = Device.Do("type Search \"\"", "Greenfield Dairy");
            Assert.Contains("Greenfield Dairy", all);
            Assert.Contains("Hilltop Farm", all);

            Home("Greenfield Dairy", Heat3);
        }

        [Fact]
        public void SwitchCompanyShowsTheCompanyList()
        {
            HomeOfGreenfield();
            Device.Do("menu", "Switch company");
            var list = Device.Do("tap Switch company", "Hilltop Farm");
            Assert.Contains("== Company list ==", list);
            Assert.Contains("Greenfield Dairy", list);
            Home("Hilltop Farm", "Heat alerts\n(1)\n");
        }

        [Fact]
        public void LogoutAsksFirst()
        {
            HomeOfGreenfield();
            Device.Do("menu", "Switch company");
            Device.Do("tap Logout", "Are you sure you want to log out?");
            Assert.DoesNotContain("== Login ==", Device.Do("answer No", "Switch company"));
            Device.Do("tap Logout", "Are you sure you want to log out?");
            Assert.Contains("(LOGIN)", Device.Do("answer Yes", "== Login =="));
        }

        [Fact]
        public void RestartGoesStraightToTheStoredCompany()
        {
            HomeOfGreenfield();
            _fixture.Device.Dispose();
            _fixture.Device = new Device(_fixture.Data, _fixture.ApiUrl);
            Assert.Contains("== Greenfield Dairy ==", Device.WaitFor(Heat3));
            Assert.DoesNotContain("== Login ==", Device.Since);

            // Signed in silently: the API answers with the account's companies.
            Device.Do("menu", "Switch company");
            Assert.Contains("Hilltop Farm", Device.Do("tap Switch company", "Hilltop Farm"));
        }
    }
}
