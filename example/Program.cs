// The host's part, as a CAD plug-in calls the library through COM: usage: example [Production|QA|Development|Local]
using JalvoTor;

// An argument is parsed case-insensitively, and an unknown name makes Enum.Parse throw; with no
// argument, Local is used.
TelemetryServer server = args.Length > 0 ? System.Enum.Parse<TelemetryServer>(args[0], true) : TelemetryServer.Local;

IJalvoTor jalvoTor = new JalvoTor.JalvoTor();
jalvoTor.InitializeStatistics(server);

PluginStats stats = new PluginStats
{
    PluginName = "Door Placer",
    PluginVersion = "2.4.1",
    ManufacturerName = "Belvilix",
    ManufacturerId = "BVX",
    ModuleName = "Doors",
    ProductCode = "D-900",
    VariantCode = "D-900-L",
    Platform = "CAD",
    PlatformVersion = "2026",
    Discipline = "Architecture",
    ProductClass = "Door",
    CustomClass = "Interior",
    Action = JalvoTor.Action.Insert
};
jalvoTor.AddInsertStatistics(stats);

// The same stats object is reused, with only Action changed before the update call.
stats.Action = JalvoTor.Action.Manual_update;
jalvoTor.AddUpdateStatistics(stats);

jalvoTor.AddStatisticsObject("BELVILIXPLUGIN_OPEN_CATALOG", new { Catalog = "Doors", Items = 42 });
// Queued events are written to the server's file only here, so without this call the file gets
// nothing.
jalvoTor.FlushStatistics();

// Uses the same fallback to the current folder that the writer uses.
System.Console.WriteLine($"Events flushed to {server}.jsonl in {System.Environment.GetEnvironmentVariable("MAGITELEMETRY_DIR") ?? "."}");
