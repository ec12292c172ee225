/*
 * Plays a sound when a Player-tagged collider enters the trigger, then pushes it along the
 * object's negative up axis on every physics step it stays inside.
 */
using UnityEngine;

public class AccelerationArrows : MonoBehaviour
{
    public float AccelForce = 10f;

    private AudioSource accelAudioSource;

    void Start()
    {
        accelAudioSource = GetComponent<AudioSource>();
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            accelAudioSource.PlayOneShot(accelAudioSource.clip);
        }
    }

    public void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // ForceMode.Acceleration ignores the body's mass, so every ball speeds up at the same
            // rate.
            other.GetComponent<Rigidbody>().AddForce(-transform.up * AccelForce, ForceMode.Acceleration);
        }
    }

}
