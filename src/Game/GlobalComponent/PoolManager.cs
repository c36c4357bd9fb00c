using System.Collections.Generic;
using UnityEngine;

namespace Game.GlobalComponent
{
    /// <summary>
    /// Hands out copies of prefabs, reusing the ones given back. The scene holds one.
    /// </summary>
    public class PoolManager : MonoBehaviour
    {
        private static PoolManager instance;

        // Free copies for each prefab.
        private readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();
        // The prefab each copy was made from.
        private readonly Dictionary<GameObject, GameObject> prefabs = new Dictionary<GameObject, GameObject>();

        public static PoolManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<PoolManager>();
                }

                return instance;
            }
        }

        /// <summary>
        /// A free copy of prefab, else a new one; either way made active.
        /// </summary>
        public GameObject GetFromPool(GameObject prefab)
        {
            GameObject obj = null;
            List<GameObject> pool;
            if (pools.TryGetValue(prefab, out pool))
            {
                // Copies destroyed while in the pool are skipped.
                while (obj == null && pool.Count > 0)
                {
                    obj = pool[pool.Count - 1];
                    pool.RemoveAt(pool.Count - 1);
                }
            }

            if (obj == null)
            {
                obj = Object.Instantiate(prefab);
                prefabs[obj] = prefab;
            }

            obj.SetActive(true);
            return obj;
        }

        public T GetFromPool<T>(T prefab) where T : Component
        {
            return GetFromPool(prefab.gameObject).GetComponent<T>();
        }

        public void ReturnToPool(Component component)
        {
            ReturnToPool(component.gameObject);
        }

        /// <summary>
        /// Deactivates obj and keeps it for its prefab; an object the pool did not make is only
        /// deactivated.
        /// </summary>
        public void ReturnToPool(GameObject obj)
        {
            obj.SetActive(false);

            GameObject prefab;
            if (prefabs.TryGetValue(obj, out prefab))
            {
                List<GameObject> pool;
                if (!pools.TryGetValue(prefab, out pool))
                {
                    pool = new List<GameObject>();
                    pools.Add(prefab, pool);
                }

                if (!pool.Contains(obj))
                {
                    pool.Add(obj);
                }
            }
        }
    }
}
