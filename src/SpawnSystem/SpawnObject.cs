using Game.GlobalComponent;
using UnityEngine;

namespace SpawnSystem
{
    public class SpawnObject : MonoBehaviour
    {
        /// <summary>
        /// Gives this object back to the pool.
        /// </summary>
        public void Despawn()
        {
            PoolManager.Instance.ReturnToPool(gameObject);
        }
    }
}
