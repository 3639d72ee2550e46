/*
 * Turns a creature's star level into speed, size and attack-rate multipliers. Level 1 gets none,
 * and each level above it adds 3% speed and 2% size.
 */
using UnityEngine;

namespace TippingPoint
{
    internal static class Stars
    {
        private const float SpeedPerStar = 0.03f;
        private const float SizePerStar = 0.02f;
        private const float AttackRatePerStar = 0.1f;

        private const float MaxAttackRate = 2f;

        private static int ExtraStars(int level) => Mathf.Max(0, level - 2);

        public static float SpeedMultiplier(int level) =>
            1f + SpeedPerStar * Mathf.Max(0, level - 1);

        public static float SizeMultiplier(int level) =>
            1f + SizePerStar * Mathf.Max(0, level - 1);

        // The fraction of the attack interval the timer is moved towards ready.
        public static float CooldownCut(int level)
        {
            float rate = Mathf.Min(MaxAttackRate, 1f + AttackRatePerStar * ExtraStars(level));
            // Moving the timer back by (rate-1)/rate of the interval leaves 1/rate of it to wait.
            // Level 5 gives rate 1.3 and a cut of about 0.23.
            return rate <= 1f ? 0f : (rate - 1f) / rate;
        }
    }
}
