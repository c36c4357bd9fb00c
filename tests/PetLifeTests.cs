/*
 * Checks the pet's life outside combat: saving and restoring the player's pet, taming and letting
 * go, stats and upgrades, death and revival, despawning ownerless pets, and the shop item that
 * dresses the pet. A later run is simulated by EngineLoop.Clear and a new PetScene without
 * Fresh.Scene. The tests expect PlayerPrefs and the static shop dictionaries to carry over across
 * that run while world objects do not. Step counts follow the 0.02 s step seen in the combat
 * tests; Flag reads an item's stored flag and Fur the name of the mesh on the child named Body.
 */
using System.Reflection;
using Game.Character.CharacterController;
using Game.Factions;
using Game.Items;
using Game.Shop;
using PetSystem;
using UnityEngine;
using Xunit;

public class PetLifeTests
{
    private static bool Flag(PetItem item) => BaseProfile.ResolveValue("PetItemActivate" + item.ID, false);

    private static string Fur(Component c) => c.transform.Find("Body").GetComponent<SkinnedMeshRenderer>().sharedMesh.name;

    private static PetEntity Tame(PetScene s)
    {
        s.Step();
        s.WildPet.Owner = s.Player;
        return s.WildPet;
    }

    private static void Kill(HitEntity e) => e.OnHit(DamageType.Bullet, null, 1e4f, Vector3.zero, Vector3.zero);

    // A second run spawns the pet the first saved, with upgrades; Clear forgets it.
    [Fact]
    public void SecondRunRestoresSavedPet()
    {
        var s = Fresh.Scene();
        Assert.Null(s.Manager.CurrentPet);
        PetEntity first = Tame(s);
        BaseProfile.StoreValue(2, "PetHealth");
        EngineLoop.Clear();
        new GameObject("Loaded first");
        s = new PetScene();
        PetEntity pet = s.Manager.CurrentPet;
        Assert.True(pet != null && pet != s.WildPet && pet.gameObject.activeSelf);
        Assert.Same(s.PetPrefab.gameObject, s.PlayerPetStats.Prefab);
        Assert.Same(s.PlayerPetStats, pet.Stats);
        // The pet has 70 maximum health with PetHealth level 2 saved, against 80 for a newly tamed
        // pet in the taming test.
        Assert.Equal(70, pet.hitEntity.Health.Max);
        Assert.Equal(10, s.PlayerPetStats.AttackDamage);
        Assert.True(Vector3.Distance(pet.transform.position, s.Player.transform.position) <= 1.5f);
        Assert.Same(s.Player, pet.Owner);
        Assert.Equal(Faction.Player, pet.hitEntity.Faction);
        // After 150 steps (3 s), the pet must have followed the player, moved to z 6, to within 2.
        s.Player.transform.position = new Vector3(0, 0, 6);
        s.Step(150);
        Assert.True(Vector3.Distance(pet.transform.position, s.Player.transform.position) < 2);
        // The first run's pet was cleared with its world, so equipping now leaves it in Fur.
        s.Item.Equip();
        Assert.Equal("Fur", Fur(first.petSkinHelper));
        PetManager.Clear();
        EngineLoop.Clear();
        s = new PetScene();
        Assert.Null(s.Manager.CurrentPet);
    }

    // A saved name that matches no pet's prefab spawns nothing.
    [Fact]
    public void UnknownSavedIdSpawnsNoPet()
    {
        Fresh.Scene();
        // "Cat" matches no prefab; the value stored for this scene's pet is "Pet", as the taming
        // test checks.
        PlayerPrefs.SetString("currentStats", "Cat");
        EngineLoop.Clear();
        Assert.Null(new PetScene().Manager.CurrentPet);
    }

