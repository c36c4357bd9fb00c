/*
 * Vehicle enums: door side, the model list with explicit ids, and vehicle categories.
 */
namespace Game.Vehicle
{
    public enum VehicleDoor
    {
        LeftDoor,
        RightDoor
    }

    public enum VehicleList
    {
        None = 0,
        F80Guard,
        Pregunta,
        Alpine,
        SteelSnake,
        ZBird,
        Arancione,
        SkyRay,
        Cervo,
        Bike,
        MamasCar,
        Jeep,
        Van,
        Universal,
        Ambulance,
        Police,
        Helicopter,
        MotoCrosser,
        ShadowFighter,
        RateSpacer,
        Avalanche,
        Longcarr,
        Hammster,
        Taxi,
        Bigfoot,
        Spider,
        Steam,
        Skull,
        NimbusOver9K,
        HoneyBadger,
        /// <summary>
        /// Ids jump from HoneyBadger at 29 to 200 here; the following models take 201 to 207,
        /// ending at ThunderMcGrizzly.
        /// </summary>
        BigWheelBullet = 200,
        RetroCab,
        BeettleTruck,
        HeavyMuscle,
        HyperMare900,
        Male406,
        Tiaf_5U,
        ThunderMcGrizzly
    }

    public enum VehicleType
    {
        /// <summary>
        /// None is -1 and Car is 0, so a zeroed VehicleType reads as Car; Any is an ordinary member
        /// with value 1.
        /// </summary>
        None = -1,
        Car = 0,
        Any,
        Motorbike,
        Bicycle,
        Tank,
        Copter,
        Boat,
        Plane,
        Mech
    }
}
