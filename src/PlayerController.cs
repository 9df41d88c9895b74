/*
 * Controls the player's vessel: horizontal movement towards the mouse, constant sinking, oxygen,
 * hull damage, death and upgrades. Update acts only while the game runs. It steers and drains
 * oxygen only while input is accepted, and sinks the vessel whenever FixedUpdate's ground check
 * finds nothing below. fallControl, set from the mouse's height, scales the sinking speed and is
 * also read by the camera follower. Beam emitters update targettedBeams, which Update uses to play
 * or pause the beam sound. EndGame runs once and schedules the game-over screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Experimental.Rendering.Universal;

public class PlayerController : MonoBehaviour
{
    public static PlayerController Instance { get; set; }
    public float moveSpeed = 3f;
    public float fallSpeed = 3f;
    public Transform[] groundCheck;
    public float damagePerSecond = 10f;
    public Animator animator;
    public Slider healthBar;
    public Slider oxygenBar;
    public float initialHitpoints = 50;
    public float initialOxygen = 120f;
    public int weaponLevel = 0;
    public int hullLevel = 0;
    public AudioClip deathSfx;
    public AudioSource beamSfxPlayer;
    public GameObject[] level1Beams;
    public GameObject[] level2Beams;
    public GameObject[] level3Beams;
    public GameObject[] level4Beams;
    public GameObject[] level5Beams;

    protected Camera mainCamera;
    protected float hitpoints;
    protected float oxygen;
    protected bool isGrounded;
    protected bool isDead;
    /// <summary>
    /// Number of beams currently hitting something, kept up to date by the beam emitters.
    /// </summary>
    public int targettedBeams = 0;
    /// <summary>
    /// Multiplier on fallSpeed, kept between 0.25 and 1.5.
    /// </summary>
    protected float fallControl = 1f;

    void Awake() => Instance = this;

    void Start()
    {
        mainCamera = Camera.main;
        hitpoints = initialHitpoints;
        healthBar.maxValue = initialHitpoints;
        healthBar.value = hitpoints;

        oxygen = initialOxygen;
        oxygenBar.maxValue = initialOxygen;
        oxygenBar.value = oxygen;
    }

    void Update()
    {
        if (!GameController.Instance.gameIsRunning)
        {
            return;
        }

        Vector2 newPosition = transform.position;

        if (oxygen > 0 && hitpoints > 0 && GameController.Instance.acceptPlayerInput)
        {
            Vector2 mousePosition = mainCamera.ScreenToWorldPoint(Input.mousePosition);
            float depth = mousePosition.y - transform.position.y;
            // A mouse above the vessel slows sinking and one below speeds it up. At 5 units above,
            // the value is 0, clamped to 0.25; level with the vessel it is 1; 2.5 units below it
            // is 1.5.
            fallControl = Mathf.Clamp(1f - (depth / 5f), 0.25f, 1.5f);
            Vector2 target = new Vector2(mousePosition.x, transform.position.y);

            newPosition = Vector2.MoveTowards(transform.position, target, Time.deltaTime * moveSpeed);

            // Oxygen is counted in seconds of scaled time, so the default lasts two minutes of
            // play.
            oxygen -= Time.deltaTime;
            oxygenBar.value = oxygen;

            if (oxygen <= 0)
            {
                EndGame();
            }
        }

        // Sinking still applies after death or while a menu is open, until the ground check finds
        // ground.
        if (!isGrounded)
        {
            newPosition.y = transform.position.y - (fallControl * Time.deltaTime * fallSpeed);
        }

        transform.position = newPosition;

        if (targettedBeams > 0 && !beamSfxPlayer.isPlaying)
        {
            beamSfxPlayer.Play();
        }

        if (targettedBeams == 0 && beamSfxPlayer.isPlaying)
        {
            beamSfxPlayer.Pause();
        }
    }

    void FixedUpdate()
    {
        CheckGrounded();
    }

    public float GetDamagePerSecond()
    {
        return damagePerSecond;
    }

    protected void EndGame()
    {
        if (!isDead)
        {
            isDead = true;
            animator.SetBool("IsDead", true);
            GameController.Instance.acceptPlayerInput = false;
            mainCamera.GetComponent<FollowPlayer>().follow = false;

            foreach (Light2D light in GetComponentsInChildren<Light2D>())
            {
                // Dims every child light to a random low level.
                light.intensity = Random.Range(0.1f, 0.3f);
            }

            GameController.Instance.PlayOneShot(deathSfx, false);
            // Game-over screen appears three seconds later.
            Invoke("ShowGameOver", 3f);
        }
    }

    public void TakeDamage(float damage)
    {
        if (hitpoints > 0)
        {
            hitpoints -= damage;
            healthBar.value = hitpoints;
        }

        
        // Checked again after the subtraction so that damage taking hit points to zero ends the
        // game in the same call; EndGame ignores repeat calls.
        if (hitpoints <= 0)
        {
            EndGame();
        }        
    }

    protected void ShowGameOver()
    {
        GameController.Instance.ShowGameOver();
    }

    public bool IsAlive()
    {
        return !isDead;
    }

    public float GetFallControlSpeed()
    {
        return fallControl;
    }

    protected void CheckGrounded()
    {
        isGrounded = false;
        RaycastHit2D hit;

        foreach (Transform point in groundCheck)
        {
            // Each ray reaches 0.1 units below its check point and only considers the "World"
            // layer; the first hit ends the check.
            hit = Physics2D.Raycast(point.position, Vector2.down, 0.1f, LayerMask.GetMask("World"));
            if (hit.collider)
            {
                isGrounded = true;
                return;
            }    
        }
    }

    public bool WeaponsActive()
    {
        // Beams fire only while the vessel sinks freely, so landing on ground turns them off.
        return GameController.Instance.gameIsRunning && !isGrounded && !isDead;   
    }

    public void UpgradeHull()
    {
        hullLevel++;

        // Each hull upgrade adds a quarter of the starting hit points to both the current and the
        // maximum value.
        float amount = initialHitpoints * 0.25f;

        healthBar.maxValue += amount;
        hitpoints += amount;
        healthBar.value = hitpoints;
    }

    public void UpgradeWeapons()
    {
        // Levels 1 to 5 each switch on one more set of beams. Every upgrade after that raises
        // damage by 10 percent instead.
        weaponLevel++;

        if (weaponLevel == 1)
        {
            foreach (GameObject beam in level1Beams)
            {
                beam.SetActive(true);
            }
        }

        else if (weaponLevel == 2)
        {
            foreach (GameObject beam in level2Beams)
            {
                beam.SetActive(true);
            }
        }

        else if (weaponLevel == 3)
        {
            foreach (GameObject beam in level3Beams)
            {
                beam.SetActive(true);
            }
        }

        else if (weaponLevel == 4)
        {
            foreach (GameObject beam in level4Beams)
            {
                beam.SetActive(true);
            }
        }

        else if (weaponLevel == 5)
        {
            foreach (GameObject beam in level5Beams)
            {
                beam.SetActive(true);
            }
        }

        else {
            damagePerSecond *= 1.1f;
        }
    }

    public void UpgradeOxygen()
    {
        // Refills oxygen to its starting amount; the maximum stays the same.
        oxygen = initialOxygen;
        oxygenBar.value = oxygen;
    }

    public bool IsGrounded()
    {
        return isGrounded;
    }

    void OnCollisionStay2D(Collision2D collision)
    {
        if (!isGrounded)
        {
            // hullLevel / 10 is integer division, so damage falls by 1 per second only every tenth
            // hull level. Levels 0 to 9 take 5 per second and levels 10 to 19 take 4, never less
            // than 1.
            float amount = 5 - (hullLevel / 10);
            if (amount < 1)
            {
                amount = 1;
            }
            TakeDamage(amount * Time.deltaTime);       
        }
    }
}
