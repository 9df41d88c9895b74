/*
 * Drives an enemy that chases the player, hurts it on contact and drifts upward after dying. Start
 * sizes the enemy by current depth and scales its hit points with its area. Update moves it only
 * while the game runs and removes it once it is more than 50 units from the player. TakeDamage is
 * called by beams and by contact, and switches the enemy into its dead state when hit points reach
 * zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyController : MonoBehaviour 
{
    public float initialHitpoints = 10;
    public float moveSpeed = 1f;
    public float maxScale = 2f;
    public float depthForMaxScale = 10000;
    public Slider healthbar;
    public ParticleSystem sparks;
    public float damagePerSecond = 5;
    public SpriteRenderer sprite;
    
    private float hitpoints;
    private Animator animator;
    private Collider2D collider;

    void Start()
    {
        float scale = transform.localScale.x;
        // The chance of growing equals depth over depthForMaxScale. At depth 2500 with the default
        // 10000, a quarter of enemies grow, each a quarter of the way towards maxScale.
        if (Random.value <= GameController.Instance.GetDepth() / depthForMaxScale)
        {
            scale = Mathf.Lerp(transform.localScale.x, maxScale, GameController.Instance.GetDepth() / depthForMaxScale);
        }

        moveSpeed += moveSpeed * Random.Range(-0.2f, 0.2f);
        transform.localScale = new Vector2(scale, scale);
        // Hit points grow with the square of scale, so an enemy at scale 2 has four times
        // initialHitpoints.
        hitpoints = initialHitpoints * scale * scale;
        healthbar.maxValue = hitpoints;
        healthbar.value = hitpoints;
        animator = GetComponentInChildren<Animator>();
        collider = GetComponentInChildren<Collider2D>();
    }

    void Update()
    {
        if (!GameController.Instance.gameIsRunning)
        {
            return;
        }

        if (hitpoints > 0)
        {
            transform.position = Vector2.MoveTowards(transform.position, PlayerController.Instance.transform.position, Time.deltaTime * moveSpeed);

            if (PlayerController.Instance.transform.position.x < transform.position.x)
            {
                sprite.flipX = true;
            }
            else 
            {
                sprite.flipX = false;
            }
        }
        else 
        {
            // Dead enemies float upward at one unit per second.
            transform.position = transform.position + Vector3.up * Time.deltaTime;
        }

        if (Vector2.Distance(transform.position, PlayerController.Instance.transform.position) > 50)
        {
            Destroy(gameObject);
        }
    }

    public void TakeDamage(float damage)
    {
        if (hitpoints > 0)
        {
            hitpoints -= damage;
            healthbar.value = hitpoints;
        }

        // Runs on any call while hit points are zero or less. Disabling the collider takes the
        // enemy out of beam raycasts and contact triggers.
        if (hitpoints <= 0)
        {
            animator.SetBool("IsDead", true);
            healthbar.gameObject.SetActive(false);
            collider.enabled = false;
            
            GameController.Instance.PlaySfxWhoosh();
        }
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // Contact damages both sides each frame: the enemy takes the player's damage per
            // second and the player takes this enemy's.
            TakeDamage(PlayerController.Instance.GetDamagePerSecond() * Time.deltaTime);
            PlayerController.Instance.TakeDamage(damagePerSecond * Time.deltaTime);
        }
    }
}