    // Taming makes the pet the player's saved pet, with player stats and skins.
    [Fact]
    public void TamingGivesThePetToThePlayer()
    {
        var s = Fresh.Scene();
        // Marks the item as bought in coins, the current currency since Fresh sets gemPrice false,
        // so the equip counts.
        ShopManager.BoughtItemsCoins[1] = 1;
        s.Item.Equip();
        int tamed = 0;
        System.Action onTame = () => tamed++;
        // PlayerTamePet is static, so the handler is removed right after taming and does not reach
        // later tests.
        PetManager.PlayerTamePet += onTame;
        PetEntity pet = Tame(s);
        PetManager.PlayerTamePet -= onTame;
        Assert.Equal(1, tamed);
        Assert.Same(pet, s.Manager.CurrentPet);
        Assert.Equal("Pet", PlayerPrefs.GetString("currentStats"));
        Assert.Equal(80, pet.hitEntity.Health.Max);
        Assert.Equal(15, pet.hitEntity.Damage);
        Assert.Equal("GoldenFur", Fur(pet.petSkinHelper));
        Assert.Equal(Faction.Player, pet.hitEntity.Faction);
        s.Step(150);
        Assert.True(Vector3.Distance(pet.transform.position, s.Player.transform.position) < 2);
        // Letting the pet go removes the saved key and returns it to the Dog faction. Moved to z
        // -40 and stepped 0.4 s, an ownerless pet neither follows nor warps.
        pet.Owner = null;
        Assert.True(s.Manager.CurrentPet == null && !PlayerPrefs.HasKey("currentStats"));
        Assert.Equal(Faction.Dog, pet.hitEntity.Faction);
        pet.transform.position = new Vector3(0, 0, -40);
        s.Step(20);
        Assert.Equal(-40, pet.transform.position.z);
    }

    // Each of the seven stats reaches the current pet.
    [Fact]
    public void StatsReachTheCurrentPet()
    {
        var s = Fresh.Scene();
        PetHitEntity hit = Tame(s).hitEntity;
        PetStats st = s.PlayerPetStats;
        // The stats are checked without a step, so each setter must reach the current pet at once.
        st.HP = 120;
        st.Regeneration = 2;
        st.AttackDamage = 7;
        st.AttackSpeed = 3;
        st.BulletArmor = 0.5f;
        st.EnergyArmor = 0.25f;
        st.ExplosionArmor = 1;
        Assert.Equal(120, hit.Health.Max);
        Assert.Equal(2, hit.Health.RegenPerSecond);
        Assert.Equal(7, hit.Damage);
        Assert.Equal(3, hit.AttackSpeed);
        // Defence scales damage by 1 - armor: 100 with 0.5 gives 50, with 0.25 gives 75, and with
        // 1 gives 0.
        Assert.Equal(50, hit.Defence.Apply(DamageType.Bullet, 100));
        Assert.Equal(75, hit.Defence.Apply(DamageType.Energy, 100));
        Assert.Equal(0, hit.Defence.Apply(DamageType.Explosion, 100));
    }

    // A newly tamed pet takes over: stats and death no longer reach the former one; pets that leave the player are let go.
    [Fact]
    public void FormerPetIsDetached()
    {
        var s = Fresh.Scene();
        PetEntity first = Tame(s);
        PetEntity second = Object.Instantiate(s.PetPrefab);
        s.Step();
        second.Owner = s.Player;
        s.PlayerPetStats.HP = 300;
        Assert.Equal(80, first.hitEntity.Health.Max);
        Assert.Equal(300, second.hitEntity.Health.Max);
        Kill(first.hitEntity);
        // The former pet's death starts no revival (-1); the current pet's death starts the 30 s
        // count.
        Assert.Equal(-1, s.Manager.TimeToResurrection);
        Kill(second.hitEntity);
        Assert.Equal(30, s.Manager.TimeToResurrection);
        int tamed = 0;
        System.Action onTame = () => tamed++;
        PetManager.PlayerTamePet += onTame;
        // Releasing both pets must raise no PlayerTamePet, and equipping afterwards must find no
        // current pet.
        first.Owner = null;
        second.Owner = null;
        PetManager.PlayerTamePet -= onTame;
        s.Item.Equip();
        Assert.True(tamed == 0 && s.Manager.CurrentPet == null);
    }

