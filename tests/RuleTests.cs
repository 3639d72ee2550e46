/*
 * Checks the plug-in's edge rules through the host helpers: creatures are spawned at set distances
 * from the world's centre, and the tests read either what a hit on a player keeps or the "tp_tier"
 * value stored in a creature's ZDO. All tests share the one loaded plug-in and world, so prefabs
 * and terrain tiles pile up across tests, while settings changed through Set are put back in
 * Dispose.
 */
using UnityEngine;
using Xunit;

// The rules that the jobs rest on, where a slip would go unseen by the job tests.
public class RuleTests : PluginTest
{
    [Fact]
    public void ScalingNeverLowersAndSparesBossesAndTheWeaponless()
    {
        // At x 700 the ring is 1 + 0 = Meadows; a hit of 100 must stay 100, not shrink.
        Assert.Equal(100f, OnPlayer(Creature("Giant", 100f, 700f), 100f));

        // At x 3500 the ring is 1 + 3 = Mountain.
        Humanoid bossByField = Creature("Chief", 10f, 3500f);
        bossByField.m_boss = true;
        Humanoid bossByFaction = Creature("Queen", 10f, 3500f);
        bossByFaction.m_faction = Character.Faction.Boss;
        // No default items, so Spawn gives no right item, and with no unarmed weapon
        // GetCurrentWeapon is null.
        Host.AddPrefab("Brawler");
        Humanoid weaponless = Host.Spawn<Humanoid>("Brawler", new Vector3(3500f, 0f, 0f));
        foreach (Humanoid attacker in new[] { bossByField, bossByFaction, weaponless })
        {
            Assert.Equal(10f, OnPlayer(attacker, 10f));
        }
    }

    [Fact]
    public void BaselineIsTheHardestWeaponTimesItsHardestAttack()
    {
        // 10, whose secondary attack has no animation; 8, with chop and pickaxe damage of 60 left
        // out; 6 pierce with a secondary attack of 2.5; 11 unarmed. The hardest is 15.
        GameObject club = Host.Weapon("Hoarder_club", 10f, 1f);
        Shared(club).m_secondaryAttack.m_damageMultiplier = 3f;
        GameObject axe = Host.Weapon("Hoarder_axe", 8f, 1f);
        Shared(axe).m_damages.m_chop = 30f;
        Shared(axe).m_damages.m_pickaxe = 30f;
        GameObject spear = Host.Weapon("Hoarder_spear", 0f, 1f);
        Shared(spear).m_damages.m_pierce = 6f;
        Shared(spear).m_secondaryAttack.m_damageMultiplier = 2.5f;
        Shared(spear).m_secondaryAttack.m_attackAnimation = "throw";
        GameObject fists = Host.Weapon("Hoarder_fists", 11f, 1f);

        // The club is the default item, so Spawn puts it in the right hand; the axe, spear and
        // fists lie only in the other lists.
        Humanoid prefab = Host.AddPrefab("Hoarder", club);
        prefab.m_randomWeapon = new[] { axe };
        prefab.m_randomSets = new[] { new Humanoid.ItemSet { m_items = new[] { spear } } };
        prefab.m_unarmedWeapon = fists.GetComponent<ItemDrop>();
        Humanoid hoarder = Host.Spawn<Humanoid>("Hoarder", new Vector3(3500f, 0f, 0f));

        // Mountain's 144 over 15: 15 x 9.6^0.6.
        Assert.Equal(58.27f, OnPlayer(hoarder, 15f), 2);
    }

    [Fact]
    public void BiomeIsTheTerrainsElseTheWorldGenerators()
    {
        // The world generator says Meadows here, but the terrain tile is Swamp.
        Host.AddTile(Heightmap.Biome.Swamp, new Vector3(300f, 0f, 300f));
        Host.AddPrefab("Lurker");
        // (310, 290) is 10 from the tile's centre on each axis, inside its half-width of 32.
        Assert.Equal(3, Tier(Host.Spawn<Humanoid>("Lurker", new Vector3(310f, 0f, 290f))));

        // Past the world's edge no biome is known: UnknownTier decides.
        Assert.Equal(0, Tier(Host.Spawn<Humanoid>("Lurker", new Vector3(20000f, 0f, 0f))));
        Set("Anchors", "UnknownTier", 2);
        Assert.Equal(2, Tier(Host.Spawn<Humanoid>("Lurker", new Vector3(20000f, 0f, 0f))));
    }

    [Fact]
    public void OnlyTheOwnerStoresTheTierOrChangesAHit()
    {
        // Another peer's creature is still scaled to the BlackForest it stands in, but not stamped.
        Humanoid remote = Creature("Stranger", 10f, 1500f, owner: 2L);
        // Owner 2 is not LocalPeer, so IsOwner is false for the creature.
        Assert.Equal(32.69f, OnPlayer(remote, 10f), 2);
        Assert.Equal(0, Tier(remote));

        // The player is owned by peer 2 as well, so the hit keeps its 10.
        Assert.Equal(10f, OnPlayer(remote, 10f, playerOwner: 2L));
    }

    [Fact]
    public void NoStaggerFloorInMeadowsOrWithoutATier()
    {
        Humanoid meadows = Creature("Calf", 10f, 800f);
        // Reuses the Calf prefab registered on the line above.
        Humanoid nowhere = Host.Spawn<Humanoid>("Calf", new Vector3(20000f, 0f, 0f));
        foreach (Humanoid victim in new[] { meadows, nowhere })
        {
            // 50 reaches 100 × 0.5, so the bar fills and the stagger starts as usual.
            victim.Damage(Host.Hit(null, 50f));
            Assert.True(victim.IsStaggering());
        }
    }

    [Fact]
    public void NoBackstabFromTheFrontOnTheUnalertedOrByACreature()
    {
        Humanoid victim = Creature("Sentry", 10f, 900f);
        BaseAI ai = victim.GetComponent<BaseAI>();
        Player player = Host.Spawn<Player>("Player", new Vector3(900f, 0f, 2f));
        Time.time = 3000f;

        ai.SetAlerted(true);
        // A direction against forward means a hit from the front; each case must keep the base 10,
        // without the bonus of 3.
        Assert.Equal(10f, Backstab(victim, player, victim.transform.forward * -1f));
        Assert.Equal(10f, Backstab(victim, Creature("Ally", 10f, 900f), victim.transform.forward));
        ai.SetAlerted(false);
        Assert.Equal(10f, Backstab(victim, player, victim.transform.forward));
    }

    private static ItemDrop.ItemData.SharedData Shared(GameObject weapon) => weapon.GetComponent<ItemDrop>().m_itemData.m_shared;

    /// <summary>
    /// 0 when the tier was never stored.
    /// </summary>
    private static int Tier(Character character) => character.GetComponent<ZNetView>().GetZDO().GetInt("tp_tier", 0);
}
