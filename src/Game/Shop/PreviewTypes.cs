/*
 * Shop preview locations for the camera, the dummy and the item.
 */
namespace Game.Shop
{
    public enum PreviewCameraPositions
    {
        Сounter,
        Wardrobe,
        Weaponry,
        Garage,
        WardrobeHead,
        WardrobeLegs,
        GarageRobot,
        CounterHigh,
        Pet
    }

    public enum PreviewDummyPositions
    {
        None,
        Wardrobe,
        Weaponry,
        Garage
    }

    public enum PreviewItemPositions
    {
        None,
        /// <summary>
        /// Сounter is 1 here but 0 in PreviewCameraPositions, so converting between these enums by
        /// integer value does not preserve names.
        /// </summary>
        Сounter,
        Garage,
        Pet
    }
}
