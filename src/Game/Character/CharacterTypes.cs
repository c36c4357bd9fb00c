/*
 * Enum-only file spread over five namespaces: player info keys, camera effect kinds, event kinds,
 * camera and character mode kinds, and stats panel ids.
 */
namespace Game.Character
{
    public enum PlayerInfoType
    {
        Money,
        Gems,
        Experience,
        LvL,
        VipLvL,
        UpgradePoints,
        AllReceivedGems,
        TotalReceivedMoney,
        TotalSpentMoney,
        TotalTimeInGame
    }
}

namespace Game.Character.CameraEffects
{
    public enum Type
    {
        Explosion,
        Stomp,
        Earthquake,
        Yes,
        No,
        FireKick,
        SprintShake
    }
}

namespace Game.Character.Events
{
    public enum EventType
    {
        Effect,
        ConfigParam,
        ConfigMode,
        LookAt,
        CustomMessage
    }
}

namespace Game.Character.Modes
{
    /// <summary>
    /// Shares the name Type with the CameraEffects enum; the namespace qualifier is what tells them
    /// apart where both are imported.
    /// </summary>
    public enum Type
    {
        ThirdPerson,
        ThirdPersonVehicle,
        RTS,
        RPG,
        LookAt,
        Orbit,
        Dead,
        FPS,
        Debug,
        None,
        Shop,
        Fly,
        ThirdPersonBig
    }
}

namespace Game.Character.Stats
{
    /// <summary>
    /// Unity serializes enum fields by integer value, so members must keep their values; none is -1
    /// and the first panel is 0, making a zeroed field read as MeleeWeapon.
    /// </summary>
    [System.Serializable]
    public enum PanelsList
    {
        none = -1,
        MeleeWeapon = 0,
        RangeWeapon,
        Fly,
        Personage,
        Car,
        Defence,
        Special,
        Dog_HP,
        Dog_Armor,
        Dog_Attack
    }
}
