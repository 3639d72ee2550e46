using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace TippingPoint
{
    [HarmonyPatch(typeof(Character), "RPC_Damage")]
    internal static class CharacterDamagePatch
    {
        private static void Prefix(Character __instance, HitData hit)
        {
            // Ready is false until config is bound; hits that arrive earlier pass through
            // unchanged.
            if (!Tiers.Ready || hit == null) { return; }

            // Owner only, so each hit is modified exactly once.
            if (!__instance.IsOwner()) { return; }

            Character attacker = hit.GetAttacker();

            // Creature to player: scaled to the tier the creature was spawned in.
            if (__instance.IsPlayer())
            {
                // Players are never backstabbed or stagger-damped by this patch; they only receive
                // scaled creature damage.
                ScaleCreatureDamage(attacker, hit);
                return;
            }

            Backstab.TryOpenSide(__instance, attacker, hit);
            SuppressStaggerBonus(__instance, hit);
        }

        private static void SuppressStaggerBonus(Character victim, HitData hit)
        {
            // GetLevel is the star level here, not the biome tier; zero-star and one-star
            // creatures are skipped.
            int level = victim.GetLevel();
            if (level < 3) { return; }
            if (!victim.IsStaggering()) { return; }

            // Halves the whole hit, not only its stagger, while the victim is already staggering.
            hit.ApplyModifier(0.5f);
        }

        private static void ScaleCreatureDamage(Character attacker, HitData hit)
        {
            // Bosses keep their own damage, whether flagged by field or by faction.
            if (attacker == null || attacker.IsPlayer() || attacker.m_boss
                || attacker.GetFaction() == Character.Faction.Boss) { return; }

            int tier = Tiers.TierOf(attacker);
            float baseline = Baseline.For(attacker);
            // No weapon was measured, so the hit stays at vanilla.
            if (baseline <= 0f) { return; }

            float factor = Tiers.ScaleFor(baseline, tier);
            // Skips the modifier when the scale is one, which ScaleFor returns for unscaled cases.
            if (Mathf.Approximately(factor, 1f)) { return; }

            hit.ApplyModifier(factor);
        }
    }

    // A creature's damage is measured from its own prefab: its hardest weapon times the hardest
    // attack it carries. Because this is a measurement rather than a table, it stays correct as
    // creatures are added or re-tuned.
    internal static class Baseline
    {
        /// <summary>
        /// Keyed by prefab name, so one measurement serves every clone of a creature for the
        /// session.
        /// </summary>
        private static readonly Dictionary<string, float> cache = new Dictionary<string, float>();

        public static float For(Character character)
        {
            string name = Name(character);
            if (name == null) { return 0f; }

            // A cached zero also short-circuits here, so a creature with no weapon is measured
            // once.
            if (cache.TryGetValue(name, out float cached)) { return cached; }

            GameObject prefab = ZNetScene.instance != null ? ZNetScene.instance.GetPrefab(name) : null;
            Humanoid humanoid = prefab != null ? prefab.GetComponent<Humanoid>() : null;
            // Only Humanoid prefabs carry weapons; others return 0 without caching and are looked
            // up again next time.
            if (humanoid == null) { return 0f; }

            float max = 0f;

            Consider(humanoid.m_defaultItems, ref max);
            Consider(humanoid.m_randomWeapon, ref max);

            if (humanoid.m_randomSets != null)
            {
                foreach (Humanoid.ItemSet set in humanoid.m_randomSets)
                {
                    if (set != null) { Consider(set.m_items, ref max); }
                }
            }
            if (humanoid.m_randomItems != null)
            {
                foreach (Humanoid.RandomItem item in humanoid.m_randomItems)
                {
                    if (item != null) { ConsiderOne(item.m_prefab, ref max); }
                }
            }

            // Unarmed attacks are held in a weapon slot rather than handed out as items.
            if (humanoid.m_unarmedWeapon != null) { ConsiderItem(humanoid.m_unarmedWeapon, ref max); }

            // Logging happens only on this first measurement, once per prefab name.
            cache[name] = max;
            if (Tiers.LogScaling)
            {
                int tier = Tiers.TierOf(character);
                Tiers.Log.LogInfo($"{name}: tier {tier}, own damage {max:0.#}, scaled to {Tiers.TargetDamage(tier):0.#}"
                    + (max <= 0f ? " - no weapon found, left at vanilla" : string.Empty));
            }
            return max;
        }

        private static void Consider(GameObject[] items, ref float max)
        {
            if (items == null) { return; }
            foreach (GameObject item in items) { ConsiderOne(item, ref max); }
        }

        private static void ConsiderOne(GameObject item, ref float max)
        {
            ConsiderItem(item != null ? item.GetComponent<ItemDrop>() : null, ref max);
        }

        private static void ConsiderItem(ItemDrop drop, ref float max)
        {
            if (drop == null || drop.m_itemData?.m_shared == null) { return; }

            float attack = HardestAttack(drop.m_itemData.m_shared);
            // Example: 20 slash times an attack multiplier of 1.5 gives a baseline of 30.
            float value = PlayerFacingDamage(drop.m_itemData.GetDamage()) * attack;
            if (value > max) { max = value; }
        }

        // The larger attack multiplier of the two; a secondary attack only counts when it has an
        // animation to play.
        private static float HardestAttack(ItemDrop.ItemData.SharedData shared)
        {
            // Starting at 1 means an attack multiplier below 1 never lowers the measured damage.
            float mult = 1f;
            if (shared.m_attack != null) { mult = Mathf.Max(mult, shared.m_attack.m_damageMultiplier); }
            if (shared.m_secondaryAttack != null
                && !string.IsNullOrEmpty(shared.m_secondaryAttack.m_attackAnimation))
            {
                mult = Mathf.Max(mult, shared.m_secondaryAttack.m_damageMultiplier);
            }
            return mult;
        }

        private static float PlayerFacingDamage(HitData.DamageTypes d)
        {
            // Every damage type a hit can carry to the player is summed; chop and pickaxe damage
            // are left out.
            return d.m_blunt + d.m_slash + d.m_pierce
                 + d.m_fire + d.m_frost + d.m_lightning + d.m_poison + d.m_spirit;
        }

        private static string Name(Character character)
        {
            if (character == null) { return null; }
            string n = character.gameObject.name;
            // i > 0 keeps a name that begins with "(Clone)" whole rather than returning an empty
            // string.
            int i = n.IndexOf("(Clone)");
            return i > 0 ? n.Substring(0, i) : n;
        }
    }

    [HarmonyPatch(typeof(Attack), "GetLevelDamageFactor")]
    internal static class StarDamagePatch
    {
        // Creatures only; players keep their level damage.
        private static readonly AccessTools.FieldRef<Attack, Humanoid> CharacterOf =
            AccessTools.FieldRefAccess<Attack, Humanoid>("m_character");

        private static void Postfix(Attack __instance, ref float __result)
        {
            if (!Tiers.Ready || !Tiers.RemoveStarDamage) { return; }
            Humanoid attacker = CharacterOf(__instance);
            if (attacker == null || attacker.IsPlayer()) { return; }
            // Flattens the star multiplier to 1 for creatures, so starred creatures hit like
            // zero-star ones.
            __result = 1f;
        }
    }

    // Stamps a spawn's tier onto the creature the moment its AI exists.
    [HarmonyPatch(typeof(BaseAI), "Awake")]
    internal static class BaseAiAwakePatch
    {
        private static void Postfix(BaseAI __instance)
        {
            if (!Tiers.Ready) { return; }
            // Runs on every client, but Stamp writes only on the owner.
            Tiers.Stamp(__instance.GetComponent<Character>());
        }
    }

    // A creature whose stagger bar is smaller than its tier's floor fills it as slowly as if the bar
    // were the floor's size.
    [HarmonyPatch(typeof(Character), "AddStaggerDamage")]
    internal static class StaggerFloorPatch
    {
        private static void Prefix(Character __instance, ref float damage)
        {
            if (!Tiers.Ready || damage <= 0f || __instance.IsPlayer()) { return; }

            float floor = Tiers.StaggerFloor(Tiers.TierOf(__instance));
            if (floor <= 0f) { return; }

            // The creature's own stagger bar size, before the floor is applied.
            float unfloored = __instance.GetMaxHealth() * __instance.m_staggerDamageFactor;
            if (unfloored <= 0f || unfloored >= floor) { return; }

            // Example: a bar of 30 under a floor of 72 scales stagger damage by 30/72, about 0.42.
            damage = damage * (unfloored / floor);
        }
    }

    // With star damage removed, stars make a creature faster and larger instead.
    [HarmonyPatch(typeof(Character), "Awake")]
    internal static class StarSpeedPatch
    {
        private static void Postfix(Character __instance)
        {
            if (!Tiers.Ready || !Tiers.RemoveStarDamage || __instance.IsPlayer()) { return; }

            int level = __instance.GetLevel();
            // Zero- and one-star creatures keep their stats.
            if (level <= 1) { return; }

            float speed = Stars.SpeedMultiplier(level);
            __instance.m_speed *= speed;
            __instance.m_runSpeed *= speed;
            __instance.m_turnSpeed *= speed;

            // Indoors the creature keeps its size.
            if (!__instance.InInterior())
            {
                __instance.transform.localScale *= Stars.SizeMultiplier(level);
            }
        }
    }

    // With star damage removed, higher stars also attack more often: moving the last attack time
    // back shortens the wait before the next one.
    [HarmonyPatch(typeof(MonsterAI), "DoAttack")]
    internal static class StarAttackRatePatch
    {
        private static void Postfix(MonsterAI __instance, bool __result)
        {
            if (!__result || !Tiers.Ready || !Tiers.RemoveStarDamage) { return; }

            Character c = __instance.GetComponent<Character>();
            if (c == null) { return; }

            float cut = Stars.CooldownCut(c.GetLevel());
            if (cut <= 0f) { return; }

            ItemDrop.ItemData weapon = (c as Humanoid)?.GetCurrentWeapon();
            if (weapon?.m_shared == null) { return; }

            // Example: interval 2 seconds with cut 0.167 moves the timer back about 0.33 seconds.
            weapon.m_lastAttackTime -= weapon.m_shared.m_aiAttackInterval * cut;
        }
    }
}
