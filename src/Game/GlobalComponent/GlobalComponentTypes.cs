/*
 * Global game-level types: control schemes, an init and deinit contract, map mark appearance, and
 * message, respawn, settings and sound kinds, plus ad, quality and quest enums in sub-namespaces.
 * The quality pair is generic over the level type. An IQualitySetuper<T> exposes the current level
 * and the accepted levels and declares setup and uninstall events. An IQualityDependence<T>
 * receives an object and a level for setup or uninstall.
 */
using System;
using UnityEngine;

namespace Game.GlobalComponent
{
    public enum ControlsType
    {
        None,
        Any,
        Character,
        OnFoot,
        OnFly,
        Car,
        Tank,
        Moto,
        Bike,
        Boat,
        Copter,
        Plane,
        Mech
    }

    /// <summary>
    /// Internal pair of lifecycle calls, with DeInit as the counterpart to Init.
    /// </summary>
    internal interface IInitable
    {
        void Init();
        void DeInit();
    }

    /// <summary>
    /// Serializable value record describing how a mark is drawn: sprite, tint, scale, 2D offset and
    /// a hideDistance float.
    /// </summary>
    [Serializable]
    public struct MarkDetails
    {
        /// <summary>
        /// A free string tagged by the SelectiveString attribute with the argument MarkType.
        /// </summary>
        [SelectiveString("MarkType")]
        public string markType;
        public Sprite icon;
        public Color color;
        public Vector3 scale;
        public Vector2 offset;
        public float hideDistance;
    }

    public enum MessageType
    {
        Money,
        HealthPack,
        Item,
        Bullets,
        QuestItem,
        QuestStart,
        QuestFinished,
        QuestFailed,
        SitInCar,
        AddQuestTime,
        RadioName,
        Enegry,
        Experience,
        Gems,
        Collect,
        NegativeMoney
    }

    public enum RespawnedObjectType
    {
        /// <summary>
        /// None is -1 and Entity is 0, so a zeroed field means Entity.
        /// </summary>
        None = -1,
        Entity = 0,
        Pickup,
        CollectionItem
    }

    public enum SystemSettingsList
    {
        QualityLevel,
        FarClipPlane,
        SoundVolume,
        MusicVolume,
        PerformanceDetected
    }

    public enum TypeOfSound
    {
        /// <summary>
        /// Explosion is 0 and the list runs to Fail at 17; None (-1) is distinct from the zero
        /// default.
        /// </summary>
        None = -1,
        Explosion = 0,
        hit,
        CarHit,
        CarHitHuman,
        CarHitCar,
        Klaxon,
        StrongCarHit,
        KickHumen,
        KickCar,
        KickObj,
        NormalLanding,
        HardLanding,
        RopeShoot,
        Mech,
        TransformationMain,
        GetAchievment,
        GetCollectionItem,
        Fail
    }
}

namespace Game.GlobalComponent.HelpfulAds
{
    public enum HelpfullAdsType
    {
        None,
        Heal,
        Time,
        Stamina,
        VehicleRepair,
        Money,
        Ammo,
        FreeMoney,
        FreeGems,
        Ressurect
    }
}

namespace Game.GlobalComponent.Quality
{
    public interface IQualityDependence<T>
    {
        /// <summary>
        /// Receives the affected object together with the level; setup and uninstall take the same
        /// arguments.
        /// </summary>
        void QualitySetupProcessing(UnityEngine.Object obj, T state);
        void QualityUninstallProcessing(UnityEngine.Object obj, T state);
    }

    public interface IQualitySetuper<T>
    {
        /// <summary>
        /// The bool result is the only success signal this contract gives for a level change.
        /// </summary>
        bool SetQuality(T state);

        T CurrentQuality { get; }
        /// <summary>
        /// Array of the levels this setuper accepts.
        /// </summary>
        T[] QualityVariable { get; }

        event Action<T> OnQualitySetup;
        event Action<T> OnQualityUninstall;
    }

    public enum QualityLvls
    {
        /// <summary>
        /// Low to Ultra run from 0 to 3, so numeric comparison orders levels from lowest to
        /// highest.
        /// </summary>
        Low,
        Mid,
        High,
        Ultra
    }
}

namespace Game.GlobalComponent.Qwest
{
    /// <summary>
    /// Seventeen pickup kinds, from Phone at 0 through Paper at 16.
    /// </summary>
    public enum QwestPickupType
    {
        Phone,
        Drug,
        Alcohol,
        Ball,
        Book,
        CameraItem,
        Case,
        Cigars,
        CrossItem,
        DocumentsFolder,
        Dynamics,
        FlashCard,
        Hamster,
        KeyCard,
        Nipple,
        Note_book,
        Paper
    }

    public enum QwestProfileList
    {
        QwestStatus,
        QwestArrow
    }
}
