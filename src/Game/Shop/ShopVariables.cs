namespace Game.Shop
{
    public static class ShopVariables
    {
        /// <summary>
        /// True: prices are in gems, else in coins.
        /// </summary>
        public static bool gemPrice;
    }
}
