using System.Collections.Generic;

namespace Game.Shop
{
    /// <summary>
    /// The bought items, item ID to count, by the currency they were bought with.
    /// </summary>
    public static class ShopManager
    {
        public static readonly Dictionary<int, int> BoughtItemsGems = new Dictionary<int, int>();
        public static readonly Dictionary<int, int> BoughtItemsCoins = new Dictionary<int, int>();
    }
}
