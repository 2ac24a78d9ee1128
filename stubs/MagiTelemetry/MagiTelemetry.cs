// Stand-in for the MagiTelemetry client library and its telemetry servers, which can't be had here.
// Each server is the file <Server>.jsonl in the folder named by MAGITELEMETRY_DIR, else the current folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using MagiTelemetry.Lib.Classes;

namespace MagiTelemetry.Lib
{
    public enum Server
    {
        Production,
        QA,
        Development,
        Local
    }

    public interface ITelemetryClient
    {
        void SendEvent(string eventName, object data);

        void Close();
    }

    public static class MagiTelemetryClient
    {
        public static string ClientId { get; private set; }

        public static Server Server { get; private set; }

        public static void Initialize(string clientId, Server server)
        {
            ClientId = clientId;
            Server = server;
        }

        public static ITelemetryClient CreateClient(string clientId, Server server)
        {
            return new TelemetryClient(clientId, server);
        }
    }
}

namespace MagiTelemetry.Lib.Classes
{
    public class TelemetryClient : ITelemetryClient
    {
        private readonly string clientId;
        private readonly Server server;
        private readonly List<string> queue = new List<string>();

        public TelemetryClient(string clientId, Server server)
        {
            this.clientId = clientId;
            this.server = server;
        }

        public void SendEvent(string eventName, object data)
        {
            // Serialized now: the caller may change the same object before the next event.
            queue.Add(JsonSerializer.Serialize(new { clientId, eventName, data }));
        }

        public void Close()
        {
            string folder = Environment.GetEnvironmentVariable("MAGITELEMETRY_DIR") ?? ".";
            File.AppendAllLines(Path.Combine(folder, server + ".jsonl"), queue);
            queue.Clear();
        }
    }
}
