/*
 * Releasing the K key ends the current level and opens its finish dialog.
 */
using UnityEngine;

public class CheatcodeManager : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.K))
        {
            GameplayManager.Instance.OpenFinishDialog();
        }
    }

}
