/*
 * Checks the log analyzer, the log repository, the encrypted data repositories and the HTTP server
 * directly in this process, without the running service. The constructor creates a temporary
 * folder for each test, and Dispose deletes it with its contents; the file-based repositories work
 * inside it. The analyzer test builds daily logs by hand and compares the report with numbers
 * traced from their times. The repository tests write through one object and read back through a
 * fresh one. The server test listens on port 7072 and calls it with a WebClient.
 */
using MideTec.BusinessLogic.Enums;
using MideTec.BusinessLogic.Interfaces;
using MideTec.BusinessLogic.Models;
using MideTec.DataRepository;
using MideTec.LogAnalyzer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Xunit;
using AnalyzerMessages = MideTec.LogAnalyzer.LogMessages;

namespace JalneLio.Tests
{
    /// <summary>
    /// The rules and error paths that the jobs rest on, in the parts that hold them.
    /// </summary>
    public class RuleTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance. xUnit builds a new instance of the class for each test, so no
        /// two tests share a folder or its files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "jalnelio-" + Guid.NewGuid().ToString("N"));

        public RuleTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // The recursive delete also removes whatever the repositories wrote.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void Analyzer_classifies_camera_losses_by_cause_and_sums_down_time()
        {
            var day = new DateTime(2026, 3, 1);
            Func<int, int, int, string, Log> log = (hour, minute, second, message) =>
                new Log { Date = day.AddHours(hour).AddMinutes(minute).AddSeconds(second), Message = message + " IP 127.0.0.2" };

            // Power and camera are lost at the same second, and the camera is back 5 min 30 s
            // later. That gives one failure of 5.5 minutes, put down to the power supply.
            var powerLoss = new ComplexDailyLog
            {
                LogEntries = new[]
                {
                    log(10, 0, 0, AnalyzerMessages.PowerSupplyOffMessage),
                    log(10, 0, 0, AnalyzerMessages.CameraConnectionOffMessage),
                    log(10, 5, 30, AnalyzerMessages.CameraConnectionOnMessage),
                }
            };
            // A restore with no loss before it started at midnight; a controller loss while the
            // camera is down makes the lagging camera a network problem.
            var networkLoss = new ComplexDailyLog
            {
                LogEntries = new[]
                {
                    log(0, 10, 0, AnalyzerMessages.CameraConnectionOnMessage),
                    log(12, 0, 0, AnalyzerMessages.CameraConnectionOffMessage),
                    log(12, 0, 1, AnalyzerMessages.ControllerConnectionOffMessage),
                    log(12, 10, 0, AnalyzerMessages.CameraConnectionOnMessage),
                }
            };

            // Trace: powerLoss gives 5.5 minutes. networkLoss gives 10 minutes from midnight to
            // 00:10 plus 10 minutes from 12:00 to 12:10, so 20. The total is 25.5. Only the two
            // outages that start with a camera-off entry count as failures, one of each cause, so
            // each cause is 0.5. With 2 and 1 as the last arguments, the two failures average to
            // 1.
            var report = new Analyzer().Analyze(new[] { powerLoss, networkLoss }, 2, 1);

            Assert.Equal(2, report.FailureCount.Total);
            Assert.Equal(1, report.FailureCount.AvgPerDayPerCamera);
            Assert.Equal(25.5, report.NonOperatingTime.Total);
            // Max and min are taken over the two daily logs: 20 for networkLoss and 5.5 for
            // powerLoss.
            Assert.Equal(20, report.NonOperatingTime.MaxPerDayPerCamera);
            Assert.Equal(5.5, report.NonOperatingTime.MinPerDayPerCamera);
            Assert.Equal(0.5, report.FailureCausesPercentage.PowerSupplyLost);
            Assert.Equal(0.5, report.FailureCausesPercentage.NetworkProblem);
            Assert.Equal(0, report.FailureCausesPercentage.CameraLagging);
            // A zero second argument yields null instead of a report.
            Assert.Null(new Analyzer().Analyze(new[] { powerLoss }, 0, 1));

            // A repeated restore ends no outage: 10 minutes, then 1 minute.
            var repeatedRestores = new ComplexDailyLog
            {
                LogEntries = new[]
                {
                    log(8, 0, 0, AnalyzerMessages.CameraConnectionOffMessage),
                    log(8, 10, 0, AnalyzerMessages.CameraConnectionOnMessage),
                    log(8, 20, 0, AnalyzerMessages.CameraConnectionOnMessage),
                    log(8, 30, 0, AnalyzerMessages.CameraConnectionOnMessage),
                    log(9, 0, 0, AnalyzerMessages.CameraConnectionOffMessage),
                    log(9, 1, 0, AnalyzerMessages.CameraConnectionOnMessage),
                }
            };
            // 8:00 to 8:10 is 10 minutes. The restores at 8:20 and 8:30 find the camera already up
            // and add nothing. 9:00 to 9:01 adds 1, so the total is 11.
            Assert.Equal(11, new Analyzer().Analyze(new[] { repeatedRestores }, 1, 1).NonOperatingTime.Total);
        }

