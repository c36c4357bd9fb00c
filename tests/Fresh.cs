using Game.Shop;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The engine stand-in is one static world: each test starts from an empty one, with nothing
/// saved and nothing bought.
/// </summary>
public static class Fresh
{
    public static PetScene Scene()
    {
        EngineLoop.Clear();
        PlayerPrefs.DeleteAll();
        ShopManager.BoughtItemsGems.Clear();
        ShopManager.BoughtItemsCoins.Clear();
        ShopVariables.gemPrice = false;
        return new PetScene();
    }
}
