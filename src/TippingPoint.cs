/*
 * Binds the configuration on load and hands the entries and logger to Tiers. Only after that does
 * it apply every Harmony patch in the assembly, so Tiers.Ready is already true when any patch
 * first runs. The network attribute requires every client to have the mod at a matching minor
 * version.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Utils;

namespace TippingPoint
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInDependency(Jotunn.Main.ModGuid, BepInDependency.DependencyFlags.HardDependency)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.Minor)]
    internal class TippingPoint : BaseUnityPlugin
    {
        public const string PluginGUID = "peldelia.TippingPoint";
        public const string PluginName = "Tipping Point";
        public const string PluginVersion = "1.0.3";
        private void Awake()
        {
            // Must precede PatchAll: the patches check Tiers.Ready and do nothing until Bind has
            // stored the anchors.
            CreateConfig();
            new Harmony(PluginGUID).PatchAll();
        }

        private void CreateConfig()
        {
            // These helpers mark entries admin-only. Primary also sets a display order, and
            // Advanced marks the entry as advanced.
            ConfigurationManagerAttributes AdminOnly() => new ConfigurationManagerAttributes { IsAdminOnly = true };
            ConfigurationManagerAttributes Primary() => new ConfigurationManagerAttributes { IsAdminOnly = true, Order = 100 };
            ConfigurationManagerAttributes Advanced() => new ConfigurationManagerAttributes { IsAdminOnly = true, IsAdvanced = true };

            // Difficulty multiplies each anchor to give the target damage that Tiers.ScaleFor
            // raises creatures toward. At 1.9, the Swamp target is 54 × 1.9 = 102.6.
            ConfigEntry<float> difficulty = Config.Bind("Difficulty", "Difficulty", 1.9f, new ConfigDescription(
                "How hard creatures hit. Higher means every creature is pulled further toward what its biome expects of your armour - though never all the way, so the weak stay weaker than the strong. 1.5 is forgiving, 1.9 normal, 2.1 demanding. Going high is safe here: creatures are moved proportionally, so a large value lifts the whole biome rather than pushing its hardest hitters past the point where your shield still works.",
                new AcceptableValueRange<float>(1f, 3f), Primary()));
            ConfigEntry<bool> removeStarDamage = Config.Bind("Difficulty", "RemoveStarDamage", true, new ConfigDescription(
                "Stars no longer add damage. Vanilla gives +50% per star, which is what turns a starred creature into a one-shot once its hit passes twice your armour. Off restores vanilla star damage.",
                null, AdminOnly()));

            // Nine slots let a tier number index its biome directly. Slot 0 stays null, and
            // Tiers.Anchor only reads slots 1 to 8.
            ConfigEntry<float>[] anchors = new ConfigEntry<float>[9];
            string[] biomeName = { null, "Meadows", "BlackForest", "Swamp", "Mountain", "Plains", "Mistlands", "AshLands", "DeepNorth" };
            float[] defaultAnchors = { 0f, 18f, 36f, 54f, 72f, 90f, 108f, 142f, 160f };

            for (int i = 1; i <= 8; i++)
            {
                anchors[i] = Config.Bind("Anchors", biomeName[i], defaultAnchors[i], new ConfigDescription(
                    "Armour a prepared player is expected to have in " + biomeName[i] + ". Raise it to make that biome harder, lower it to make it easier. Change this to fix one biome, not to change overall difficulty.",
                    new AcceptableValueRange<float>(1f, 1000f), Advanced()));
            }
            // Open-water spawns use the Swamp anchor by default.
            ConfigEntry<int> ocean = Config.Bind("Anchors", "OceanTier", 3, new ConfigDescription(
                "Which biome's anchor to use for creatures that spawned in open water, since the ocean has no gear of its own.",
                new AcceptableValueRange<int>(1, 8), Advanced()));
            // Tier 0 makes Tiers.Anchor return 0, so ScaleFor returns 1 and the hit is left
            // unchanged.
            ConfigEntry<int> unknown = Config.Bind("Anchors", "UnknownTier", 0, new ConfigDescription(
                "Which anchor to use when a creature's biome cannot be determined, which mainly means spawns inside dungeons. 0 leaves those creatures at their vanilla damage.",
                new AcceptableValueRange<int>(0, 8), Advanced()));

            ConfigEntry<bool> logScaling = Config.Bind("Debug", "LogScaling", false, new ConfigDescription(
                "Write one line to the log the first time each creature type is scaled, saying its biome, its own damage and what it was scaled to."));

            // Passing the plugin's logger lets Baseline report through Tiers.Log.
            Tiers.Bind(difficulty, anchors, ocean, unknown, removeStarDamage, logScaling, Logger);
        }
    }
}
