/*
 * Validate flags the place as validating, then after the next physics step gives it to the asking
 * guest only if no guest holds it. Callers poll IsValidating until it turns false, then read
 * IsValidate to learn whether the place is theirs.
 */
using System.Collections;

using UnityEngine;

namespace PlacementSystem.Instances
{
    /// <summary>
    /// A place one HostedObject can hold; a request is validated over one physics step.
    /// </summary>
    public class HostPlace : MonoBehaviour
    {
        [SerializeField]
        private Transform _position;

        private bool isValidating;
        private bool isValidate;

        public Transform Position
        {
            get { return _position; }
        }

        public HostedObject Guest { get; set; }

        public bool IsValidating
        {
            get { return isValidating; }
        }

        public bool IsValidate
        {
            get { return isValidate; }
        }

        /// <summary>
        /// Clears both flags, but Guest is kept.
        /// </summary>
        public void ResetValidate()
        {
            isValidating = false;
            isValidate = false;
        }

        /// <summary>
        /// The T under the place, e.g. the seat's sitting pose.
        /// </summary>
        public T GetMetaring<T>() where T : Component
        {
            return GetComponentInChildren<T>();
        }

        public void Validate(HostedObject guest)
        {
            isValidating = true;
            isValidate = false;
            StartCoroutine(ValidateEnumerator(guest));
        }

        private IEnumerator ValidateEnumerator(HostedObject guest)
        {
            yield return new WaitForFixedUpdate();
            // When two guests ask in the same step, whichever resumes first takes the place, and
            // the other then sees IsValidate false.
            if (Guest == null)
            {
                Guest = guest;
            }

            isValidate = Guest == guest;
            isValidating = false;
        }
    }
}
