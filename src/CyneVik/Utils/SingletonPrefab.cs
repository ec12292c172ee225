using UnityEngine;

namespace CyneVik.Utils
{
    public static class SingletonPrefab<T> where T : MonoBehaviour
    {
        static T instance;

        // The scene's T, or a new object carrying one where the scene has none.
        public static T Instance
        {
            get
            {
                if (!instance)
                    instance = Object.FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
                return instance;
            }
        }
    }
}