        [Fact]
        public void Log_repository_writes_each_event_type_as_the_text_the_analyzer_reads()
        {
            // Complex 5 belongs to site 1 and has different camera and controller addresses, so
            // the IP in each message shows which address the repository used.
            var complex = new SynenorComplexInfo { Id = 5, ObjectParentId = 1, ModelId = 1, Name = "K", CameraIp = "10.0.0.5", ControllerIp = "10.0.0.6" };
            var providers = new Providers(complex);
            // The same Providers object serves as both the complex lookup and the site lookup.
            var repository = new MideTec.LogRepository.LogRepository(_folder, providers, providers);
            var day = new DateTime(2026, 3, 2, 8, 0, 0);

            // Writes one entry for each LogType value, all at the same time of the day.
            foreach (LogType logType in Enum.GetValues(typeof(LogType)))
            {
                repository.CreateLog(complex, day, logType);
            }
            // This entry falls on the next day: outside the per-complex query below, but inside
            // the site query range.
            repository.CreateLog(complex, day.AddDays(1), LogType.PowerSupplyOff);

            // The day's entries for complex 5 come back as 12 messages in the order written.
            // Controller messages carry the controller address, camera messages the camera
            // address, and the others no address.
            var messages = repository.GetLogsByComplex(5, day).Select(log => log.Message).ToList();
            Assert.Equal(new[]
            {
                AnalyzerMessages.PowerSupplyOnMessage,
                AnalyzerMessages.PowerSupplyOffMessage,
                AnalyzerMessages.ControllerConnectionOnMessage + " IP 10.0.0.6",
                AnalyzerMessages.ControllerConnectionOffMessage + " IP 10.0.0.6",
                AnalyzerMessages.CameraConnectionOnMessage + " IP 10.0.0.5",
                AnalyzerMessages.CameraConnectionOffMessage + " IP 10.0.0.5",
                AnalyzerMessages.HeaterIsNormalMessage,
                AnalyzerMessages.HeaterIsNotNormalMessage,
                AnalyzerMessages.TemperatureRoseAboveNormalMessage,
                AnalyzerMessages.TemperatureDroppedToNormalMessage,
                AnalyzerMessages.TemperatureDroppedBellowNormalMessage,
                AnalyzerMessages.TemperatureRoseToNormalMessage,
            }, messages);
            // The range from the day before to the day after takes in the 12 entries of the day
            // plus the next-day entry: 13.
            Assert.Equal(13, repository.GetLogsByObject(1, day.AddDays(-1), day.AddDays(1)).Count());
            // A range whose start is after its end returns nothing instead of failing.
            Assert.Empty(repository.GetLogsByComplex(5, day.AddDays(1), day));
        }

        [Fact]
        public void Repositories_keep_sites_and_complexes_of_both_models_in_encrypted_files()
        {
            // The context works on the files in the test folder; nothing below reaches disk until
            // Save.
            var context = new DataContext(_folder);
            var site = new ObservableObjectInfo { Name = "Site\nA" };
            // Create sets the site's Id, which the complexes below use as their parent.
            context.ObservableObjectRepository.Create(site);
            context.VideoComplexRepository.Create(new SynenorComplexInfo { ObjectParentId = site.Id, ModelId = 1, Name = "S\t1", CameraIp = "10.0.0.1", ControllerIp = "10.0.0.2", ControllerNetMask = "255.0.0.0", ControllerGateway = "10.0.0.254" });
            context.VideoComplexRepository.Create(new BSPComplexInfo { ObjectParentId = site.Id, ModelId = 2, Name = "B", CameraIp = "10.0.0.3" });
            // Parent 99 is not a stored site. After reopening, this complex is not listed.
            context.VideoComplexRepository.Create(new BSPComplexInfo { ObjectParentId = 99, ModelId = 2, Name = "orphan", CameraIp = "10.0.0.4" });
            context.Save();
            // The site name must not appear as plain text in the saved file.
            Assert.DoesNotContain("Site", File.ReadAllText(Path.Combine(_folder, "observable_objects.dat")));

            // Tabs and newlines in a name are kept as spaces.
            var reopened = new DataContext(_folder);
            Assert.Equal("Site A", reopened.ObservableObjectRepository.SelectById(site.Id).Name);
            var complexes = reopened.VideoComplexRepository.SelectAll().ToList();
            // Only the two complexes of the existing site come back, in creation order.
            Assert.Equal(new[] { "S 1", "B" }, complexes.Select(complex => complex.Name));
            // The concrete subtype survives the round trip, together with its gateway field.
            var synenor = Assert.IsType<SynenorComplexInfo>(complexes[0]);
            Assert.Equal("10.0.0.254", synenor.ControllerGateway);
            Assert.IsType<BSPComplexInfo>(complexes[1]);

            // Ids go on from the stored sequence, and a removed site takes its complexes with it.
            var second = new ObservableObjectInfo { Name = "Second" };
            reopened.ObservableObjectRepository.Create(second);
            Assert.Equal(site.Id + 1, second.Id);
            reopened.ObservableObjectRepository.Delete(site.Id);
            reopened.Save();
            // A fresh context reads the files, which shows that the removal of the complexes was
            // saved and not only applied in memory.
            Assert.Empty(new DataContext(_folder).VideoComplexRepository.SelectAll());
        }

