// Stand-in for the game's own classes, in the global namespace as the plug-in uses them: plain
// members, and the game's rules that the plug-in's patches act on.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Character : MonoBehaviour
{
    public enum Faction { Monsters, Boss }

    // How long a filled stagger bar keeps the character staggering.
    private const float StaggerSeconds = 1f;

    public float m_health = 100f;
    public float m_staggerDamageFactor = 0.5f;
    public float m_speed = 2f;
    public float m_runSpeed = 6f;
    public float m_turnSpeed = 300f;
    public bool m_boss;
    public Faction m_faction;
    public EffectList m_backstabHitEffects = new EffectList();

    private ZNetView m_nview;
    private int m_level = 1;
    private float m_currentHealth;
    private float m_staggerDamage;
    private float m_staggerEnd;
    // Far in the past, so that no cooldown counts from it; only the plug-in reads it, through
    // reflection.
#pragma warning disable CS0414
    private float m_backstabTime = -99999f;
#pragma warning restore CS0414

    // The level travels with the ZDO, so the character knows its stars as it wakes.
    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        m_level = m_nview != null && m_nview.IsValid() ? m_nview.GetZDO().GetInt("level", 1) : 1;
        m_currentHealth = m_health;
    }

    public virtual bool IsPlayer() => false;
    public bool IsOwner() => m_nview != null && m_nview.IsOwner();
    public ZDOID GetZDOID() => m_nview != null && m_nview.IsValid() ? m_nview.GetZDO().m_uid : default;
    public int GetLevel() => m_level;
    public Faction GetFaction() => m_faction;
    public float GetHealth() => m_currentHealth;
    public float GetMaxHealth() => m_health;
    public bool IsStaggering() => Time.time < m_staggerEnd;
    // The game builds its dungeons high above the world.
    public bool InInterior() => transform.position.y > 4000f;

    // The hit reaches the character's owner, which runs RPC_Damage.
    public void Damage(HitData hit) => RPC_Damage(0L, hit);

    private void RPC_Damage(long sender, HitData hit)
    {
        float damage = hit.GetTotalDamage();
        m_currentHealth -= damage;
        AddStaggerDamage(damage);
    }

    private void AddStaggerDamage(float damage)
    {
        m_staggerDamage += damage;
        if (m_staggerDamage < GetMaxHealth() * m_staggerDamageFactor) { return; }
        m_staggerDamage = 0f;
        m_staggerEnd = Time.time + StaggerSeconds;
    }
}

public class Humanoid : Character
{
    public class ItemSet
    {
        public GameObject[] m_items;
    }

    public class RandomItem
    {
        public GameObject m_prefab;
    }

    public GameObject[] m_defaultItems;
    public GameObject[] m_randomWeapon;
    public ItemSet[] m_randomSets;
    public RandomItem[] m_randomItems;
    public ItemDrop m_unarmedWeapon;
    public ItemDrop.ItemData m_rightItem;

    // What it holds, else its bare hands.
    public ItemDrop.ItemData GetCurrentWeapon() => m_rightItem ?? m_unarmedWeapon?.m_itemData;
}

public class Player : Humanoid
{
    public override bool IsPlayer() => true;
}

public class HitData
{
    public struct DamageTypes
    {
        public float m_blunt, m_slash, m_pierce, m_chop, m_pickaxe, m_fire, m_frost, m_lightning, m_poison, m_spirit;

        public float GetTotal() => m_blunt + m_slash + m_pierce + m_chop + m_pickaxe
            + m_fire + m_frost + m_lightning + m_poison + m_spirit;

        public void Modify(float multiplier)
        {
            m_blunt *= multiplier;
            m_slash *= multiplier;
            m_pierce *= multiplier;
            m_chop *= multiplier;
            m_pickaxe *= multiplier;
            m_fire *= multiplier;
            m_frost *= multiplier;
            m_lightning *= multiplier;
            m_poison *= multiplier;
            m_spirit *= multiplier;
        }
    }

    public DamageTypes m_damage;
    public Vector3 m_point;
    public Vector3 m_dir;
    public float m_backstabBonus = 1f;
    private Character m_attacker;

    public void SetAttacker(Character attacker) => m_attacker = attacker;
    public Character GetAttacker() => m_attacker;
    public float GetTotalDamage() => m_damage.GetTotal();
    public void ApplyModifier(float multiplier) => m_damage.Modify(multiplier);
}

public class BaseAI : MonoBehaviour
{
    private bool m_alerted;

    // The game sets its AI up here; the stand-in has nothing to set up.
    private void Awake()
    {
    }

    public bool IsAlerted() => m_alerted;
    public void SetAlerted(bool alert) => m_alerted = alert;
}

