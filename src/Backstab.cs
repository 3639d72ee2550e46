/*
 * Multiplies a player's hit by its backstab bonus when it strikes an alerted creature from behind,
 * and plays that creature's backstab effect. The creature's own backstab timestamp, reached
 * through a field reference, limits this to once every 300 seconds per creature.
 */
using HarmonyLib;
using UnityEngine;

namespace TippingPoint
{
    // A player striking an alerted creature from behind still lands the backstab bonus, at most
    // once per cooldown for each creature.
    internal static class Backstab
    {
        private const float CooldownSeconds = 300f;

        public static void TryOpenSide(Character victim, Character attacker, HitData hit)
        {
            if (attacker == null || !attacker.IsPlayer()) { return; }
            if (hit.m_backstabBonus <= 1f) { return; }

            BaseAI ai = victim.GetComponent<BaseAI>();
            if (ai == null) { return; }

            if (!ai.IsAlerted()) { return; }

            // A positive dot product means the hit travels the way the victim faces, so it landed
            // from behind.
            if (Vector3.Dot(hit.m_dir, victim.transform.forward) <= 0f) { return; }

            if (Time.time - BackstabTime(victim) <= CooldownSeconds) { return; }
            BackstabTime(victim) = Time.time;

            hit.ApplyModifier(hit.m_backstabBonus);

            victim.m_backstabHitEffects.Create(
                hit.m_point, Quaternion.identity, victim.transform, 1f, -1, attacker.GetZDOID());
        }
        private static readonly AccessTools.FieldRef<Character, float> BackstabTime =
            AccessTools.FieldRefAccess<Character, float>("m_backstabTime");
    }
}
