using UnityEngine;

namespace PetSystem
{
    /// <summary>
    /// Switches the colliders under this object (the pet root) off and on.
    /// </summary>
    public class ColliderManager : MonoBehaviour
    {
        public void OffColliders()
        {
            SetColliders(false);
        }

        public void OnColliders()
        {
            SetColliders(true);
        }

        private void SetColliders(bool value)
        {
            foreach (Collider collider in GetComponentsInChildren<Collider>())
            {
                collider.enabled = value;
            }
        }
    }
}
