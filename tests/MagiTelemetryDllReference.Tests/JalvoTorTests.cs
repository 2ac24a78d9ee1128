/*
 * Each test gets a new class instance, so the field initializers create a fresh temp folder and
 * the constructor points MAGITELEMETRY_DIR at it and initializes for QA. Events are queued through
 * the interface, written to <server>.jsonl on flush, and read back line by line as JSON objects
 * with clientId, eventName and data. The environment variable is process-wide, which is why
 * parallel runs are switched off.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using MagiTelemetry.Lib;
using Xunit;

// The tests share MAGITELEMETRY_DIR.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalvoTor.Tests
{
    public class JalvoTorTests
    {
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;
        private readonly IJalvoTor jalvoTor = new JalvoTor();

        public JalvoTorTests()
        {
            // Must be set before any flush, because the writer reads the variable only when the
            // queue is written out.
            Environment.SetEnvironmentVariable("MAGITELEMETRY_DIR", folder);
            jalvoTor.InitializeStatistics(TelemetryServer.QA);
        }

        /// <summary>
        /// Returns an empty array when no file was written, so tests can assert that a server
        /// received nothing.
        /// </summary>
        private JsonElement[] Events(string server)
        {
            string path = Path.Combine(folder, server + ".jsonl");
            return File.Exists(path) ? File.ReadLines(path).Select(line => JsonDocument.Parse(line).RootElement).ToArray() : new JsonElement[0];
        }

        /// <summary>
        /// The values match the example host's, so the expected JSON below follows the declared
        /// property order.
        /// </summary>
        private static PluginStats Stats(Action action)
        {
            return new PluginStats
            {
                PluginName = "Door Placer", PluginVersion = "2.4.1", ManufacturerName = "Belvilix", ManufacturerId = "BVX",
                ModuleName = "Doors", ProductCode = "D-900", VariantCode = "D-900-L", Platform = "CAD",
                PlatformVersion = "2026", Discipline = "Architecture", ProductClass = "Door", CustomClass = "Interior",
                Action = action
            };
        }

        [Fact]
        public void InsertSendsThePluginStatsFields()
        {
            jalvoTor.AddInsertStatistics(Stats(Action.Insert));
            jalvoTor.FlushStatistics();

            // Single also proves that the insert produced exactly one event and nothing else
            // reached QA.
            JsonElement e = Events("QA").Single();
            Assert.Equal("BELVILIXPLUGIN_INSERT_PRODUCT", e.GetProperty("eventName").GetString());
            Assert.Equal("16397A9C-B55A-4267-8A91-0676BDC588FB", e.GetProperty("clientId").GetString());
            // Comparing raw text pins both the property order and that Action is written as a
            // string, not as a number.
            Assert.Equal(
                "{\"PluginName\":\"Door Placer\",\"PluginVersion\":\"2.4.1\",\"ManufacturerName\":\"Belvilix\",\"ManufacturerId\":\"BVX\","
                + "\"ModuleName\":\"Doors\",\"ProductCode\":\"D-900\",\"VariantCode\":\"D-900-L\",\"Platform\":\"CAD\","
                + "\"PlatformVersion\":\"2026\",\"Discipline\":\"Architecture\",\"ProductClass\":\"Door\",\"CustomClass\":\"Interior\","
                + "\"Action\":\"Insert\"}",
                e.GetProperty("data").GetRawText());
        }

        [Fact]
        public void UpdateSendsTheActionInWords()
        {
            jalvoTor.AddInsertStatistics(Stats(Action.Insert));
            jalvoTor.AddUpdateStatistics(Stats(Action.Replace_update));
            jalvoTor.FlushStatistics();

            JsonElement e = Events("QA").Last();
            Assert.Equal("BELVILIXPLUGIN_UPDATE_PRODUCT", e.GetProperty("eventName").GetString());
            // Replace_update is expected with the underscore turned into a space.
            Assert.Equal("Replace update", e.GetProperty("data").GetProperty("Action").GetString());
            // The earlier insert event keeps its own Action, and the update comes after it in the
            // file.
            Assert.Equal("Insert", Events("QA").First().GetProperty("data").GetProperty("Action").GetString());
        }

        [Fact]
        public void StatisticsObjectGoesUnderTheCallersId()
        {
            jalvoTor.AddStatisticsObject("CATALOG_OPENED", new { Catalog = "Doors", Items = 42 });
            jalvoTor.FlushStatistics();

            JsonElement e = Events("QA").Single();
            Assert.Equal("CATALOG_OPENED", e.GetProperty("eventName").GetString());
            Assert.Equal("{\"Catalog\":\"Doors\",\"Items\":42}", e.GetProperty("data").GetRawText());
        }

        [Fact]
        public void NothingIsDeliveredBeforeFlush()
        {
            jalvoTor.AddStatisticsObject("CATALOG_OPENED", 1);
            // Queued events stay in memory, so no QA file exists yet.
            Assert.Empty(Events("QA"));

            jalvoTor.FlushStatistics();
            jalvoTor.AddStatisticsObject("CATALOG_OPENED", 2);
            jalvoTor.FlushStatistics();
            // Each flush appends to the file, keeping the order of the two flushes.
            Assert.Equal(new[] { 1, 2 }, Events("QA").Select(e => e.GetProperty("data").GetInt32()));
        }

        [Fact]
        public void EachServerHasItsOwnClientAndOthersGoToDevelopment()
        {
            // (TelemetryServer)7 has no named member and is expected to fall back to the
            // Development file.
            foreach (TelemetryServer server in new[] { TelemetryServer.Production, TelemetryServer.Development, TelemetryServer.Local, (TelemetryServer)7 })
            {
                jalvoTor.InitializeStatistics(server);
                jalvoTor.AddStatisticsObject(server.ToString(), 0);
            }
            // At this point the current server is 7, so only the Development queue holds
            // "Development" and "7"; the later re-initializations then flush the Local and
            // Production events queued earlier, each into its own file exactly once.
            jalvoTor.FlushStatistics();
            jalvoTor.InitializeStatistics(TelemetryServer.Local);
            jalvoTor.FlushStatistics();
            jalvoTor.InitializeStatistics(TelemetryServer.Production);
            jalvoTor.FlushStatistics();

            foreach (string server in new[] { "Production", "Local" })
            {
                Assert.Equal(server, Events(server).Single().GetProperty("eventName").GetString());
            }
            Assert.Equal(new[] { "Development", "7" }, Events("Development").Select(e => e.GetProperty("eventName").GetString()));
            // Nothing is sent to QA, even though the constructor initialized it.
            Assert.Empty(Events("QA"));
        }

        [Fact]
        public void ObsoleteInitializeMapsEachServer()
        {
            JalvoTor jalvoTorClass = new JalvoTor();
            foreach (TelemetryServer server in Enum.GetValues<TelemetryServer>())
            {
#pragma warning disable CS0612
                // CS0612 is the warning for an obsolete member, which is suppressed only around
                // this call.
                jalvoTorClass.Initialize(server);
#pragma warning restore CS0612
                // The two enums are different types, so they are compared by member name.
                Assert.Equal(server.ToString(), MagiTelemetryClient.Server.ToString());
            }
            Assert.Equal("16397A9C-B55A-4267-8A91-0676BDC588FB", MagiTelemetryClient.ClientId);
        }
    }
}
