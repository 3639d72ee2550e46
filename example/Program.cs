// Starts the plug-in as the game would, then lets the game's events happen once and prints each
// result with the numbers that make it.
using System;
using UnityEngine;

internal static class Program
{
    private static void Main()
    {
        // The plug-in is loaded first, so it is in place before any world, prefab or creature
        // exists for it to act on.
        Host.LoadPlugin();
        Host.CreateWorld();
        // Tiles at x 0 and 2500 make one Meadows and one Swamp area, and every spawn below falls
        // in one of them by its x.
        Host.AddTile(Heightmap.Biome.Meadows, new Vector3(0f, 0f, 0f));
        Host.AddTile(Heightmap.Biome.Swamp, new Vector3(2500f, 0f, 0f));
        // Each weapon is a base damage and an attack multiplier, so the skeleton's sword comes to
        // 20 x 1.5 = 30, the hit it deals below.
        Host.AddPrefab("Wolf", Host.Weapon("Wolf_bite", 10f, 1f));
        Host.AddPrefab("Skeleton", Host.Weapon("Skeleton_sword", 20f, 1.5f));
        Time.time = 100f;

        Player player = Host.Spawn<Player>("Player", new Vector3(0f, 0f, 5f));
        Humanoid skeleton = Host.Spawn<Humanoid>("Skeleton", new Vector3(2500f, 0f, 0f));
        Humanoid wolf = Host.Spawn<Humanoid>("Wolf", new Vector3(10f, 0f, 0f));
        // Level 3 means two stars, and the zero-star wolf above is what the later prints compare
        // it against.
        Humanoid starred = Host.Spawn<Humanoid>("Wolf", new Vector3(-10f, 0f, 0f), level: 3);

        HitData slash = Host.Hit(skeleton, 30f);
        player.Damage(slash);
        Console.WriteLine($"A swamp skeleton (sword 20 x attack 1.5) hits the player for 30: {slash.GetTotalDamage():0.#} lands, health {player.GetHealth():0.#} of {player.GetMaxHealth():0}");

        // The wolf is alerted and hit along its own forward vector, so from behind. The bonus of 3
        // should apply only to the first hit, giving 30, and the second hit stays at 10 while the
        // backstab cooldown runs.
        wolf.GetComponent<BaseAI>().SetAlerted(true);
        for (int i = 1; i <= 2; i++)
        {
            HitData stab = Host.Hit(player, 10f, wolf.transform.forward);
            stab.m_backstabBonus = 3f;
            wolf.Damage(stab);
            Console.WriteLine($"The player hits an alerted wolf from behind for 10 (backstab bonus 3), hit {i} within the cooldown: {stab.GetTotalDamage():0.#}");
        }

        // The 50 makes the two-star wolf stagger first, so the hit of 10 that follows lands halved
        // at 5.
        starred.Damage(Host.Hit(player, 50f));
        HitData onStaggered = Host.Hit(player, 10f);
        starred.Damage(onStaggered);
        Console.WriteLine($"A hit of 10 on a two-star wolf staggering ({starred.IsStaggering()}): {onStaggered.GetTotalDamage():0.#}");

        // The same hit of 60 lands in two biomes. In the Swamp it is weighed against a higher
        // floor and fills the bar more slowly, while the printed bar is the unweighed max health
        // times the stagger factor.
        foreach (float x in new[] { 0f, 2500f })
        {
            Humanoid target = Host.Spawn<Humanoid>("Wolf", new Vector3(x, 0f, 20f));
            target.Damage(Host.Hit(player, 60f));
            Console.WriteLine($"A hit of 60 on a wolf in {Heightmap.FindBiome(target.transform.position)}, stagger bar {target.GetMaxHealth() * target.m_staggerDamageFactor:0}: staggering {target.IsStaggering()}");
        }

        Attack attack = new Attack();
        attack.Start(starred);
        Console.WriteLine($"The two-star wolf: level damage factor {attack.GetLevelDamageFactor():0.##}, speed {starred.m_speed:0.##} (zero stars {wolf.m_speed:0.##}), size {starred.transform.localScale.x:0.##}");

        foreach (Humanoid attacker in new[] { wolf, starred })
        {
            // The next allowed time adds the weapon's interval to the time of this attack. For the
            // level 3 wolf, its higher attack rate shortens that wait.
            attacker.GetComponent<MonsterAI>().DoAttack();
            ItemDrop.ItemData weapon = attacker.GetCurrentWeapon();
            Console.WriteLine($"A level {attacker.GetLevel()} wolf attacks at {Time.time:0.##} s, interval {weapon.m_shared.m_aiAttackInterval:0.##} s: it may attack again from {weapon.m_lastAttackTime + weapon.m_shared.m_aiAttackInterval:0.##} s");
        }
    }
}
