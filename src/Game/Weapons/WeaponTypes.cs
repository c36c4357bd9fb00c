/*
 * Weapon vocabulary: ammo kinds, attack methods, ranged weapon kinds, shot sound kinds,
 * archetypes, slot and weapon-type enums, plus two delegates for attack and weapon-change
 * callbacks.
 */
using Game.Character.CharacterController;

namespace Game.Weapons
{
    public enum AmmoTypes
    {
        /// <summary>
        /// Most enums here use None = -1, so the zero default is the first real member, here mm9.
        /// </summary>
        None = -1,
        mm9 = 0,
        Magnum357,
        NATO556mm,
        mm762,
        cal12,
        Rocket,
        HomingRocket,
        Grenade,
        Battery,
        HVBattery
    }

    /// <summary>
    /// Callback signature taking a damage amount and the HitEntity it applies to.
    /// </summary>
    public delegate void AttackAction(float Damage, HitEntity victim);

    public enum AttackMethod
    {
        None = -1,
        Attack = 0,
        AttackByDirection,
        AttackEntity
    }

    /// <summary>
    /// Callback signature receiving the previous weapon and then the new one.
    /// </summary>
    public delegate void ChangleWeaponAction(Weapon oldWeapon, Weapon newWeapon);

    public enum RangedWeaponType
    {
        None = -1,
        Pistol = 0,
        Revolver,
        Shotgun,
        SemiRiffle,
        AssaultRifle,
        Launcher,
        Lasergun,
        RocketLauncher,
        Minigun,
        FireEyes
    }

    public enum ShotSFXType
    {
        None = -1,
        Gun = 0,
        Laser,
        AlternativeLaser
    }

    public enum WeaponArchetype
    {
        /// <summary>
        /// There is no None member here, so the zero default is Ranged.
        /// </summary>
        Ranged,
        Grenade,
        Melee
    }

    public enum WeaponSlotTypes
    {
        /// <summary>
        /// WeaponSlotTypes and WeaponTypes share None at -1 and Melee at 0 but diverge after that
        /// (Additional and Pistol are both 1), so casting between them maps slots to unrelated
        /// types.
        /// </summary>
        None = -1,
        Melee = 0,
        Additional,
        Main,
        Heavy,
        Universal
    }

    public enum WeaponTypes
    {
        None = -1,
        Melee = 0,
        Pistol,
        Rifle,
        Heavy,
        Shotgun,
        SMG
    }
}
