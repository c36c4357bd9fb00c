using System.Collections;

using UnityEngine;

namespace PlacementSystem.Instances
{
    /// <summary>
    /// An object that asks for a HostPlace and hears when the request is settled.
    /// </summary>
    public class HostedObject : MonoBehaviour
    {
        public HostPlace DesiredPlace { get; protected set; }

        public void Validate(HostPlace place)
        {
            place.Validate(this);
        }

        public void ArrivePlace(HostPlace place)
        {
            DesiredPlace = place;
            Validate(place);
            StartCoroutine(WaitValidatePlace(place));
        }

        public void LeavePlace()
        {
            if (DesiredPlace != null && DesiredPlace.Guest == this)
            {
                DesiredPlace.Guest = null;
            }

            DesiredPlace = null;
        }

        /// <summary>
        /// Called when the validation ArrivePlace asked for ends; DesiredPlace is null if the place
        /// was refused.
        /// </summary>
        protected virtual void EndWaitValidatePlaceProccesing()
        {
        }

        private IEnumerator WaitValidatePlace(HostPlace place)
        {
            while (place.IsValidating)
            {
                yield return new WaitForFixedUpdate();
            }

            // Refused when the place went to another guest.
            if (place.Guest != this)
            {
                DesiredPlace = null;
            }

            EndWaitValidatePlaceProccesing();
        }
    }
}
