/*
 * Drives the running service through its HTTP API. The tests cover sites, complexes, camera
 * reload, controller network settings, camera commands, polled states, the event log, the
 * analytics report, the admin pages and static files. All tests share one service and one
 * controller and camera through ServiceFixture. The tests that need data create their own site
 * with unique names, read shared device counters before acting, and check only the change.
 * Removing a site also removes its complexes. Tests that change a controller's replies start their
 * own controller on a separate loopback address and stop it in finally.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net;
using Xunit;
using static JalneLio.Tests.ServiceFixture;

namespace JalneLio.Tests
{
    /// <summary>
    /// One test a job of the running service, through its HTTP API on port 7071.
    /// </summary>
    [Collection("Service")]
    public class ServiceTests
    {
        /// <summary>
        /// The date in the yyyy-MM-dd form the log queries take, fixed once per test run.
        /// </summary>
        private static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");
        private readonly ServiceFixture _fixture;

        public ServiceTests(ServiceFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void Sites_are_created_listed_updated_and_removed_with_their_complexes()
        {
            var first = CreateSite("Sites A");
            var second = CreateSite("Sites B");
            var complex = CreateComplex(second, "Sites B camera", 2, "127.0.0.3");

            var names = ((JArray)Get("object/")).Select(site => (string)site["name"]).ToList();
            Assert.Contains("Sites A", names);
            Assert.Contains("Sites B", names);
            Assert.Equal("Sites A", (string)Get("object/?id=" + first)["name"]);

            Assert.True((bool)Post("object/update/", new { id = first, name = "Sites A2" })["isSuccess"]);
            Assert.Equal("Sites A2", (string)Get("object/?id=" + first)["name"]);
            // An empty name is refused with isSuccess false and a list of errors.
            var empty = Post("object/create/", new { name = "" });
            Assert.False((bool)empty["isSuccess"]);
            Assert.Equal("Имя не может быть пустым.", (string)empty["errors"][0]);

            Assert.True((bool)Get("object/remove/?id=" + second)["isSuccess"]);
            // Removing the site also removed its complex, so a query for it returns JSON null.
            Assert.Equal(JTokenType.Null, Get("complex/?id=" + complex).Type);
            // Removing the same site a second time reports failure.
            Assert.False((bool)Get("object/remove/?id=" + second)["isSuccess"]);
            // Cleanup; the reply is not checked.
            Get("object/remove/?id=" + first);
        }

        [Fact]
        public void Complexes_of_both_models_are_created_read_updated_and_removed()
        {
            var site = CreateSite("Complexes");
            var synenor = CreateComplex(site, "Complexes 1", 1, "127.0.0.3", "127.0.0.2");
            var bsp = CreateComplex(site, "Complexes 2", 2, "127.0.0.3");

            // Model 1 takes its network settings from its controller.
            var stored = Get("complex/?id=" + synenor);
            // The request sent no mask or gateway, so these values come from the controller at
            // 127.0.0.2.
            Assert.Equal("255.0.0.0", (string)stored["controllerNetMask"]);
            Assert.Equal("127.0.0.1", (string)stored["controllerGateway"]);
            Assert.Equal(2, (int)Get("complex/?id=" + bsp)["modelId"]);
            Assert.Equal(2, ((JArray)Get("complex/")).Count(complex => (int)complex["objectParentId"] == site));
            // The model list holds exactly ids 1 and 2, in that order.
            Assert.Equal(new[] { 1, 2 }, ((JArray)Get("complex/models/")).Select(model => (int)model["id"]));

            var update = Post("complex/update/", new { id = bsp, name = "Complexes 2b", cameraIp = "127.0.0.4", modelId = 2 });
            Assert.True((bool)update["isSuccess"]);
            Assert.Equal("127.0.0.4", (string)Get("complex/?id=" + bsp)["cameraIp"]);
            // Switching an existing model 2 complex to model 1 is refused.
            var wrongModel = Post("complex/update/", new { id = bsp, name = "x", cameraIp = "127.0.0.3", controllerIp = "127.0.0.2", modelId = 1 });
            Assert.False((bool)wrongModel["isSuccess"]);
            // 300 is out of range for an IPv4 octet, so the camera address is rejected.
            var noCamera = Post("complex/create/", new { objectParentId = site, name = "x", modelId = 2, cameraIp = "300.1.1.1" });
            Assert.Contains("IP адрес видеокамеры имеет неверный формат.", noCamera["errors"].Values<string>());

            // A controller reply that is not JSON leaves the network settings unknown.
            var garbled = StartController("127.0.0.9");
            garbled.NetConfig = "not json";
            var unparsed = CreateComplex(site, "Complexes 3", 1, "127.0.0.3", "127.0.0.9");
            // The check below runs after this controller is gone, and the stored mask is still
            // empty.
            garbled.Stop();
            Assert.Equal("", (string)Get("complex/?id=" + unparsed)["controllerNetMask"]);

            Assert.True((bool)Get("complex/remove/?id=" + bsp)["isSuccess"]);
            Assert.Equal(JTokenType.Null, Get("complex/?id=" + bsp).Type);
            Get("object/remove/?id=" + site);
        }

        [Fact]
        public void Camera_reload_goes_to_the_controller_for_model_1_and_to_the_camera_for_model_2()
        {
            var site = CreateSite("Reload");
            var synenor = CreateComplex(site, "Reload 1", 1, "127.0.0.3", "127.0.0.2");
            var bsp = CreateComplex(site, "Reload 2", 2, "127.0.0.3");
            // The fixture's controller and camera are shared, so the counters are read first and
            // only the increase by one is checked.
            var reloads = _fixture.Controller.CameraReloads;
            var reboots = _fixture.Camera.Reboots;

            // Model 1's reload goes through its controller, and model 2's goes straight to the
            // camera.
            Assert.True((bool)Get("complex/cameraReload/?id=" + synenor)["isSuccess"]);
            Assert.True((bool)Get("complex/cameraReload/?id=" + bsp)["isSuccess"]);
            Assert.Equal(reloads + 1, _fixture.Controller.CameraReloads);
            Assert.Equal(reboots + 1, _fixture.Camera.Reboots);
            // No complex has id 0, so the reload fails.
            Assert.False((bool)Get("complex/cameraReload/?id=0")["isSuccess"]);
            Get("object/remove/?id=" + site);
        }

        [Fact]
        public void Controller_network_settings_are_sent_only_to_an_address_that_answers_no_ping()
        {
            // Uses a controller of its own, because this test changes its address.
            var controller = StartController("127.0.0.6");
            var site = CreateSite("NetParams");
            var complex = CreateComplex(site, "NetParams 1", 1, "127.0.0.3", "127.0.0.6");
            try
            {
                var taken = Post("complex/setNetParams/", new { id = complex, ip = "127.0.0.3", mask = "255.0.0.0", gateway = "127.0.0.1" });
                Assert.Equal("Устанавливаемый IP-адрес уже занят другим устройством.", (string)taken["errors"][0]);
                var broadcast = Post("complex/setNetParams/", new { id = complex, ip = "10.231.0.255", mask = "255.255.255.0", gateway = "10.231.0.1" });
                Assert.Equal("IP адрес контроллера не может быть Broadcast адресом.", (string)broadcast["errors"][0]);
                // The controller's current address answers ping but is still accepted, with only
                // the mask changed.
                var sameAddress = Post("complex/setNetParams/", new { id = complex, ip = "127.0.0.6", mask = "255.255.0.0", gateway = "127.0.0.1" });
                Assert.True((bool)sameAddress["isSuccess"], sameAddress.ToString());
                // The new settings reach the controller some time after the reply, so the test
                // waits for them.
                WaitFor(() => controller.NetMask == "255.255.0.0");

                // An address that no route reaches answers no ping either.
                var second = CreateComplex(site, "NetParams 2", 1, "127.0.0.3", "127.0.0.6");
                var unrouted = Post("complex/setNetParams/", new { id = second, ip = UnroutedHost, mask = "255.255.255.0", gateway = "10.232.0.1" });
                Assert.True((bool)unrouted["isSuccess"], unrouted.ToString());

                var reply = Post("complex/setNetParams/", new { id = complex, ip = SilentHost, mask = "255.255.255.0", gateway = "10.231.0.1" });
                Assert.True((bool)reply["isSuccess"], reply.ToString());
                // The stored complex moves to the new address at once.
                Assert.Equal(SilentHost, (string)Get("complex/?id=" + complex)["controllerIp"]);
                WaitFor(() => controller.Ip == SilentHost && controller.NetMask == "255.255.255.0" && controller.Gateway == "10.231.0.1");
            }
            finally
            {
                // Cleanup runs even when an assertion fails.
                Get("object/remove/?id=" + site);
                controller.Stop();
            }
        }

        [Fact]
        public void BSP_commands_reach_the_camera_and_are_refused_for_model_1()
        {
            var site = CreateSite("BSP");
            var bsp = CreateComplex(site, "BSP 2", 2, "127.0.0.3");
            var synenor = CreateComplex(site, "BSP 1", 1, "127.0.0.3", "127.0.0.2");
            // The wipe counter is shared, so it is read before the command.
            var wipes = _fixture.Camera.Wipes;

            Assert.True((bool)Get("complex/screenWiper/?id=" + bsp)["isSuccess"]);
            Assert.Equal(wipes + 1, _fixture.Camera.Wipes);
            // switchLight and switchCameraMode take their arguments in the JSON body.
            Assert.True((bool)Post("complex/switchLight/", new { id = bsp, lightOn = true })["isSuccess"]);
            Assert.True(_fixture.Camera.Light);
            Assert.True((bool)Post("complex/switchLight/", new { id = bsp, lightOn = false })["isSuccess"]);
            Assert.False(_fixture.Camera.Light);
            Assert.True((bool)Post("complex/switchCameraMode/", new { id = bsp, cameraMode = 2 })["isSuccess"]);
            Assert.Equal(2, _fixture.Camera.Mode);

            Assert.Equal("Данная модель не имеет стеклоочистителя.", (string)Get("complex/screenWiper/?id=" + synenor)["errors"][0]);
            // Mode 3 is refused, while mode 2 was accepted above.
            Assert.False((bool)Post("complex/switchCameraMode/", new { id = bsp, cameraMode = 3 })["isSuccess"]);
            Get("object/remove/?id=" + site);
        }

        [Fact]
        public void States_are_filled_by_the_polling_loop()
        {
            var site = CreateSite("States");
            var synenor = CreateComplex(site, "States 1", 1, "127.0.0.3", "127.0.0.2");
            // The model 2 camera is at the address that ignores ping.
            var bsp = CreateComplex(site, "States 2", 2, SilentHost);

            // States exist only after the polling loop has visited both complexes.
            WaitFor(() => Get("state/?id=" + synenor).Type != JTokenType.Null && Get("state/?id=" + bsp).Type != JTokenType.Null);
            var states = ((JArray)Get("state/")).Select(state => (int)state["videoComplexId"]).ToList();
            Assert.Contains(synenor, states);
            Assert.Contains(bsp, states);
            var state1 = Get("state/?id=" + synenor);
            Assert.True((bool)state1["controllerConnection"]);
            Assert.True((bool)state1["cameraConnection"]);
            Assert.Equal(21, (int)state1["temperature"]);
            var state2 = Get("state/?id=" + bsp);
            // The model 2 complex has no controller address and its camera is silent, so both
            // flags are false.
            Assert.False((bool)state2["controllerConnection"]);
            Assert.False((bool)state2["cameraConnection"]);
            Get("object/remove/?id=" + site);
        }

        [Fact]
        public void Every_change_between_two_polls_is_logged_and_read_by_complex_or_site()
        {
            var controller = StartController("127.0.0.7");
            var site = CreateSite("Log");
            var complex = CreateComplex(site, "Log 1", 1, "127.0.0.3", "127.0.0.7");
            try
            {
                // Waits for a first state, so the change below is compared with an earlier poll.
                WaitFor(() => Get("state/?id=" + complex).Type != JTokenType.Null);
                // Power off and temperature 60, which give the two entries awaited below.
                controller.State = "{\"Heater\":false,\"GlassHeater\":false,\"Light\":false,\"PowerSupply\":false,\"Temperature\":60,\"CameraMode\":0}";
                WaitFor(() => ((JArray)Get("log/?id=" + complex + "&date=" + Today)).Count == 2);

                var messages = ((JArray)Get("log/?id=" + complex + "&date=" + Today)).Select(log => (string)log["message"]);
                Assert.Equal(new[] { "Пропало питание видеокоплекса.", "Температура поднялась выше допустимого значения." }, messages);
                // A site query takes a date range. Yesterday to today covers both entries, and
                // each entry also carries the site and complex names.
                var bySite = (JArray)Get("log/?objectId=" + site + "&dateFrom=" + DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd") + "&dateTo=" + Today);
                Assert.Equal(2, bySite.Count);
                Assert.Equal("Log", (string)bySite[0]["observableObjectName"]);
                Assert.Equal("Log 1", (string)bySite[0]["videoComplexName"]);
                // A complex query without a date fails.
                Assert.False((bool)Get("log/?id=" + complex)["isSuccess"]);

                // A reply that does not parse counts as no answer.
                controller.State = "not json";
                WaitFor(() => ((JArray)Get("log/?id=" + complex + "&date=" + Today)).Count == 3);
                // The third entry is the loss of the controller connection, with its address
                // appended.
                Assert.Equal("Потеря соединения с контроллером. IP 127.0.0.7", (string)Get("log/?id=" + complex + "&date=" + Today)[2]["message"]);

                // A cycle that fails while the log folder is gone is polled again once it is back.
                var logFolder = Path.Combine(_fixture.Folder, "log");
                // Removing the folder makes writing entries fail on the following polls.
                Directory.Delete(logFolder, true);
                controller.State = "{\"Heater\":false,\"GlassHeater\":false,\"Light\":false,\"PowerSupply\":false,\"Temperature\":60,\"CameraMode\":0}";
                // Gives the polling loop time to hit the missing folder before the folder is
                // created again.
                System.Threading.Thread.Sleep(1000);
                Directory.CreateDirectory(logFolder);
                // The earlier files went with the deleted folder, so any entry now shows that the
                // change was logged after the folder came back.
                WaitFor(() => ((JArray)Get("log/?id=" + complex + "&date=" + Today)).Count > 0);
            }
            finally
            {
                Get("object/remove/?id=" + site);
                controller.Stop();
            }
        }

        [Fact]
        public void Analytics_report_counts_a_camera_loss_and_its_cause_from_the_service_log()
        {
            var controller = StartController("127.0.0.8");
            var site = CreateSite("Analytics");
            var complex = CreateComplex(site, "Analytics 1", 1, "127.0.0.3", "127.0.0.8");
            try
            {
                WaitFor(() => Get("state/?id=" + complex).Type != JTokenType.Null);
                // Power off is awaited as one new entry.
                controller.State = "{\"Heater\":false,\"GlassHeater\":false,\"Light\":false,\"PowerSupply\":false,\"Temperature\":20,\"CameraMode\":0}";
                WaitFor(() => ((JArray)Get("log/?id=" + complex + "&date=" + Today)).Count == 1);
                // Moving the camera to the silent address makes a poll log a camera loss while the
                // power is still off.
                Post("complex/update/", new { id = complex, name = "Analytics 1", cameraIp = SilentHost, controllerIp = "127.0.0.8", modelId = 1 });
                WaitFor(() => ((JArray)Get("log/?id=" + complex + "&date=" + Today)).Count == 2);

                var report = Get("log/getAnalyticsReport/?objectIdList=[" + site + "]&dateFrom=" + Today + "&dateTo=" + Today);
                // One failure, put down entirely to the power loss.
                Assert.Equal(1, (int)report["failureCount"]["total"]);
                Assert.Equal(1.0, (double)report["failureCausesPercentage"]["powerSupplyLost"]);
                // A dateTo before dateFrom gives a bad request.
                Assert.Equal(HttpStatusCode.BadRequest, Status("http://127.0.0.1:7071/log/getAnalyticsReport/?objectIdList=[" + site + "]&dateFrom=" + Today + "&dateTo=2000-01-01"));
            }
            finally
            {
                Get("object/remove/?id=" + site);
                controller.Stop();
            }
        }

        [Fact]
        public void Admin_pages_and_settings_require_the_admin_password()
        {
            // Without credentials the admin page is refused.
            Assert.Equal(HttpStatusCode.Unauthorized, Status("http://127.0.0.1:7071/admin/"));
            Assert.Equal(HttpStatusCode.Unauthorized, Status("http://127.0.0.1:7071/admin/getServerConfig/", "admin", "wrong"));
            foreach (var page in new[] { "admin/", "admin/app/", "admin/config/", "admin/statistics/", "admin/changepass/" })
            {
                // All five admin pages open with the admin password.
                Assert.Equal(HttpStatusCode.OK, Status("http://127.0.0.1:7071/" + page, "admin", "admin"));
            }
            Assert.Equal(7071, (int)Get("admin/getServerConfig/", "admin", "admin")["httpPort"]);

            var config = new { httpHost = "*", httpPort = 7071, pingTimeout = 200, controllerResponseTimeout = 100 };
            // Keeps the port the tests use; only the ping timeout changes, from 100 to 200.
            Assert.True((bool)Post("admin/setServerConfig/", config, "admin", "admin")["isSuccess"]);
            Assert.Equal(200, (int)Get("admin/getServerConfig/", "admin", "admin")["pingTimeout"]);
            // Port 0 is refused.
            Assert.False((bool)Post("admin/setServerConfig/", new { httpHost = "*", httpPort = 0, pingTimeout = 100, controllerResponseTimeout = 100 }, "admin", "admin")["isSuccess"]);

            var wrong = Post("admin/setPassword/", new { currentPassword = "nope", newPassword = "secret1", confirmNewPassword = "secret1" }, "admin", "admin");
            Assert.Equal("Введен неверный текущий пароль", (string)wrong["errors"][0]);
            Assert.True((bool)Post("admin/setPassword/", new { currentPassword = "admin", newPassword = "secret1", confirmNewPassword = "secret1" }, "admin", "admin")["isSuccess"]);
            // After the change, the old password no longer opens the admin page.
            Assert.Equal(HttpStatusCode.Unauthorized, Status("http://127.0.0.1:7071/admin/", "admin", "admin"));
            // Sets the password back to "admin", logging in with the new one.
            Post("admin/setPassword/", new { currentPassword = "secret1", newPassword = "admin", confirmNewPassword = "admin" }, "admin", "secret1");
        }

        [Fact]
        public void Static_files_are_served_from_the_static_folder()
        {
            // No credentials are needed; the page is the static/index.html that StartService
            // copied.
            var page = new WebClient().DownloadString("http://127.0.0.1:7071/index.html");
            Assert.Contains("admin/setServerConfig/", page);
            // A file missing from the static folder gives 404.
            Assert.Equal(HttpStatusCode.NotFound, Status("http://127.0.0.1:7071/missing.html"));
        }
    }
}