    // Upgrades add level times step to the stat each option names.
    [Fact]
    public void UpgradesAddLevelTimesStep()
    {
        var s = Fresh.Scene();
        var ups = new PetStatsUpgreder.Upgrade[7];
        for (int i = 0; i < 7; i++)
        {
            // PetHealth + i for i from 0 to 6 needs the seven options to be consecutive in the
            // enum and in the asserted stat order. Each is stored at level 2 with step i + 1.
            ups[i] = new PetStatsUpgreder.Upgrade { option = UpgradeOption.PetHealth + i, step = i + 1 };
            BaseProfile.StoreValue(2, ups[i].option.ToString());
        }
        PetScene.Set(s.Upgreder, "_upgrades", ups);
        s.Upgreder.UpdateAllStats();
        PetStats st = s.PlayerPetStats;
        // Level 2 × step adds 2, 4, and so on up to 14. That puts the bases at 80 HP, 0
        // regeneration, 15 damage, attack speed 1 and 0 for each armor.
        Assert.Equal(new float[] { 82, 4, 21, 9, 10, 12, 14 }, new[] { st.HP, st.Regeneration, st.AttackDamage, st.AttackSpeed, st.BulletArmor, st.EnergyArmor, st.ExplosionArmor });
    }

    // An owned pet lies as a ragdoll and is revived after 30 s.
    [Fact]
    public void OwnedPetRevivesAfter30s()
    {
        var s = Fresh.Scene();
        PetEntity pet = Tame(s);
        Kill(pet.hitEntity);
        s.Step();
        Assert.False(pet.gameObject.activeSelf);
        Assert.True(pet.GetComponent<RagdollHelper>().CurrentRagdoll.gameObject.activeSelf);
        // The kill is followed by 1 + 1495 steps, which is 29.92 s, so the pet is still dead. Ten
        // more steps reach 30.12 s, past 30, so it is revived at 80 health and gets up some steps
        // later.
        s.Step(1495);
        Assert.True(s.Manager.PetIsDead);
        s.Step(10);
        Assert.False(s.Manager.PetIsDead);
        Assert.Equal(80, pet.hitEntity.Health.Current);
        Assert.True(s.StepUntil(() => pet.gameObject.activeSelf, 500));
    }

    // A dead pet comes back beside the player as soon as the player resurrects.
    [Fact]
    public void PetRevivesWithThePlayer()
    {
        var s = Fresh.Scene();
        PetEntity pet = Tame(s);
        Kill(pet.hitEntity);
        // The player dies 20 units away; when the player resurrects, the pet must be within 1.5
        // both before and after it gets up.
        s.Player.transform.position = new Vector3(20, 0, 0);
        Kill(s.Player);
        Assert.True(s.StepUntil(() => !s.Player.IsDead, 300));
        Assert.True(Vector3.Distance(pet.transform.position, s.Player.transform.position) <= 1.5f);
        Assert.False(s.Manager.PetIsDead);
        Assert.True(s.StepUntil(() => pet.gameObject.activeSelf, 500));
        Assert.True(Vector3.Distance(pet.transform.position, s.Player.transform.position) <= 1.5f);
    }

    // An ownerless pet's ragdoll goes after 5 s once unseen, and the pet is despawned.
    [Fact]
    public void OwnerlessPetIsDespawnedUnseen()
    {
        var s = Fresh.Scene();
        s.Step();
        Kill(s.WildPet.hitEntity);
        Ragdoll ragdoll = s.WildPet.GetComponent<RagdollHelper>().CurrentRagdoll;
        // 300 steps are 6 s, past the 5 s, yet the ragdoll stays while seen. The camera moved to
        // (0,6,100) no longer sees it, and two steps later the ragdoll and the pet are gone.
        s.Step(300);
        Assert.True(ragdoll.gameObject.activeSelf);
        s.Camera.transform.position = new Vector3(0, 6, 100);
        s.Step(2);
        Assert.False(ragdoll.gameObject.activeSelf);
        Assert.False(s.WildPet.gameObject.activeSelf);
        Assert.Null(s.WildPet.GetComponent<RagdollHelper>().CurrentRagdoll);
    }

