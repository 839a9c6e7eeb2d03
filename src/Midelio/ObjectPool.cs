/*
 * Hands out copies of prefabs by name and takes them back for reuse, so objects that come and go
 * often (enemies, floating texts, map bubbles, list items) are not created each time. A prefab is
 * known from ObjectPrefabs, from MidelioPrefabs or from the bundle named in the request; it is
 * loaded once and kept. Pooled objects wait inactive, by default under the pool's container.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Midelio
{
    public class ObjectPool : Singleton<ObjectPool>
    {
        [Tooltip("Prefabs handed out under their own name")]
        public List<GameObject> ObjectPrefabs;

        [Tooltip("Prefabs loaded from their asset bundle the first time they are needed")]
        public List<MidelioPrefab> MidelioPrefabs;

        [Tooltip("Copies of each known prefab that Init makes ready")]
        public int AmountToBuffer = 1;

        [Tooltip("Parent of the pooled objects; this object if left empty")]
        public Transform Container;

        private readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        private readonly Dictionary<string, List<GameObject>> _pooled = new Dictionary<string, List<GameObject>>();

        /// <summary>
        /// Loads every prefab of ObjectPrefabs and MidelioPrefabs and pools copies of each ahead of
        /// use: AmountToBuffer, or as many as the level shows enemies at the same time if more.
        /// </summary>
        public void Init(BaseLevelDTO level)
        {
            if (ObjectPrefabs != null)
            {
                foreach (var prefab in ObjectPrefabs)
                {
                    if (prefab != null)
                    {
                        _prefabs[prefab.name] = prefab;
                    }
                }
            }

            if (MidelioPrefabs != null)
            {
                foreach (var bfPrefab in MidelioPrefabs)
                {
                    FindPrefab(bfPrefab.PrefabName, bfPrefab.BundleName);
                }
            }

            int amount = AmountToBuffer;
            if (level != null && level.MaxWhacksAtSameTime > amount)
            {
                amount = level.MaxWhacksAtSameTime;
            }

            foreach (var pair in new List<KeyValuePair<string, GameObject>>(_prefabs))
            {
                var pooled = GetPooledList(pair.Key);
                pooled.RemoveAll(o => o == null);
                while (pooled.Count < amount)
                {
                    PoolObject(Create(pair.Key, pair.Value));
                }
            }
        }

        public GameObject GetObjectForType(string objectType)
        {
            return GetObjectForType(objectType, false, string.Empty);
        }

        public GameObject GetObjectForType(string objectType, bool onlyPooled)
        {
            return GetObjectForType(objectType, onlyPooled, string.Empty);
        }

        /// <summary>
        /// Loads the prefab from the bundle if the pool doesn't know it yet.
        /// </summary>
        public GameObject GetObjectForType(string bundleName, string prefabName)
        {
            return GetObjectForType(prefabName, false, bundleName);
        }

        /// <summary>
        /// Returns a pooled copy, active again, or else a new copy; with onlyPooled nothing new is
        /// made and null means the pool is empty. Null also when the prefab can't be found.
        /// </summary>
        public GameObject GetObjectForType(string objectType, bool onlyPooled, string bundleName)
        {
            var pooled = GetPooledList(objectType);
            while (pooled.Count > 0)
            {
                var obj = pooled[0];
                pooled.RemoveAt(0);
                // Skips copies destroyed while they waited, e.g. with their parent.
                if (obj != null)
                {
                    obj.SetActive(true);
                    return obj;
                }
            }

            if (onlyPooled)
            {
                return null;
            }

            var prefab = FindPrefab(objectType, bundleName);
            if (prefab == null)
            {
                Debug.LogWarning("ObjectPool :: no prefab called " + objectType);
                return null;
            }

            var created = Create(objectType, prefab);
            created.SetActive(true);
            return created;
        }

        /// <summary>
        /// Deactivates the object and keeps it for the next request of its name. With
        /// moveToContainer false it stays under its current parent.
        /// </summary>
        public void PoolObject(GameObject obj, bool moveToContainer = true)
        {
            if (obj == null)
            {
                return;
            }

            obj.SetActive(false);
            if (moveToContainer)
            {
                obj.transform.SetParent(Container != null ? Container : transform);
            }

            var pooled = GetPooledList(obj.name);
            if (!pooled.Contains(obj))
            {
                pooled.Add(obj);
            }
        }

        private GameObject Create(string objectType, GameObject prefab)
        {
            var obj = Instantiate(prefab, Container != null ? Container : transform);
            // Named after its type, so PoolObject knows where it goes back to.
            obj.name = objectType;
            return obj;
        }

        /// <summary>
        /// Looks the prefab up among the loaded ones, then ObjectPrefabs, then the bundle given or
        /// the one MidelioPrefabs names for it.
        /// </summary>
        private GameObject FindPrefab(string prefabName, string bundleName)
        {
            GameObject prefab;
            if (_prefabs.TryGetValue(prefabName, out prefab) && prefab != null)
            {
                return prefab;
            }

            if (ObjectPrefabs != null)
            {
                prefab = ObjectPrefabs.Find(p => p != null && p.name == prefabName);
            }

            if (prefab == null && string.IsNullOrEmpty(bundleName) && MidelioPrefabs != null)
            {
                var bfPrefab = MidelioPrefabs.Find(p => p.PrefabName == prefabName);
                if (bfPrefab != null)
                {
                    bundleName = bfPrefab.BundleName;
                }
            }

            if (prefab == null && !string.IsNullOrEmpty(bundleName))
            {
                prefab = SAssetBundles.LoadPrefab(bundleName, prefabName);
            }

            if (prefab != null)
            {
                _prefabs[prefabName] = prefab;
            }
            return prefab;
        }

        private List<GameObject> GetPooledList(string objectType)
        {
            List<GameObject> pooled;
            if (!_pooled.TryGetValue(objectType, out pooled))
            {
                pooled = new List<GameObject>();
                _pooled[objectType] = pooled;
            }
            return pooled;
        }
    }
}
