/*
 * Draws a weapon beam from this object along its local up axis and damages what the beam hits.
 * FixedUpdate casts the ray and stores the end point and hit state, and Update draws the line from
 * that state. Both do their work only while the player's weapons are active. Each beam adds one to
 * the player's targettedBeams count when it gains a hit and removes one when it loses it, so the
 * player's beam sound plays while any beam touches something.
 */
using UnityEngine;

public class BeamEmitter : MonoBehaviour 
{
    public float range = 15f;
    public LayerMask targetLayers;
    public ParticleSystem hitParticles;

    protected float minLineWidth;
    protected Vector2 endPoint;
    protected PlayerController playerController;
    private LineRenderer lineRenderer;
    /// <summary>
    /// True while this beam is counted in playerController.targettedBeams, so the same beam is
    /// never counted twice.
    /// </summary>
    protected bool hasTarget;
    
    void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();

        hitParticles.gameObject.SetActive(false);
        playerController = GetComponentInParent<PlayerController>();
        minLineWidth = lineRenderer.startWidth;
    }

    void Update()
    {
        if (playerController.WeaponsActive())
        {
            lineRenderer.enabled = true;
            lineRenderer.SetPosition(0, transform.position);
            lineRenderer.SetPosition(1, endPoint);

            // PingPong swings between 0 and 0.5 over time, so the width pulses from the start
            // width up to 0.05 wider.
            lineRenderer.startWidth = minLineWidth + Mathf.PingPong(Time.time, 0.5f)/10f;
        }
        else 
        {
            lineRenderer.enabled = false;
        }
    }

    void FixedUpdate()
    {
        if (playerController.WeaponsActive())
        {
            // The default end point is the full range, used when the ray hits nothing.
            endPoint = (Vector2) transform.position + ((Vector2) transform.up) * range;
            RaycastHit2D hit = Physics2D.Raycast(transform.position, transform.up, range, targetLayers);

            if (hit)
            {
                endPoint = hit.point;

                hitParticles.gameObject.SetActive(true);
                hitParticles.transform.position = hit.point;

                if (!hasTarget)
                {
                    hasTarget = true;
                    playerController.targettedBeams++;
                }

                if (hit.collider.CompareTag("Enemy"))
                {
                    // Damage per second times the fixed step gives this tick's share. For example,
                    // 10 per second at a 0.02 s step is 0.2 per tick.
                    hit.collider.GetComponentInParent<EnemyController>().TakeDamage(playerController.GetDamagePerSecond() * Time.fixedDeltaTime);
                }
            }
            else
            {
                if (hasTarget)
                {
                    playerController.targettedBeams--;
                    hasTarget = false;
                }

                hitParticles.gameObject.SetActive(false);
            }
        }
        else
        {
            if (hasTarget)
            {
                playerController.targettedBeams--;
                hasTarget = false;
            }

            hitParticles.gameObject.SetActive(false);
        }
    }
}
