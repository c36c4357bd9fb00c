/*
 * Item catalogue enums: bonus kinds, item categories and preview animation kinds.
 */
namespace Game.Items
{
    public enum BonusTypes
    {
        VIP,
        Money,
        WeaponSlot,
        EXP
    }

    public enum ItemsTypes
    {
        /// <summary>
        /// None is -1 and Weapon is 0, so a zero-initialised ItemsTypes reads as Weapon.
        /// </summary>
        None = -1,
        Weapon = 0,
        PatronContainer,
        Clothes,
        Accessory,
        Ability,
        Pack,
        Bonus,
        PowerUp,
        Vehicle,
        Money,
        Pet
    }

    public enum PreviewAnimationType
    {
        Idle
    }
}