public class MonsterAI : BaseAI
{
    // Attacks only once the weapon's interval has passed since its last attack.
    public bool DoAttack()
    {
        ItemDrop.ItemData weapon = (GetComponent<Character>() as Humanoid)?.GetCurrentWeapon();
        if (weapon == null || Time.time - weapon.m_lastAttackTime < weapon.m_shared.m_aiAttackInterval) { return false; }
        weapon.m_lastAttackTime = Time.time;
        return true;
    }
}

public class Attack
{
    public float m_damageMultiplier = 1f;
    public string m_attackAnimation;
    private Humanoid m_character;

    public void Start(Humanoid character) => m_character = character;

    // The game adds half the damage again for each star.
    public float GetLevelDamageFactor() => m_character == null ? 1f : 1f + 0.5f * (m_character.GetLevel() - 1);
}

public class ItemDrop : MonoBehaviour
{
    public class ItemData
    {
        public class SharedData
        {
            public HitData.DamageTypes m_damages;
            public Attack m_attack = new Attack();
            public Attack m_secondaryAttack = new Attack();
            public float m_aiAttackInterval;
        }

        public SharedData m_shared = new SharedData();
        public float m_lastAttackTime;

        public HitData.DamageTypes GetDamage() => m_shared.m_damages;
    }

    public ItemData m_itemData = new ItemData();
}

public class EffectList
{
    public string[] m_effectPrefabs = new string[0];

    public GameObject[] Create(Vector3 basePos, Quaternion baseRot, Transform baseParent, float scale, int variant, ZDOID creator)
    {
        return Array.ConvertAll(m_effectPrefabs, effect =>
        {
            GameObject created = new GameObject(effect);
            created.transform.position = basePos;
            return created;
        });
    }
}

public struct ZDOID
{
    public ZDOID(long userID, uint id)
    {
        UserID = userID;
        ID = id;
    }

    public long UserID { get; }
    public uint ID { get; }
}

// The game's networked record of an object: int values by key, owned by one peer.
public class ZDO
{
    public const long LocalPeer = 1L;
    private static uint s_lastId;

    public readonly ZDOID m_uid = new ZDOID(LocalPeer, ++s_lastId);
    private readonly Dictionary<int, int> m_ints = new Dictionary<int, int>();
    private long m_owner = LocalPeer;

    public int GetInt(int hash, int defaultValue) => m_ints.TryGetValue(hash, out int value) ? value : defaultValue;
    public int GetInt(string name, int defaultValue) => GetInt(name.GetStableHashCode(), defaultValue);
    public void Set(int hash, int value) => m_ints[hash] = value;
    public void Set(string name, int value) => Set(name.GetStableHashCode(), value);
    public void SetOwner(long uid) => m_owner = uid;
    public bool IsOwner() => m_owner == LocalPeer;
}

public class ZNetView : MonoBehaviour
{
    private ZDO m_zdo;

    // A new object gets a new ZDO, owned by this peer.
    private void Awake()
    {
        m_zdo = new ZDO();
    }

    public bool IsValid() => m_zdo != null;
    public ZDO GetZDO() => m_zdo;
    public bool IsOwner() => m_zdo != null && m_zdo.IsOwner();
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new List<GameObject>();

    private void Awake()
    {
        instance = this;
    }

    public GameObject GetPrefab(string name) => m_prefabs.Find(prefab => prefab.name == name);
}

// A terrain tile, centred on its position.
public class Heightmap : MonoBehaviour
{
    public enum Biome { None, Meadows, BlackForest, Swamp, Mountain, Plains, Mistlands, AshLands, DeepNorth, Ocean }

    private static readonly List<Heightmap> s_tiles = new List<Heightmap>();

    public Biome m_biome;
    public float m_width = 64f;

    private void Awake()
    {
        s_tiles.Add(this);
    }

    public static Biome FindBiome(Vector3 point)
    {
        foreach (Heightmap tile in s_tiles)
        {
            Vector3 centre = tile.transform.position;
            if (Math.Abs(point.x - centre.x) <= tile.m_width / 2f && Math.Abs(point.z - centre.z) <= tile.m_width / 2f)
            {
                return tile.m_biome;
            }
        }
        return Biome.None;
    }
}

public class WorldGenerator
{
    // Rings of this width around the world's centre hold the biomes from Meadows out to Ocean;
    // beyond them the world has ended.
    private const float RingWidth = 1000f;

    public static WorldGenerator instance;

    public Heightmap.Biome GetBiome(Vector3 point)
    {
        int ring = 1 + (int)(MathF.Sqrt(point.x * point.x + point.z * point.z) / RingWidth);
        return ring <= (int)Heightmap.Biome.Ocean ? (Heightmap.Biome)ring : Heightmap.Biome.None;
    }
}

public static class StringExtensionMethods
{
    // FNV-1a over the characters: the same on every run and every peer, which string.GetHashCode
    // is not.
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            uint hash = 2166136261;
            foreach (char c in str) { hash = (hash ^ c) * 16777619; }
            return (int)hash;
        }
    }
}
