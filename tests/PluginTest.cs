using System;
using System.Collections.Generic;
using System.IO;
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;
using Xunit;

// The game's state and the settings are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class PluginTest : IDisposable
{
    // Loaded once for the run, as the loader does: a second Awake would patch the game twice.
    protected static readonly BaseUnityPlugin Plugin;

    private readonly List<Action> m_restore = new List<Action>();

    static PluginTest()
    {
        string folder = Path.Combine("BepInEx", "config");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "peldelia.TippingPoint.cfg"),
            "[Difficulty]\nDifficulty = 2\n\n[Anchors]\n# Above the range, so kept at 8.\nOceanTier = 12\n");
        Plugin = Host.LoadPlugin();
        Host.CreateWorld();
    }

    // As an in-game settings manager does; put back once the test is over.
    protected void Set<T>(string section, string key, T value)
    {
        Assert.True(Plugin.Config.TryGetEntry(section, key, out ConfigEntry<T> entry));
        T old = entry.Value;
        entry.Value = value;
        m_restore.Add(() => entry.Value = old);
    }

    public void Dispose()
    {
        m_restore.ForEach(restore => restore());
    }

    // A creature of a new prefab, whose weapon deals this much slash, at the given distance from the
    // world's centre: the world generator's rings are 1000 wide, from Meadows out to Ocean.
    protected static Humanoid Creature(string prefab, float slash, float x, int level = 1, long owner = ZDO.LocalPeer)
    {
        Host.AddPrefab(prefab, Host.Weapon(prefab + "_weapon", slash, 1f));
        return Host.Spawn<Humanoid>(prefab, new Vector3(x, 0f, 0f), level, owner);
    }

    // What lands of a creature's hit on a player.
    protected static float OnPlayer(Character attacker, float slash, long playerOwner = ZDO.LocalPeer)
    {
        HitData hit = Host.Hit(attacker, slash);
        Host.Spawn<Player>("Player", new Vector3(0f, 0f, 0f), owner: playerOwner).Damage(hit);
        return hit.GetTotalDamage();
    }

    protected static float Backstab(Character victim, Character attacker, Vector3 dir)
    {
        HitData hit = Host.Hit(attacker, 10f, dir);
        hit.m_backstabBonus = 3f;
        victim.Damage(hit);
        return hit.GetTotalDamage();
    }
}
