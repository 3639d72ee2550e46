/*
 * Checks the plug-in's jobs one test at a time, each driven through the calls the game would make:
 * Damage, DoAttack, Attack.Start and the spawn that wakes a creature. The PluginTest helpers build
 * creatures, hit them and change settings, and the x where a creature spawns picks its biome tile.
 * Set acts on the live settings, so an object built before it already sees the new value on its
 * next call. Time.time is moved by hand wherever a cooldown or interval has to pass.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// One test a job of the plug-in, each reached through the game's own calls.
public class JobTests : PluginTest
{
    [Fact]
    public void AwakeBindsTheSettingsFile()
    {
        // In the ocean ring: OceanTier 12 from the file is kept at 8, DeepNorth's anchor 160, and
        // the file's Difficulty 2 makes the target 320; 40 x (320 / 40)^0.6.
        Humanoid swimmer = Creature("Swimmer", 40f, 8500f);
        Assert.Equal(139.29f, OnPlayer(swimmer, 40f), 2);
    }

    [Fact]
    public void CreatureHitIsRaisedPartWayTowardItsBiome()
    {
        // Mountain's anchor 72 x 2 is 144 against a sword of 20 x attack 1.5: 30 x 4.8^0.6.
        Host.AddPrefab("Climber", Host.Weapon("Climber_sword", 20f, 1.5f));
        Humanoid climber = Host.Spawn<Humanoid>("Climber", new Vector3(3500f, 0f, 0f));
        Assert.Equal(76.89f, OnPlayer(climber, 30f), 2);
    }

    [Fact]
    public void WakingCreatureKeepsItsSpawnTier()
    {
        Humanoid wanderer = Creature("Wanderer", 10f, 1500f);
        // The tier comes from the spawn point at x 1500 and is stored on the creature's ZDO under
        // tp_tier, which is what lets it outlast a move.
        Assert.Equal(2, wanderer.GetComponent<ZNetView>().GetZDO().GetInt("tp_tier", 0));

        // Into the Plains, still scaled to BlackForest's 36 x 2.
        wanderer.transform.position = new Vector3(4500f, 0f, 0f);
        // 10 x (72 / 10)^0.6 = 32.69, so the Plains anchor plays no part.
        Assert.Equal(32.69f, OnPlayer(wanderer, 10f), 2);
    }

    [Fact]
    public void BackstabOnAlertedCreatureOncePerCooldown()
    {
        Humanoid victim = Creature("Watcher", 10f, 100f);
        victim.GetComponent<BaseAI>().SetAlerted(true);
        Player player = Host.Spawn<Player>("Player", new Vector3(100f, 0f, -2f));
        Time.time = 1000f;

        // The first stab is 10 x bonus 3 = 30. The second, at the same time, gets no bonus, and
        // 301 s later the bonus is back.
        Assert.Equal(30f, Backstab(victim, player, victim.transform.forward));
        Assert.Equal(10f, Backstab(victim, player, victim.transform.forward));
        Time.time += 301f;
        Assert.Equal(30f, Backstab(victim, player, victim.transform.forward));
    }

    [Fact]
    public void HitOnStaggeringTwoStarCreatureIsHalved()
    {
        Humanoid twoStars = Creature("Staggerer", 10f, 200f, level: 3);
        Humanoid oneStar = Host.Spawn<Humanoid>("Staggerer", new Vector3(200f, 0f, 0f), level: 2);
        foreach (Humanoid victim in new[] { twoStars, oneStar })
        {
            victim.Damage(Host.Hit(null, 50f));
            Assert.True(victim.IsStaggering());
        }

        // Both creatures are staggering, but only the two-star one halves the next hit.
        HitData onTwoStars = Host.Hit(null, 10f);
        twoStars.Damage(onTwoStars);
        HitData onOneStar = Host.Hit(null, 10f);
        oneStar.Damage(onOneStar);
        Assert.Equal(5f, onTwoStars.GetTotalDamage());
        Assert.Equal(10f, onOneStar.GetTotalDamage());
    }

    [Fact]
    public void StaggerUnderTheFloorFillsTheBarSlower()
    {
        // Bar 100 x 0.5 = 50 in the Swamp, whose floor is BlackForest's 36 x 2 = 72: 60 counts as
        // 41.7, and 15 more as 10.4.
        Humanoid victim = Creature("Sluggard", 10f, 2500f);
        victim.Damage(Host.Hit(null, 60f));
        Assert.False(victim.IsStaggering());
        victim.Damage(Host.Hit(null, 15f));
        // Together the two hits count 41.7 + 10.4 = 52.1, which passes the bar of 50.
        Assert.True(victim.IsStaggering());
    }

    [Fact]
    public void RemoveStarDamageFlattensTheLevelFactor()
    {
        Attack attack = new Attack();
        attack.Start(Creature("Brute", 10f, 300f, level: 3));
        Assert.Equal(1f, attack.GetLevelDamageFactor());

        Set("Difficulty", "RemoveStarDamage", false);
        // The same Attack gives 2 once the option is off, so the factor is read from the setting
        // on every call.
        Assert.Equal(2f, attack.GetLevelDamageFactor());
    }

    [Fact]
    public void StarredCreatureWakesFasterAndLargerButNotIndoors()
    {
        Humanoid outdoors = Creature("Runner", 10f, 400f, level: 3);
        // Height 5000 makes this the indoor spawn: it still gets the faster speed, but its scale
        // stays at 1.
        Humanoid indoors = Host.Spawn<Humanoid>("Runner", new Vector3(400f, 5000f, 0f), level: 3);

        Assert.Equal(2.12f, outdoors.m_speed, 4);
        Assert.Equal(6.36f, outdoors.m_runSpeed, 4);
        Assert.Equal(318f, outdoors.m_turnSpeed, 3);
        Assert.Equal(1.04f, outdoors.transform.localScale.y, 4);
        Assert.Equal(2.12f, indoors.m_speed, 4);
        Assert.Equal(1f, indoors.transform.localScale.y);
    }

    [Fact]
    public void ThreeStarLevelAttacksSooner()
    {
        // Level 3 attacks at rate 1.1, so 2 x 0.1 / 1.1 = 0.18 s of the 2 s interval is cut.
        MonsterAI starred = Creature("Biter", 10f, 500f, level: 3).GetComponent<MonsterAI>();
        MonsterAI plain = Host.Spawn<Humanoid>("Biter", new Vector3(500f, 0f, 0f)).GetComponent<MonsterAI>();
        Time.time = 2000f;
        Assert.True(starred.DoAttack());
        Assert.True(plain.DoAttack());

        // At 1.9 s on, the starred creature's wait of 2 - 0.18 = 1.82 s is over, but the plain
        // one's 2 s wait is not.
        Time.time = 2001.9f;
        Assert.True(starred.DoAttack());
        Assert.False(plain.DoAttack());
    }

    [Fact]
    public void LogScalingWritesOneLinePerCreatureType()
    {
        Set("Debug", "LogScaling", true);
        Humanoid logged = Creature("Logged", 10f, 600f);
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            // Two hits on the same creature type must give just one line. The console is put back
            // in finally, so a failing call cannot leave later output captured.
            OnPlayer(logged, 10f);
            OnPlayer(logged, 10f);
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Equal("[Info   :Tipping Point] Logged: tier 1, own damage 10, scaled to 36" + Environment.NewLine, log.ToString());
    }
}