    // Equipping dresses the pet and stores the item's flag; preview, clearing and editor reset.
    [Fact]
    public void PetItemEquipsAndStores()
    {
        var s = Fresh.Scene();
        ShopManager.BoughtItemsCoins[1] = 1;
        PetEntity pet = Tame(s);
        PetItem other = Object.Instantiate(s.Item);
        // A copy with id 2 shows that equipping stores only the equipped item's flag.
        PetScene.Set(other, "id", 2);
        int on = 0, off = 0;
        s.Item.OnEquipEvent += i => on++;
        s.Item.OnUnequipEvent += i => off++;
        s.Item.Equip();
        Assert.True(on == 1 && Flag(s.Item) && !Flag(other));
        Assert.Equal("GoldenFur", Fur(pet.petSkinHelper));
        s.Item.Unequip();
        Assert.True(off == 1 && !Flag(s.Item) && PetSkinManager.ActiveSkins.Count == 0);
        Assert.Equal("Fur", Fur(pet.petSkinHelper));
        // The preview is its own object in GoldenFur though the item is unequipped; the prefab
        // stays in Fur.
        GameObject preview = s.Item.GetPreviewObject();
        Assert.NotSame(s.PetPrefab.petSkinHelper.gameObject, preview);
        Assert.Equal("GoldenFur", Fur(preview.transform));
        Assert.Equal("Fur", Fur(s.PetPrefab.petSkinHelper));
        other.Equip();
        PetItem.ClearActivated();
        Assert.False(PlayerPrefs.HasKey("PetItemActivate" + s.Item.ID) || Flag(other));
        // Reset is private, so it is invoked by reflection; it must set type Pet and the pet
        // preview positions.
        typeof(PetItem).GetMethod("Reset", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(s.Item, null);
        Assert.Equal(ItemsTypes.Pet, s.Item.Type);
        Assert.Equal(PreviewCameraPositions.Pet, s.Item.PreviewVariables.CameraPosition);
        Assert.Equal(PreviewItemPositions.Pet, s.Item.PreviewVariables.ItemPosition);
    }

    // The stored flag counts only for an item bought in the shop's current currency.
    [Fact]
    public void InitReadsFlagOnlyWhenBought()
    {
        var s = Fresh.Scene();
        s.Item.Equip();
        // The item is bought in gems while the shop prices in coins, so the next run must ignore
        // the stored flag; with gemPrice true the purchase counts.
        ShopManager.BoughtItemsGems[1] = 1;
        EngineLoop.Clear();
        s = new PetScene();
        Assert.False(s.Item.IsActivate);
        Assert.Empty(PetSkinManager.ActiveSkins);
        ShopVariables.gemPrice = true;
        EngineLoop.Clear();
        new GameObject("Loaded first");
        s = new PetScene();
        Assert.True(s.Item.IsActivate);
        Assert.Equal("GoldenFur", PetSkinManager.ActiveSkins[0].mesh.name);
    }

    // A flag stored again after ClearActivated is cleared by the next ClearActivated.
    [Fact]
    public void ClearActivatedAgainAfterEquip()
    {
        var s = Fresh.Scene();
        s.Item.Equip();
        PetItem.ClearActivated();
        // After a clear, the stored ID array resolves to null.
        Assert.Null(BaseProfile.ResolveArray<int>("_acivatePetItemID"));
        s.Item.Equip();
        PetItem.ClearActivated();
        Assert.False(PlayerPrefs.HasKey("PetItemActivate" + s.Item.ID));
    }
}
