// Stand-in for the Jotunn library: its GUID, the network-compatibility attribute and the settings
// manager's attributes. Syncing settings from a server is not rebuilt.
using System;

namespace Jotunn
{
    public class Main
    {
        public const string ModGuid = "Jotunn";
    }
}

namespace Jotunn.Utils
{
    public enum CompatibilityLevel { EveryoneMustHaveMod }

    public enum VersionStrictness { Minor }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkCompatibilityAttribute : Attribute
    {
        // Jotunn checks it when a client joins a server, which the stand-ins do not have.
        public NetworkCompatibilityAttribute(CompatibilityLevel level, VersionStrictness strictness)
        {
        }
    }
}

namespace Jotunn.Configs
{
    // Read by the in-game settings manager, which the stand-ins do not have.
    public class ConfigurationManagerAttributes
    {
        public bool? IsAdminOnly;
        public int? Order;
        public bool? IsAdvanced;
    }
}
