using Game.Vehicle;

namespace Game.Character.CharacterController
{
    public class Player : HitEntity
    {
        public delegate void GetInOutVehicleHandler(DrivableVehicle vehicle, bool isIn);
        public event GetInOutVehicleHandler PlayerGetInOutVehicleEvent;

        /// <summary>
        /// In: the player rides with the vehicle (parented to it). Out: it is free again.
        /// </summary>
        public void GetInOutVehicle(DrivableVehicle vehicle, bool isIn)
        {
            transform.SetParent(isIn ? vehicle.transform : null);

            if (PlayerGetInOutVehicleEvent != null)
            {
                PlayerGetInOutVehicleEvent(vehicle, isIn);
            }
        }
    }
}
