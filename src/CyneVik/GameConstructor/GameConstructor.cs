using UnityEngine;

namespace CyneVik.GameConstructor
{
    public class GameConstructor : MonoBehaviour
    {
        // In test mode the level already in the scene is played.
        public bool testMode;
    }
}
