/*
 * Lights a sprite for timeActive seconds, plays a sound, and knocks any Player-tagged body that
 * collides with it away from its centre.
 */
using UnityEngine;

public class Bouncer : MonoBehaviour
{
    public GameObject active;

    public float bounceForce = 10f;
    public float timeActive = 1.0f;

    AudioSource bouncerAudioSource;

    void Start()
    {
        active.SetActive(false);
        bouncerAudioSource = GetComponent<AudioSource>();
    }

    void OnCollisionEnter(Collision collisionInfo)
    {
        if (collisionInfo.collider.CompareTag("Player"))
        {
            active.SetActive(true);
            // Switches the lit sprite off after timeActive seconds.
            Invoke("SwitchOff", timeActive);
            bouncerAudioSource.PlayOneShot(bouncerAudioSource.clip);
            Rigidbody rb = collisionInfo.collider.GetComponent<Rigidbody>();
            var dir = rb.transform.position - transform.position;
            // The direction runs from the bouncer to the player and is normalized, so the impulse
            // size is always bounceForce wherever contact happened.
            rb.AddForceAtPosition(dir.normalized * bounceForce, transform.position, ForceMode.Impulse);
        }
    }

    void SwitchOff()
    {
        active.SetActive(false);
    }
}
