/*
 * Drives a boss enemy through an idle-then-attack loop. Whenever currentState is "-", Update picks
 * an attack at random and starts it as a coroutine. Each coroutine sets currentState to its own
 * tag while it runs and normally sets it back to "-" when it ends. The choice depends on an armor
 * phase: without armor the boss thrusts or chases, and once more than 11 seconds have passed it
 * gains armor for 25 seconds, which adds sword sweeps, a long slash pursuit and shadow-ball
 * spawns. Movement works by writing ArcadeBody velocity and polling its grounded and side-contact
 * checks, and hitboxes are switched on only around each attack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EternityKnight : MonoBehaviour
{
    public GameObject HolySword;
    public GameObject SlashHitbox;
    public GameObject SlashPivot;
    public GameObject ThrustHitbox;
    public ParticleSystem armorOn;
    public ParticleSystem activateArmor;
    /// <summary>
    /// True once the armor is fully on. Update uses it to choose between the two attack tables, and
    /// SelectStateNoArmor also reads it before starting activation.
    /// </summary>
    public bool armorActivated;
    public ShadowBallMainProjectile mainProjectile;

    public float chaseSpeed;

    public float jumpPower;

    public float relocateSpeed;

    public float thrustSpeed;

    private PlayerController playerController;

    /// <summary>
    /// Time.time stamp taken at Start and at each armor change. The 11-second and 25-second phase
    /// limits are measured from it.
    /// </summary>
    private float armorTime;

    private ArcadeBody arcadeBody;

    /// <summary>
    /// Any value other than "-" means a coroutine owns the boss, and Update then chooses nothing.
    /// Each attack routine sets it back to "-" at its end so the next choice can happen.
    /// </summary>
    private string currentState;

    void Start()
    {
        arcadeBody = GetComponent<ArcadeBody>();
        // Boss death clears the area through OnDead.
        arcadeBody.onDead += OnDead;

        playerController = FindObjectOfType<PlayerController>();

        // All hitboxes and the armor effect start hidden. Attacks enable them only for their own
        // duration.
        HolySword.gameObject.SetActive(false);
        SlashHitbox.gameObject.SetActive(false);
        ThrustHitbox.gameObject.SetActive(false);
        armorOn.gameObject.SetActive(false);
        currentState = "-";
        // Starts the unarmored clock. Armor first comes on when more than 11 seconds have passed
        // and the boss is idle.
        armorTime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        // Selection only happens while idle, so the phase timers are also checked only between
        // attacks.
        if (currentState == "-")
        {
            if (armorActivated)
            {
                SelectStateArmor();
            }
            else
            {
                SelectStateNoArmor();
            }
        }
    }

    public void SelectStateNoArmor()
    {
        // Example: armor dropped at t=30 and the boss is idle at t=41.5. Since 11.5 > 11, armor
        // starts and armorTime becomes 41.5, which begins the 25-second armored window.
        if (Time.time - armorTime > 11f && !armorActivated)
        {
            // Clears any coroutine still running before the armor sequence takes over.
            StopAllCoroutines();
            ActivateArmor();
            armorTime = Time.time;
        }
        else
        {
            // While airborne nothing is chosen, and Update retries on the next frame.
            if (arcadeBody.isGrounded)
            {
                // A roll below 0.4 (40%) gives a wall-to-wall thrust; otherwise (60%) the boss
                // chases.
                float r = UnityEngine.Random.Range(0f, 1f);
                if (r < 0.4f)
                {
                    StartCoroutine(DoStraightThrustRoutine());
                }
                else
                {
                    StartCoroutine(ChasePlayer());
                }
            }
        }
    }

    public void SelectStateArmor()
    {
        // After more than 25 seconds from activation, the effect is hidden, the flag is cleared
        // and the clock restarts. The next idle frame then uses the no-armor table.
        if (Time.time - armorTime > 25f)
        {
            armorOn.gameObject.SetActive(false);
            armorActivated = false;
            armorTime = Time.time;
            StopAllCoroutines();
        }
        else
        {
            // When called from Update this is already true.
            if (currentState == "-")
            {
                // Bands: below 0.3 is the holy sword sweep (30%), 0.3–0.7 follow-and-slash (40%),
                // 0.7–0.84 shadow ball (14%), 0.84–0.92 chase (8%). For r of 0.92 or more nothing
                // starts, and a new roll happens next frame.
                float r = UnityEngine.Random.Range(0f, 1f);
                if (r < 0.3f)
                {
                    StartCoroutine(HolySlashRoutine());
                }
                else if (r < 0.7f)
                {
                    StartCoroutine(FollowAndSlashPlayer());
                }
                else if (r < 0.84f)
                {
                    //then call the fireball
                    SpawnShadowBallMain();
                }
                else if (r < 0.92)
                {
                    StartCoroutine(ChasePlayer());
                }
            }
        }
    }

    public Vector3 PickLocationNearWall()
    {
        // Picks left or right with equal odds, then casts up to 400 units that way against
        // groundMask. It returns the hit point, or the boss's own position when nothing is hit.
        float dir = UnityEngine.Random.Range(0f, 1f) < 0.5f ? -1 : 1;
        RaycastHit2D hit2D = Physics2D.Raycast(transform.position, Vector2.right * dir, 400, arcadeBody.groundMask);
        if (hit2D.collider != null)
        {
            Debug.Log(hit2D.collider.name);
            return hit2D.point;
        }
        return transform.position;
    }

    public void ActivateArmor()
    {
        activateArmor.Emit(200);
        // A non-idle state keeps Update from choosing another attack during the one-second
        // activation.
        currentState = "activatingArmor";
        StartCoroutine(ActivateArmorRoutine());
    }

    IEnumerator ActivateArmorRoutine()
    {
        // The boss cannot be killed during the one-second wind-up, and armorActivated only becomes
        // true after it.
        arcadeBody.unkillable = true;
        yield return new WaitForSeconds(1f);
        armorOn.gameObject.SetActive(true);
        Debug.Log("armor On");
        armorOn.Play();
        arcadeBody.unkillable = false;
        armorActivated = true;
        currentState = "-";
    }

    IEnumerator HolySlashRoutine()
    {
        // The sword starts at 0.4 scale for the sweep. It is shrunk to 0.2 for the airborne spin
        // and reset to 1 at the end.
        HolySword.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        currentState = "holysword";
        // The direction is random rather than toward the player; the leap goes that way.
        float dir = UnityEngine.Random.Range(0f, 1f) < 0.5f ? 1 : -1;
        LookAtDirection(dir);
        yield return new WaitForSeconds(0.3f);
        Vector3 destination = Vector3.zero;

        RaycastHit2D lookHitWall = Physics2D.Raycast(transform.position, Vector2.right * dir, 900f, arcadeBody.groundMask);
        if (lookHitWall.collider != null)
        {
            destination = lookHitWall.point;
        }

        // Leaps up and across toward that side, and forces the horizontal speed again each frame
        // until CheckSides reports contact.
        arcadeBody.velocity.y = 400f;
        arcadeBody.velocity.x = dir * thrustSpeed;

        yield return new WaitForSeconds(0.3f);

        while (!arcadeBody.CheckSides())
        {
            arcadeBody.velocity.x = dir * thrustSpeed;
            yield return new WaitForEndOfFrame();
        }
        arcadeBody.velocity.x = 0f;

        // Stops at the wall and pushes down so the boss lands before the sword appears.
        arcadeBody.velocity.y = -100f;

        while (!arcadeBody.isGrounded)
        {
            yield return new WaitForEndOfFrame();
        }
        LookAtPlayer();
        HolySword.transform.localRotation = Quaternion.Euler(0, 0, 28f);
        HolySword.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.2f);

        float rotTimer = 0f;
        // Reverses to sweep back across at 1.2 times chaseSpeed, turning the sword 30 degrees each
        // frame until the far wall.
        dir *= -1f;
        arcadeBody.velocity.x = dir * chaseSpeed * 1.2f;
        // The body is still at the first wall, because the previous loop ended on CheckSides. The
        // short wait lets it move off so the sweep loop does not end at once.
        yield return new WaitForSeconds(0.02f);
        while (!arcadeBody.CheckSides())
        {

            HolySword.transform.Rotate(0, 0, -30f);
            yield return new WaitForEndOfFrame();
        }
        arcadeBody.velocity.x = 0f;
        // At the far wall the boss springs up at 700 and keeps spinning the smaller sword until it
        // lands.
        arcadeBody.velocity.y = 700f;
        yield return new WaitForSeconds(0.02f);
        HolySword.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);


        while (!arcadeBody.isGrounded)
        {
            HolySword.transform.Rotate(0, 0, -30f);
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(0.1f);
        arcadeBody.velocity.x = 0f;
        HolySword.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.3f);
        HolySword.transform.localScale = new Vector3(1f, 1f, 1);
        // Last ground check before returning to idle.
        while (!arcadeBody.isGrounded)
        {

            yield return new WaitForEndOfFrame();
        }
        currentState = "-";
    }


    IEnumerator FollowAndSlashPlayer()
    {
        currentState = "s";
        float dir = 0f;


        float startTime = Time.time;
        float lastAttack = Time.time;
        float lastRandomJump = Time.time;
        while ( (Time.time - startTime) < 17f)
        {

            // dir is recomputed inside FollowPlayerMethod. Speed here is 0.7 of chaseSpeed, and
            // random hops are off in favor of the timed jump below.
            FollowPlayerMethod(dir, 0.7f, false);
            // Within 20 horizontal units, and more than 0.4 seconds after the last swing, the
            // pursuit stops to run the full slash. It then hides the hitbox after a further 0.3
            // seconds.
            if (Mathf.Abs( playerController.transform.position.x - transform.position.x) < 20f)
            {
                if (Mathf.Abs(playerController.transform.position.x - transform.position.x) < 20f && Time.time - lastAttack > 0.4f)
                {
                    lastAttack = Time.time;
                    // Yielding the started coroutine makes this loop wait until the slash has
                    // finished.
                    yield return StartCoroutine(SlashAttackRoutine());
                    yield return new WaitForSeconds(0.3f);
                    SlashHitbox.gameObject.SetActive(false);
                }
            }
            // Every 2.3 seconds the boss hops with vertical speed 320.
            if ((Time.time - lastRandomJump) > 2.3f)
            {
                lastRandomJump = Time.time;
                arcadeBody.velocity.y = 320f;
            }
            yield return new WaitForEndOfFrame();
        }

        arcadeBody.velocity.x = 0f;
        currentState = "-";
    }

    /// <summary>
    /// Swings SlashPivot for one second of Time.deltaTime. Rotate adds the lerped angle each frame
    /// rather than setting it; for example, at timer 0.5 the frame adds Lerp(8, -142, 0.5) = -67
    /// degrees.
    /// </summary>
    IEnumerator SlashAttackRoutine()
    {
        LookAtPlayer();
        float rotStart = 8f;
        float rotEnd = -142f;
        SlashHitbox.gameObject.SetActive(true);
        float timer = 0f;
        float newRotAngle = 0f;
        SlashPivot.transform.rotation = Quaternion.Euler(0, 0, rotStart);
        while (timer < 1f)
        {
            // Horizontal motion is cancelled only while grounded, so a slash begun in the air
            // keeps drifting.
            if (arcadeBody.isGrounded)
            {
                arcadeBody.velocity.x = 0f;
            }
            timer += Time.deltaTime;
            newRotAngle = Mathf.Lerp(rotStart, rotEnd, timer);
            SlashPivot.transform.Rotate(0, 0, newRotAngle);
            yield return new WaitForEndOfFrame();
        }
    }


    void SpawnShadowBallMain()
    {
        // Spawns the projectile at the boss and throws it up at 340 and at 80 toward the player.
        // currentState stays "-", so another choice is made on the next frame.
        ArcadeBody body = Instantiate(mainProjectile, transform.position, Quaternion.identity).GetComponent<ArcadeBody>();
        body.velocity.y = 340f;

        // Mathf.Sign gives 1 when the x positions are equal, so the throw then goes right.
        float ldir = Mathf.Sign(playerController.transform.position.x - transform.position.x);
        body.velocity.x = 80f * ldir;
    }

    IEnumerator DoStraightThrustRoutine()
    {
        // The thrust hitbox stays on through both the relocation and the thrust.
        ThrustHitbox.gameObject.SetActive(true);
        currentState = "setup";
        Vector3 newLocation = PickLocationNearWall();
        arcadeBody.velocity.y = 200f;
        // Mathf.Sign gives 1 for a zero difference, so with no wall found the boss relocates to
        // the right.
        float dir = Mathf.Sign(newLocation.x - transform.position.x);
        arcadeBody.velocity.x = dir * relocateSpeed;
        yield return new WaitForSeconds(0.04f);
        while (!arcadeBody.CheckSides())
        {
            yield return new WaitForEndOfFrame();
        }
        // Half-second pause at the wall before thrusting back.
        yield return new WaitForSeconds(0.5f);

        // Thrusts back the other way, nearly flat, until it reaches the opposite wall.
        dir *= -1f;
        arcadeBody.velocity.y = 40f;
        arcadeBody.velocity.x = dir * thrustSpeed;
        currentState = "thrusting";
        yield return new WaitForSeconds(0.04f);
        while (!arcadeBody.CheckSides())
        {
            yield return new WaitForEndOfFrame();
        }
        arcadeBody.velocity.x = 0f;


        currentState = "-";
        ThrustHitbox.gameObject.SetActive(false);
    }


    IEnumerator ChasePlayer()
    {
        currentState = "chase";
        // 76% of chases turn on the thrust hitbox for their whole length; otherwise it stays off.
        if (UnityEngine.Random.Range(0f, 1f) < 0.76f)
        {
            ThrustHitbox.gameObject.SetActive(true);
        }

        float dir = 0f;

        // Twelve steps of at least 0.3 seconds each, so the chase lasts at least 3.6 seconds. Each
        // step faces the player and then steers toward them.
        int times = 12;
        float lastPauseTime = Time.time;
        while (times > 0)
        {
            LookAtPlayer();
            yield return new WaitForSeconds(0.3f);
            times--;
            FollowPlayerMethod(dir, 1f);
            // Once more than 2.4 seconds have passed since the last pause, adds a random pause of
            // 0 to 1.3 seconds.
            if (Time.time - lastPauseTime > 2.4f)
            {
                yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 1.3f));
                lastPauseTime = Time.time;
            }
        }

        currentState = "-";
        ThrustHitbox.gameObject.SetActive(false);
    }

    /// <summary>
    /// dir is a value parameter and is overwritten here, so the caller's argument has no effect.
    /// The boss heads toward the player's side at chaseSpeed times speedScale.
    /// </summary>
    void FollowPlayerMethod(float dir, float speedScale = 1f, bool randomJumping = true)
    {
        if (playerController.transform.position.x > transform.position.x)
        {
            dir = 1f;
        }
        else
        {
            dir = -1f;
        }
        if (arcadeBody.isGrounded && randomJumping)
        {
            // Random.Range with ints excludes the maximum, so each grounded call gives a hop speed
            // of 50 to 199.
            arcadeBody.velocity.y = UnityEngine.Random.Range(50, 200);
        }
        arcadeBody.velocity.x = dir * chaseSpeed * speedScale;
    }
    
    void LookAtPlayer()
    {
        // Flips the whole transform on x. Mathf.Sign gives 1 when the positions are equal, so the
        // boss then faces right.
        float xdir = Mathf.Sign(playerController.transform.position.x - transform.position.x);
        transform.localScale = new Vector3(xdir, 1f, 1f);
    }
    void LookAtDirection(float dir)
    {
        transform.localScale = new Vector3(dir, 1f, 1f);
    }


    public void OnDead()
    {
        // Reached through arcadeBody.onDead, subscribed in Start.
        StateDispatcher.gameModeProvider.ClearArea();
    }

}
