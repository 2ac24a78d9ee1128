/*
 * Turns statistics from COM callers into telemetry events. InitializeStatistics records only the
 * target server. Each Add method then asks GetTelemetryClient for a client, which is created the
 * first time that server is used and kept afterwards. Insert and update calls put the struct into
 * one shared PluginStatistics object and send that object as the event payload. FlushStatistics
 * closes the client for whichever server is current. The obsolete Initialize does not use the
 * cached clients; it configures the library through its static Initialize call instead.
 */
using System;
using System.Runtime.InteropServices;
using MagiTelemetry.Lib;
using MagiTelemetry.Lib.Classes;


namespace JalvoTor
{
    [Guid("2A348B31-5FDE-4367-AC79-E12632F06CB2")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]

    public class JalvoTor : IJalvoTor
    {
        /// <summary>
        /// Event names for insert and update calls; both send the PluginStatistics payload.
        /// </summary>
        private const string PluginsInsertEvent = "BELVILIXPLUGIN_INSERT_PRODUCT";
        private const string PluginsUpdateEvent = "BELVILIXPLUGIN_UPDATE_PRODUCT";

        /// <summary>
        /// The client identifier used for every client this class creates and for the static
        /// Initialize call.
        /// </summary>
        private const string PluginsStatsClientId = "16397A9C-B55A-4267-8A91-0676BDC588FB";

        /// <summary>
        /// If InitializeStatistics is never called, this keeps its default value of zero, which is
        /// Production.
        /// </summary>
        public TelemetryServer TelemetryServer { get; set; }

        /// <summary>
        /// Holds one lazily created client per server; this class assigns these fields only through
        /// the ??= checks in GetTelemetryClient.
        /// </summary>
        private MagiTelemetry.Lib.ITelemetryClient clientProduction = null;
        private MagiTelemetry.Lib.ITelemetryClient clientDevelopment = null;
        private MagiTelemetry.Lib.ITelemetryClient clientQa = null;
        private MagiTelemetry.Lib.ITelemetryClient clientLocal = null;

        [Obsolete]
        public void Initialize(TelemetryServer server)
        {
            // Starts from Development, so a value outside the four cases, for example
            // (TelemetryServer)7, also maps to Development.
            MagiTelemetry.Lib.Server statsServer = MagiTelemetry.Lib.Server.Development;
            switch (server)
            {
                case TelemetryServer.Production:
                    statsServer = MagiTelemetry.Lib.Server.Production;
                    break;
                case TelemetryServer.QA:
                    statsServer = MagiTelemetry.Lib.Server.QA;
                    break;
                case TelemetryServer.Development:
                    statsServer = MagiTelemetry.Lib.Server.Development;
                    break;
                case TelemetryServer.Local:
                    statsServer = MagiTelemetry.Lib.Server.Local;
                    break;
            }

            MagiTelemetry.Lib.MagiTelemetryClient.Initialize(PluginsStatsClientId, statsServer);
        }

        /// <summary>
        /// Creates no client; later sends read this value each time, so switching servers makes
        /// later sends use that server's cached client.
        /// </summary>
        public void InitializeStatistics (TelemetryServer server)
        {
            TelemetryServer = server;
        }

        public void AddInsertStatistics(PluginStats stats)
        {
            ITelemetryClient telemetryClient = GetTelemetryClient();

            // PluginStats is a struct, so this assignment copies it into the shared payload,
            // replacing whatever the previous insert or update stored.
            pluginStatistics.statistics = stats;

            telemetryClient.SendEvent(PluginsInsertEvent, pluginStatistics);
        }

        public void AddUpdateStatistics(PluginStats stats)
        {
            ITelemetryClient telemetryClient = GetTelemetryClient();

            pluginStatistics.statistics = stats;
            telemetryClient.SendEvent(PluginsUpdateEvent, pluginStatistics);
        }

        public void AddStatisticsObject(string statsId, object stats)
        {
            ITelemetryClient telemetryClient = GetTelemetryClient();
            // statsId is used directly as the event name, and the object is sent without being
            // wrapped.
            telemetryClient.SendEvent(statsId, stats);
        }

        public void FlushStatistics()
        {
            ITelemetryClient telemetryClient = GetTelemetryClient();
            // Closes only the client for the current server; cached clients for other servers stay
            // open.
            telemetryClient.Close();
        }

        private ITelemetryClient GetTelemetryClient()
        {
            switch (TelemetryServer)
            {
                case TelemetryServer.Production:

                    clientProduction ??= MagiTelemetryClient.CreateClient(PluginsStatsClientId, server: MagiTelemetry.Lib.Server.Production);

                    return clientProduction;

                case TelemetryServer.Development:

                    clientDevelopment ??= MagiTelemetryClient.CreateClient(PluginsStatsClientId, server: MagiTelemetry.Lib.Server.Development);

                    return clientDevelopment;

                case TelemetryServer.QA:

                    clientQa ??= MagiTelemetryClient.CreateClient(PluginsStatsClientId, server: MagiTelemetry.Lib.Server.QA);

                    return clientQa;

                case TelemetryServer.Local:

                    clientLocal ??= MagiTelemetryClient.CreateClient(PluginsStatsClientId, server: MagiTelemetry.Lib.Server.Local);

                    return clientLocal;

                // Any value outside the four members falls back to the Development client and
                // shares its cache.
                default:

                    clientDevelopment ??= MagiTelemetryClient.CreateClient(PluginsStatsClientId, server: MagiTelemetry.Lib.Server.Development);

                    return clientDevelopment;
            }
        }

        private PluginStatistics pluginStatistics = new PluginStatistics();
    }

    /// <summary>
    /// Exposes each PluginStats field as a read-only property, so the event payload carries named
    /// values instead of the raw struct.
    /// </summary>
    public class PluginStatistics
    {
        public PluginStats statistics;
  
        public string PluginName
        {
            get { return statistics.PluginName; }
        }

        public string PluginVersion
        {
            get { return statistics.PluginVersion; }
        }

        public string ManufacturerName
        {
            get { return statistics.ManufacturerName; }
        }

        public string ManufacturerId
        {
            get { return statistics.ManufacturerId; }
        }

        public string ModuleName
        {
            get { return statistics.ModuleName; }
        }

        public string ProductCode
        {
            get { return statistics.ProductCode; }
        }

        public string VariantCode
        {
            get { return statistics.VariantCode; }
        }

        public string Platform
        {
            get { return statistics.Platform; }
        }

        public string PlatformVersion
        {
            get { return statistics.PlatformVersion; }
        }

        public string Discipline
        {
            get { return statistics.Discipline; }
        }

        public string ProductClass
        {
            get { return statistics.ProductClass; }
        }

        public string CustomClass
        {
            get { return statistics.CustomClass; }
        }

        public string Action
        {
            get
            {
                // The enum name with underscores turned into spaces, for example Manual_update
                // becomes "Manual update".
                return statistics.Action.ToString().Replace("_", " ");
            }
        }
    }
}
