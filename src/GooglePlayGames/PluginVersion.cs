namespace GooglePlayGames
{
    /// <summary>
    /// Description of the current version of the plugin.
    /// </summary>
    public class PluginVersion
    {
        /// <summary>PluginVerion for Unity-C++.</summary>
        public const string VersionKeyCPP = "00911";

        /// <summary>PlginVersion for Unity 5.0</summary>
        public const string VersionKeyU5 = "00915";

        /// <summary>The integer version for this plugin's settings.</summary>
        public const int VersionInt = 2336;

        /// <summary>A string version for presentation.</summary>
        public const string VersionString = "0.9.20";

        /// <summary>The version key used by the current plugin.</summary>
        public const string VersionKey = "00920";

        /// <summary>
        /// The min GMS core version (build) that the Android code demands to
        /// be presented with. If the value is 0, then
        /// GMS Core version checking will be disabled in the Android code.
        /// </summary>
        public const int MinGmsCoreVersionCode =
            0;
    }
}
