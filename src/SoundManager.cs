using UnityEngine;
using CyneVik;

public class SoundManager : Singleton<SoundManager>
{
    public AudioClip clickSound;
    public AudioClip finishSound;

    public void PlayClickSound()
    {
        GetComponent<AudioSource>().PlayOneShot(clickSound);
    }

    public void PlayFinishSound()
    {
        GetComponent<AudioSource>().PlayOneShot(finishSound);
    }
}
