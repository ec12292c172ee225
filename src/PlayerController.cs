using UnityEngine;
using System.Collections;

public class PlayerController : MonoBehaviour
{
    public bool isAlive = true;
    public Vector3 checkpointPos;
    public float deadAnimationTime = 0.5f;

    void Awake()
    {
        checkpointPos = transform.position;
    }

    // Draws the ball into the hole, then brings it back at its checkpoint.
    public IEnumerator DeadAnimation(Vector3 hole)
    {
        isAlive = false;
        Rigidbody rb = GetComponent<Rigidbody>();
        Vector3 start = transform.position;
        for (float t = 0; t < deadAnimationTime; t += Time.deltaTime)
        {
            rb.velocity = Vector3.zero;
            transform.position = Vector3.Lerp(start, hole, t / deadAnimationTime);
            yield return null;
        }
        rb.velocity = Vector3.zero;
        transform.position = checkpointPos;
        isAlive = true;
    }
}