        [Fact]
        public void Http_server_routes_by_method_and_path_and_answers_errors()
        {
            // Port 7072 keeps this server apart from the service on 7071 that the other tests use.
            var server = new MideTec.HttpServer.HttpServer("127.0.0.1", 7072);
            // All routes are registered before Listen.
            server.Get("item/", (request, response) => response.Send("got " + request.QueryParameters["id"]));
            server.Post("item/", (request, response) => response.Send("posted " + request.Body));
            server.Get("broken/", (request, response) => throw new InvalidOperationException());
            server.BasicAuth("item/secret/", (user, password) => user == "u" && password == "p");
            server.Get("item/secret/", (request, response) => response.Send("secret"));
            server.Listen();
            try
            {
                var client = new WebClient();
                // A path without the trailing slash still reaches the "item/" route, and the query
                // value reaches the handler.
                Assert.Equal("got 3", client.DownloadString("http://127.0.0.1:7072/item?id=3"));
                // UploadString sends a POST, so the same path picks the POST handler.
                Assert.Equal("posted x", client.UploadString("http://127.0.0.1:7072/item/", "x"));
                // An exception in a handler becomes a 500 answer.
                Assert.Equal(HttpStatusCode.InternalServerError, ServiceFixture.Status("http://127.0.0.1:7072/broken/"));
                // "items/" matches no registered route, so the answer is 404.
                Assert.Equal(HttpStatusCode.NotFound, ServiceFixture.Status("http://127.0.0.1:7072/items/"));
                // BasicAuth guards the path. A wrong password gets 401, and the right one reaches
                // the GET handler.
                Assert.Equal(HttpStatusCode.Unauthorized, ServiceFixture.Status("http://127.0.0.1:7072/item/secret/", "u", "x"));
                Assert.Equal(HttpStatusCode.OK, ServiceFixture.Status("http://127.0.0.1:7072/item/secret/", "u", "p"));
            }
            finally
            {
                // Runs in finally, so the listener is stopped even when an assertion fails.
                server.Stop();
            }
        }

        /// <summary>
        /// The complex and its site, as the service hands them to the log repository.
        /// </summary>
        private class Providers : IVideoComplexProvider, IObservableObjectProvider
        {
            /// <summary>
            /// The single complex that every lookup answers from.
            /// </summary>
            private readonly VideoComplexInfo _complex;

            public Providers(VideoComplexInfo complex)
            {
                _complex = complex;
            }

            public IEnumerable<VideoComplexInfo> SelectAll() => new[] { _complex };
            /// <summary>
            /// Any other id gives null, as for an unknown complex.
            /// </summary>
            public VideoComplexInfo SelectById(int id) => id == _complex.Id ? _complex : null;
            /// <summary>
            /// Every site id gives a site named "Site", so a site lookup by the repository never
            /// comes back empty.
            /// </summary>
            ObservableObjectInfo IObservableObjectProvider.SelectById(int id) => new ObservableObjectInfo { Id = id, Name = "Site" };
            /// <summary>
            /// This and the members below throw NotSupportedException, so the test fails if the log
            /// repository calls any of them.
            /// </summary>
            IEnumerable<ObservableObjectInfo> IObservableObjectProvider.SelectAll() => throw new NotSupportedException();
            public bool Remove(int id) => throw new NotSupportedException();
            public bool Update(VideoComplexInfo videoComplexInfo) => throw new NotSupportedException();
            public bool Create(VideoComplexInfo videoComplexInfo) => throw new NotSupportedException();
            public IEnumerable<VideoComplexModel> GetVideoComplexModels() => throw new NotSupportedException();
            public bool Update(ObservableObjectInfo objectInfo) => throw new NotSupportedException();
            public void Create(ObservableObjectInfo objectInfo) => throw new NotSupportedException();
        }
    }
}
