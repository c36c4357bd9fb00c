using System;

using UnityEngine;

namespace Game.Vehicle
{
    [Serializable]
    public class VehicleController
    {
        // The object that carries the vehicle's body.
        public Transform VehicleSpecific;
    }

    [Serializable]
    public class VehicleSource
    {
        public BoxCollider SourceCollider;
    }

    public class DrivableVehicle : MonoBehaviour
    {
        [SerializeField]
        private VehicleController _controller = new VehicleController();
        [SerializeField]
        private VehicleSource _vehicleSource = new VehicleSource();

        public VehicleController controller
        {
            get { return _controller; }
        }

        /// <summary>
        /// Set by the water the vehicle sits in.
        /// </summary>
        public bool DeepInWater { get; set; }

        public VehicleSource GetVehicleSource()
        {
            return _vehicleSource;
        }
    }
}
