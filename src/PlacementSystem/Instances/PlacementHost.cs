using UnityEngine;

namespace PlacementSystem.Instances
{
    /// <summary>
    /// Holds the places under it, e.g. a vehicle's seats.
    /// </summary>
    public class PlacementHost : MonoBehaviour
    {
        public T GetFreePlace<T>() where T : HostPlace
        {
            foreach (T place in GetComponentsInChildren<T>())
            {
                if (place.Guest == null)
                {
                    return place;
                }
            }

            return null;
        }
    }
}
