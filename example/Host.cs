// The host's part, as the mod loader and the game play it: loading the plug-in, setting up a small
// world, and spawning characters in it.
using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using UnityEngine;

internal static class Host
{
    // As the mod loader does: the plug-in's BaseUnityPlugin class is found in its assembly and added
    // to a GameObject, which runs its Awake.
    public static BaseUnityPlugin LoadPlugin()
    {
        Type type = Assembly.Load("TippingPoint").GetTypes().First(t => typeof(BaseUnityPlugin).IsAssignableFrom(t));
        return (BaseUnityPlugin)new GameObject("BepInEx_Manager").AddComponent(type);
    }

    public static void CreateWorld()
    {
        new GameObject("_ZNetScene").AddComponent<ZNetScene>();
        WorldGenerator.instance = new WorldGenerator();
    }

    public static void AddTile(Heightmap.Biome biome, Vector3 centre)
    {
        GameObject tile = new GameObject("Terrain");
        tile.transform.position = centre;
        tile.AddComponent<Heightmap>().m_biome = biome;
    }

    public static GameObject Weapon(string name, float slash, float attackMultiplier)
    {
        ItemDrop drop = new GameObject(name).AddComponent<ItemDrop>();
        drop.m_itemData.m_shared.m_damages.m_slash = slash;
        drop.m_itemData.m_shared.m_attack.m_damageMultiplier = attackMultiplier;
        drop.m_itemData.m_shared.m_aiAttackInterval = 2f;
        return drop.gameObject;
    }

    // A creature prefab, registered with the scene, that carries the given items.
    public static Humanoid AddPrefab(string name, params GameObject[] items)
    {
        GameObject prefab = new GameObject(name);
        ZNetScene.instance.m_prefabs.Add(prefab);
        Humanoid creature = prefab.AddComponent<Humanoid>();
        creature.m_defaultItems = items;
        return creature;
    }

    // As the game spawns a clone of a prefab: the ZDO, with the level and the owner, comes first,
    // so the character wakes knowing them; then it holds its first item, and a creature gets its AI.
    public static T Spawn<T>(string prefab, Vector3 at, int level = 1, long owner = ZDO.LocalPeer) where T : Humanoid
    {
        GameObject clone = new GameObject(prefab + "(Clone)");
        clone.transform.position = at;
        ZDO zdo = clone.AddComponent<ZNetView>().GetZDO();
        zdo.Set("level", level);
        zdo.SetOwner(owner);
        T character = clone.AddComponent<T>();
        GameObject[] items = ZNetScene.instance.GetPrefab(prefab)?.GetComponent<Humanoid>().m_defaultItems;
        if (items?.Length > 0)
        {
            character.m_rightItem = new ItemDrop.ItemData { m_shared = items[0].GetComponent<ItemDrop>().m_itemData.m_shared };
        }
        if (!character.IsPlayer()) { clone.AddComponent<MonsterAI>(); }
        return character;
    }

    public static HitData Hit(Character attacker, float slash, Vector3 dir = default)
    {
        HitData hit = new HitData { m_dir = dir };
        hit.m_damage.m_slash = slash;
        hit.SetAttacker(attacker);
        return hit;
    }
}
