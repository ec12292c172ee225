/*
 * Pulls every body on playerMask within radiusGravity toward the object's centre on each physics
 * step while the game is playing, with a force that grows as the body gets closer. When selected
 * in the editor, it draws the pull radius in blue and radiusChekingSpeed in red.
 */
using UnityEngine;
using CyneVik.Labirinth;

public class Dent : MonoBehaviour
{
    public float radiusGravity = 0.65f;
    public float radiusChekingSpeed = 0.4f;
    public float minGravity;
    public float maxGravity = 400f;
    public LayerMask playerMask;

    void FixedUpdate()
    {
        if (GameplayManager.Instance.gameState == GameState.Playing)
        {
            Collider[] hitColliders = Physics.OverlapSphere(transform.position, radiusGravity, playerMask);

            if (hitColliders.Length > 0)
            {
                foreach (var hitCollider in hitColliders)
                {
                    Rigidbody rb = hitCollider.GetComponent<Rigidbody>();
                    if (rb)
                    {
                        Vector3 dir = transform.position - rb.transform.position;
                        float dist = Utils.GetDistance2D(transform.position, rb.transform.position);
                        // Example: maxGravity 400, minGravity 0, radius 0.65 and distance 0.5 give
                        // 400 × 1.538 × 2 ≈ 1231. Because dir is not normalized, the final force
                        // also scales with the length of the offset.
                        float gravValue = Mathf.Abs(maxGravity - minGravity) * (1 / radiusGravity) * (1 / dist);
                        rb.AddForce(dir * gravValue * Time.deltaTime);
                    }
                }
            }
        }
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, radiusGravity);
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, radiusChekingSpeed);
    }
}
