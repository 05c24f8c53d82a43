using Devices;
using MideTec.Cryptography.DES;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalneLio.Tests
{
    /// <summary>
    /// The service started under mono-service, as its users run it, on port 7071 in a folder of its
    /// own, with a controller stand-in on 127.0.0.2, a BSP camera stand-in on 127.0.0.3 and a test
    /// host whose address answers no ping.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        /// <summary>
        /// This address can be reached through jt0 but is set to ignore ICMP echo, so a ping to it
        /// gets no answer.
        /// </summary>
        public const string SilentHost = "10.231.0.2";
        /// <summary>An address of a network that this machine has no route to.</summary>
        public const string UnroutedHost = "10.232.0.2";
        private const string Namespace = "jalnelio-test";
        private readonly string _folder = NewFolder();
        private readonly Process _service;

        public ServiceFixture()
        {
            // Removes a namespace left by an earlier run. Run ignores failures, so this step
            // passes when there is none.
            Run("ip", "netns del " + Namespace);
            Run("ip", "netns add " + Namespace);
            // The veth pair: jt0 stays in the host namespace and jt1 moves into the test
            // namespace.
            Run("ip", "link add jt0 type veth peer name jt1 netns " + Namespace);
            Run("ip", "addr add 10.231.0.1/24 dev jt0");
            Run("ip", "link set jt0 up");
            Run("ip", "netns exec " + Namespace + " ip addr add " + SilentHost + "/24 dev jt1");
            Run("ip", "netns exec " + Namespace + " ip link set jt1 up");
            // Only the namespace stops answering echo requests; the host's own setting stays as it
            // is.
            Run("ip", "netns exec " + Namespace + " sysctl -qw net.ipv4.icmp_echo_ignore_all=1");
            // "replace" succeeds whether or not the route already exists.
            Run("ip", "route replace unreachable 10.232.0.0/24");

            Controller = StartController("127.0.0.2");
            Camera = new CameraStandIn(IPAddress.Parse("127.0.0.3"));
            Camera.Start();
            Directory.CreateDirectory(Path.Combine(_folder, "config"));
            // Tab-separated settings encrypted with Encrypter. They hold host "*", port 7071 and
            // the password "admin" that the admin test logs in with.
            File.WriteAllBytes(Path.Combine(_folder, "config", "service.config"), new Encrypter().Encrypt("*\t7071\t100\t100\tadmin"));
            // Returns only once the site list answers, so the service is up before any test runs.
            _service = StartService(_folder, "http://127.0.0.1:7071/object/");
        }

        public ControllerStandIn Controller { get; }
        public CameraStandIn Camera { get; }
        public string Folder => _folder;

        public static ControllerStandIn StartController(string address)
        {
            var controller = new ControllerStandIn(IPAddress.Parse(address));
            controller.Start();
            return controller;
        }

        public void Dispose()
        {
            // The service is stopped first, so it is no longer polling the controller and camera
            // when they stop.
            StopService(_folder, _service);
            Controller.Stop();
            Camera.Stop();
            Run("ip", "netns del " + Namespace);
            Run("ip", "route del unreachable 10.232.0.0/24");
        }

        public static string NewFolder()
        {
            return Path.Combine(Path.GetTempPath(), "jalnelio-" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Copies the service's build output to the folder and starts it there under mono-service.
        /// </summary>
        public static Process StartService(string folder, string url)
        {
            var output = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Path.Combine(folder, "static"));
            // Copies the DLLs and the service executable from the test's own build output; the
            // service runs from the copy.
            foreach (var file in Directory.GetFiles(output, "*.dll").Concat(new[] { Path.Combine(output, "JalneLio.exe") }))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            File.Copy(Path.Combine(output, "static", "index.html"), Path.Combine(folder, "static", "index.html"));

            // --no-daemon keeps mono-service in the foreground, so this Process tracks it. -l
            // names the lock file that StopService reads the pid from.
            var service = Process.Start(new ProcessStartInfo("mono-service", "--no-daemon -l:service.lock JalneLio.exe") { WorkingDirectory = folder, UseShellExecute = false });
            try
            {
                // Waits for both an OK answer and the lock file, because StopService needs the pid
                // in that file.
                WaitFor(() => Status(url) == HttpStatusCode.OK && File.Exists(Path.Combine(folder, "service.lock")), 30);
            }
            catch (Exception)
            {
                // A service that never came up is killed before the failure is rethrown.
                service.Kill();
                throw;
            }
            return service;
        }

        /// <summary>
        /// Stops the service as its users do, by a kill of the pid in its lock file.
        /// </summary>
        public static bool StopService(string folder, Process service)
        {
            // kill with no signal option sends SIGTERM.
            Run("kill", File.ReadAllText(Path.Combine(folder, "service.lock")).Trim());
            var stopped = service.WaitForExit(20000);
            // After 20 seconds the process is killed outright. The return value tells the caller
            // whether it stopped by itself.
            if (!stopped)
            {
                service.Kill();
            }
            Directory.Delete(folder, true);
            return stopped;
        }

        public static JToken Get(string path, string user = null, string password = null)
        {
            return JToken.Parse(Client(user, password).DownloadString("http://127.0.0.1:7071/" + path));
        }

        public static JToken Post(string path, object body, string user = null, string password = null)
        {
            // A string body is sent as it stands, so tests can post text that is not JSON.
            // Anything else is serialized with the property names written in the anonymous object.
            var json = body is string ? (string)body : JObject.FromObject(body).ToString();
            return JToken.Parse(Client(user, password).UploadString("http://127.0.0.1:7071/" + path, json));
        }

        public static HttpStatusCode Status(string url, string user = null, string password = null)
        {
            try
            {
                Client(user, password).DownloadString(url);
                return HttpStatusCode.OK;
            }
            catch (WebException e)
            {
                // 0 means no HTTP answer at all, such as a refused connection.
                return e.Response == null ? 0 : ((HttpWebResponse)e.Response).StatusCode;
            }
        }

        /// <summary>Creates a site and returns its id.</summary>
        public static int CreateSite(string name)
        {
            Assert.True((bool)Post("object/create/", new { name })["isSuccess"]);
            // The create reply is checked only for success. The id comes from listing all sites
            // and taking the last one with this name.
            return (int)((JArray)Get("object/")).Last(site => (string)site["name"] == name)["id"];
        }

        /// <summary>Creates a complex of the site and returns its id.</summary>
        public static int CreateComplex(int siteId, string name, int modelId, string cameraIp, string controllerIp = null)
        {
            var reply = Post("complex/create/", new { objectParentId = siteId, name, modelId, cameraIp, controllerIp });
            Assert.True((bool)reply["isSuccess"], reply.ToString());
            return (int)((JArray)Get("complex/")).Last(complex => (string)complex["name"] == name)["id"];
        }

        public static void WaitFor(Func<bool> condition, int seconds = 40)
        {
            var stopwatch = Stopwatch.StartNew();
            // The condition is checked before the first sleep, so one that is already true returns
            // at once. Once the limit passes, the assertion fails the test.
            while (!condition())
            {
                Assert.True(stopwatch.Elapsed.TotalSeconds < seconds, "timed out");
                Thread.Sleep(200);
            }
        }

        public static string Run(string file, string arguments, string directory = null)
        {
            var start = new ProcessStartInfo(file, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
                WorkingDirectory = directory ?? AppDomain.CurrentDomain.BaseDirectory
            };
            start.EnvironmentVariables["LANG"] = "C.UTF-8";
            using (var process = Process.Start(start))
            {
                // Standard output is read to the end before WaitForExit. The exit code is not
                // checked, so a failing command does not stop the caller.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        private static WebClient Client(string user, string password)
        {
            var client = new WebClient { Encoding = Encoding.UTF8 };
            if (user != null)
            {
                // The header is set up front, so the credentials go with the first request instead
                // of only after a 401 challenge.
                client.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            }
            return client;
        }
    }

    /// <summary>
    /// xUnit creates one ServiceFixture for all classes in the Service collection and disposes it
    /// after the last one. With parallelization disabled, the tests run one at a time against the
    /// same service, port and namespace.
    /// </summary>
    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
