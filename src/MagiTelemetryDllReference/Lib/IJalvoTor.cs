/*
 * Defines the COM-exposed operations for plugin telemetry: choose a server, send insert, update or
 * free-form statistics events, then close the sending client.
 */
using System.Runtime.InteropServices;

namespace JalvoTor
{
    [Guid("CE4A8DCB-5C3F-43E1-B4E8-4F54A351CF97")]
    [ComVisible(true)]

    public interface IJalvoTor
    {
        void InitializeStatistics(TelemetryServer server);

        void AddStatisticsObject(string statsId, object stats);

        void AddInsertStatistics(PluginStats stats);

        void AddUpdateStatistics(PluginStats stats);

        void FlushStatistics();
    }
}
