using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace TippingPoint
{
    // Anchors are the armour a prepared player is expected to have in each biome.
    internal static class Tiers
    {
        // Which anchor a creature is matched against is decided by where it was spawned, and recorded
        // with it - see Stamp.
        private static readonly int TierKey = "tp_tier".GetStableHashCode();

        // The scale is raised only part of the way toward the target.
        private const float Compression = 0.6f;

        /// <summary>
        /// All entries are null until Bind runs; Ready reports that.
        /// </summary>
        private static ConfigEntry<float> difficulty;
        private static ConfigEntry<float>[] anchors;
        private static ConfigEntry<int> oceanTier;
        private static ConfigEntry<int> unknownTier;

        private static ConfigEntry<bool> removeStarDamage;
        private static ConfigEntry<bool> logScaling;

        private static ManualLogSource log;

        /// <summary>
        /// A constant that nothing in these files reads.
        /// </summary>
        public const bool OpenSideBackstab = true;

        public static bool Ready => anchors != null;
        public static float Difficulty => difficulty.Value;
        public static bool RemoveStarDamage => removeStarDamage.Value;
        public static bool LogScaling => logScaling.Value;
        public static ManualLogSource Log => log;

        public static void Bind(
            ConfigEntry<float> difficultyEntry,
            ConfigEntry<float>[] anchorEntries,
            ConfigEntry<int> oceanTierEntry,
            ConfigEntry<int> unknownTierEntry,
            ConfigEntry<bool> removeStarDamageEntry,
            ConfigEntry<bool> logScalingEntry,
            ManualLogSource logger)
        {
            difficulty = difficultyEntry;
            anchors = anchorEntries;
            oceanTier = oceanTierEntry;
            unknownTier = unknownTierEntry;
            removeStarDamage = removeStarDamageEntry;
            logScaling = logScalingEntry;
            log = logger;
        }

        // anchors is null only before CreateConfig has run.
        public static float Anchor(int tier) =>
            tier >= 1 && tier <= 8 ? anchors[tier].Value : 0f;

        public static float TargetDamage(int tier) => Anchor(tier) * Difficulty;

        // Only creatures that hit softer than their biome expects are raised, and only part of the
        // way; none is ever lowered.
        public static float ScaleFor(float baseline, int tier)
        {
            float target = TargetDamage(tier);
            if (target <= 0f || baseline <= 0f) { return 1f; }

            float ratio = target / baseline;
            // Example: target 72 over baseline 30 is 2.4, and 2.4^0.6 is about 1.69.
            return ratio > 1f ? Mathf.Pow(ratio, Compression) : 1f;
        }

        public static float StaggerFloor(int tier)
        {
            if (tier < 2 || tier > 8) { return 0f; }
            // The floor uses the previous biome's anchor doubled; Meadows and unknown tiers get
            // none.
            return Anchor(tier - 1) * 2f;
        }

        // Remembered on the creature's ZDO once measured, so it keeps the tier it was first given.
        public static int TierOf(Character character)
        {
            ZDO z = ZdoOf(character);
            if (z == null) { return 0; }

            int remembered = z.GetInt(TierKey, 0);
            // Zero means no tier stored, which is why a measured zero is never written.
            if (remembered != 0) { return remembered; }

            int measured = TierAt(character.transform.position);
            // Only the owner may write the ZDO; others use the measurement without storing it.
            if (measured != 0 && character.IsOwner())
            {
                z.Set(TierKey, measured);
            }
            return measured;
        }

        // Owner only, so it is written once; the write reaches every other client through the
        // normal ZDO sync.
        public static void Stamp(Character character)
        {
            if (character == null || !character.IsOwner()) { return; }

            ZDO z = ZdoOf(character);
            // An existing tier is never overwritten, so a creature that wanders keeps its spawn
            // tier.
            if (z == null || z.GetInt(TierKey, 0) != 0) { return; }

            int measured = TierAt(character.transform.position);
            if (measured != 0) { z.Set(TierKey, measured); }
        }

        private static ZDO ZdoOf(Character character)
        {
            if (character == null) { return null; }
            ZNetView nv = character.GetComponent<ZNetView>();
            return nv != null && nv.IsValid() ? nv.GetZDO() : null;
        }

        // The world generator is only asked when the heightmap knows no biome at that point.
        private static int TierAt(Vector3 position)
        {
            Heightmap.Biome biome = Heightmap.FindBiome(position);
            if (biome == Heightmap.Biome.None && WorldGenerator.instance != null)
            {
                biome = WorldGenerator.instance.GetBiome(position);
            }
            return TierOf(biome);
        }

        private static int TierOf(Heightmap.Biome biome)
        {
            switch (biome)
            {
                case Heightmap.Biome.Meadows: return 1;
                case Heightmap.Biome.BlackForest: return 2;
                case Heightmap.Biome.Swamp: return 3;
                case Heightmap.Biome.Mountain: return 4;
                case Heightmap.Biome.Plains: return 5;
                case Heightmap.Biome.Mistlands: return 6;
                case Heightmap.Biome.AshLands: return 7;
                case Heightmap.Biome.DeepNorth: return 8;
                case Heightmap.Biome.Ocean: return oceanTier.Value;
                // Dungeons and other unmatched biomes default to 0, which leaves damage at
                // vanilla.
                default: return unknownTier.Value;
            }
        }
    }
}
