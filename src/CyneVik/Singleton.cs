using UnityEngine;

namespace CyneVik
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        // The scene's object of type T, found again once the one held was destroyed.
        public static T Instance
        {
            get
            {
                if (!instance)
                    instance = FindObjectOfType<T>();
                return instance;
            }
        }
    }
}
