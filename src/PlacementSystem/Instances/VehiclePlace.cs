using UnityEngine;

namespace PlacementSystem.Instances
{
    /// <summary>
    /// A vehicle seat with the points a passenger gets in from (may be none) and out to.
    /// </summary>
    public class VehiclePlace : HostPlace
    {
        [SerializeField]
        private Transform _enterPosition;
        [SerializeField]
        private Transform _exitPosition;
        [SerializeField]
        private bool _isAnimationInteraction = true;

        public Transform EnterPosition
        {
            get { return _enterPosition; }
        }

        public Transform ExitPosition
        {
            get { return _exitPosition; }
        }

        public bool IsAnimationInteraction
        {
            get { return _isAnimationInteraction; }
        }
    }
}
