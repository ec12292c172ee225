/*
 * Pulls living players toward the object's centre while they are inside a scaled copy of its box
 * collider, and starts the player's death animation once they reach a smaller inner box. Both
 * boxes are computed once in Awake from the collider size, so later changes to the ratios or to
 * the collider have no effect.
 */
using UnityEngine;
using CyneVik.Labirinth;

public class BlackArea : MonoBehaviour
{
    public float gravityAttitude = 0.6f;
    public float areaDeathAttude = 0.5f;
    public float minGravity;
    public float maxGravity = 800f;
    Vector3 gravityArea;
    Vector3 deathArea;
    Bounds deathAreaBounds;
    public LayerMask playerMask;
    BoxCollider boxCollider;

    void Awake()
    {
        boxCollider = GetComponent<BoxCollider>();
        // Example: collider size (2,2,2) and gravityAttitude 0.6 give (1.2,1.2,1.2); OverlapBox
        // takes half of that, 0.6, as its half-extents.
        gravityArea = new Vector3(gravityAttitude * boxCollider.size.x, gravityAttitude * boxCollider.size.y, gravityAttitude * boxCollider.size.z);
        deathArea = new Vector3(areaDeathAttude * boxCollider.size.x, areaDeathAttude * boxCollider.size.y, areaDeathAttude * boxCollider.size.z);
        // Built once around the position at Awake, so the death zone stays there even if the
        // object later moves.
        deathAreaBounds = new Bounds(transform.position, deathArea);
    }

    void FixedUpdate()
    {
        if (GameplayManager.Instance.gameState == GameState.Playing)
        {
            Collider[] hitColliders = Physics.OverlapBox(transform.position, gravityArea / 2, Quaternion.identity, playerMask);

            if (hitColliders.Length > 0)
            {
                foreach (var hitCollider in hitColliders)
                {
                    Rigidbody rb = hitCollider.GetComponent<Rigidbody>();
                    PlayerController playerController = rb.GetComponent<PlayerController>();
                    if (rb && playerController && playerController.isAlive)
                    {
                        Vector3 dir = transform.position - rb.transform.position;
                        float dist = Utils.GetDistance2D(transform.position, rb.transform.position);
                        // Example: maxGravity 800, minGravity 0, gravityAttitude 0.6 and distance
                        // 0.5 give 800 × 1.667 × 2 ≈ 2667, so the pull grows as the player gets
                        // closer.
                        float gravValue = Mathf.Abs(maxGravity - minGravity) * (1 / gravityAttitude) * (1 / dist);
                        // Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
                        rb.AddForce(dir * gravValue * Time.deltaTime);
                        if (deathAreaBounds.Contains(rb.transform.position))
                            StartCoroutine(playerController.DeadAnimation(transform.position));
                    }
                }
            }
        }
    }
}
