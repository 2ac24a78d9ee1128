/*
 * Types shared with COM callers. PluginStats is laid out sequentially, and each string field is
 * marshaled as a BSTR. The two enums select the reported action and the target server.
 */
using System.Runtime.InteropServices;

namespace JalvoTor
{
    [Guid("56CBE0F0-D450-4326-8433-A576AF8CC196")]
    [StructLayout(LayoutKind.Sequential)]
    [ComVisible(true)]

    public struct PluginStats
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string PluginName;
        [MarshalAs(UnmanagedType.BStr)]
        public string PluginVersion;
        [MarshalAs(UnmanagedType.BStr)]
        public string ManufacturerName;
        [MarshalAs(UnmanagedType.BStr)]
        public string ManufacturerId;
        [MarshalAs(UnmanagedType.BStr)]
        public string ModuleName;
        [MarshalAs(UnmanagedType.BStr)]
        public string ProductCode;
        [MarshalAs(UnmanagedType.BStr)]
        public string VariantCode;
        [MarshalAs(UnmanagedType.BStr)]
        public string Platform;
        [MarshalAs(UnmanagedType.BStr)]
        public string PlatformVersion;
        [MarshalAs(UnmanagedType.BStr)]
        public string Discipline;
        [MarshalAs(UnmanagedType.BStr)]
        public string ProductClass;
        [MarshalAs(UnmanagedType.BStr)]
        public string CustomClass;
        /// <summary>
        /// Marshaled as the enum's underlying int, so callers pass the numeric values shown below.
        /// </summary>
        public Action Action;
    }

    public enum Action
    {
        Insert = 0,
        Manual_update = 1,
        Replace_update = 2,
        Auto_update = 3
    }

    public enum TelemetryServer
    {
        /// <summary>
        /// Zero means Production, which is also the value an unset server field holds.
        /// </summary>
        Production = 0,
        QA = 1,
        Development = 2,
        Local = 3
    }
}
