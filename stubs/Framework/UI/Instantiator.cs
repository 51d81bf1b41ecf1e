// Replacement for the maker's UI toolkit: a placeholder component that creates an instance of a prefab under itself.
using UnityEngine;

namespace Instantiator
{
    /// <summary>
    /// Creates its instance on first use: a copy of Prefab under this object, or, with no prefab,
    /// a new child made the way the engine makes an empty prefab (UnityEngine.Prefab.Create). When
    /// the instance lacks the component asked for by GetInstance&lt;T&gt;, it is replaced by such an
    /// empty-prefab child carrying T.
    /// </summary>
    public class Instantiator : MonoBehaviour
    {
        [SerializeField] GameObject prefab;
        GameObject instance;

        /// <summary>Creates the instance (again, if the old one was destroyed); an existing one is kept.</summary>
        public GameObject CreateInstance()
        {
            if (instance != null)
            {
                return instance;
            }
            if (prefab != null)
            {
                instance = Object.Instantiate(prefab, transform, false);
                instance.name = prefab.name;
                instance.SetActive(true);
            }
            else
            {
                instance = UnityEngine.Prefab.Create(typeof(Transform), name + "Instance", transform).gameObject;
            }
            instance.layer = gameObject.layer;
            return instance;
        }

        public GameObject GetInstance()
        {
            return CreateInstance();
        }

        public T GetInstance<T>()
        {
            GameObject go = CreateInstance();
            if (typeof(T) == typeof(GameObject))
            {
                return (T)(object)go;
            }
            T found = go.GetComponent<T>();
            if (found == null || found.Equals(null))
            {
                found = go.GetComponentInChildren<T>(true);
            }
            if ((found == null || found.Equals(null)) && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract)
            {
                Object.Destroy(go);
                instance = UnityEngine.Prefab.Create(typeof(T), typeof(T).Name, transform).gameObject;
                instance.layer = gameObject.layer;
                found = instance.GetComponent<T>();
            }
            return found;
        }
    }
}
