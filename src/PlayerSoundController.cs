using UnityEngine;

public class PlayerSoundController : MonoBehaviour
{
    public void MuteAll()
    {
        SetMute(true);
    }

    public void UnmuteAll()
    {
        SetMute(false);
    }

    void SetMute(bool mute)
    {
        foreach (AudioSource source in gameObject.GetComponents<AudioSource>())
            source.mute = mute;
    }
}
