using UnityEngine;
using Pathfinding;

/// <summary>
/// Chases the player along Seeker paths for chaseDuration seconds, then destroys itself; Initialize
/// must run before StartChase.
/// </summary>
public class chaserController : MonoBehaviour
{
    public float speed = 3f;  // Movement speed towards the player
    public float nextWaypointDistance = 0.5f;  // Distance to the next waypoint
    public float chaseDuration = 5f;  // Time the creature stays chasing the player
    public float repathRate = 0.5f;  // Time between recalculating path
    public float minSpeed = 2f;   // Minimum speed when far away
    public float maxSpeed = 5f;   // Maximum speed when close
    public float speedDistanceThreshold = 10f;  // Distance at which the speed changes
    public float maxVolume = 0.5f;  // Maximum volume when close to the player
    public float minVolume;  // Minimum volume when far from the player
    public float volumeDistanceThreshold = 10f;  // Distance at which the volume changes

    private Transform target;  // Player Transform to follow
    private Path path;  // AI path object
    private int currentWaypoint = 0;  // Current waypoint in the path
    private Seeker seeker;  // Seeker component for pathfinding
    private Rigidbody2D rb;  // Rigidbody component for movement

    private bool isChasing = false;  // Tracks if the creature is chasing
    private float chaseTimer = 0f;  // Timer for the chase duration
    private float repathTimer = 0f;  // Timer for recalculating path

    private AudioSource audioSource;  // Reference to the AudioSource component

    // Initialize the creature with playerTransform
    public void Initialize(Transform playerTransform)
    {
        target = playerTransform;
        seeker = GetComponent<Seeker>();  // Get the Seeker component
        rb = GetComponent<Rigidbody2D>();  // Get the Rigidbody component

        // Initialize AudioSource
        audioSource = GetComponent<AudioSource>();  // Get the AudioSource component
    }

    void Update()
    {
        if (isChasing)
        {
            chaseTimer += Time.deltaTime;
            repathTimer += Time.deltaTime;

            // Recalculate path periodically
            if (repathTimer >= repathRate)
            {
                repathTimer = 0f;
                // The timer resets before the new path arrives, so movement keeps following the
                // old path until OnPathComplete swaps it.
                seeker.StartPath(rb.position, target.position, OnPathComplete);  // Recalculate path
            }

            // Adjust volume and speed based on player distance
            AdjustVolume();
            // Runs every frame, so the speed set here is the one FixedUpdate uses for the next
            // physics steps.
            AdjustSpeed();

            // If chase time is over, stop chasing
            if (chaseTimer >= chaseDuration)
            {
                StopChase();  // Stop the chase after the specified duration
            }
        }
    }

    void FixedUpdate()
    {
        if (isChasing && path != null)
        {
            // Ensure currentWaypoint is within bounds of the path
            if (currentWaypoint >= path.vectorPath.Count)
            {
                // Reached the end of the path or the path is invalid
                return;
            }

            // Calculate direction towards the next waypoint
            Vector2 direction = ((Vector2)path.vectorPath[currentWaypoint] - rb.position).normalized;
            // Speed is in units per second; at speed 3 and a 0.02 s step the creature moves 0.06
            // units per physics step.
            Vector2 velocity = direction * speed * Time.fixedDeltaTime;
            rb.MovePosition(rb.position + velocity);

            // Check distance to next waypoint and move to the next if close enough
            float distanceToWaypoint = Vector2.Distance(rb.position, path.vectorPath[currentWaypoint]);
            // This is measured after moving, so a waypoint closer than nextWaypointDistance is
            // passed in the same step.
            if (distanceToWaypoint < nextWaypointDistance)
            {
                currentWaypoint++;
            }
        }
    }

    // Adjust the volume based on distance from the player
    public void AdjustVolume()
    {
        float distance = Vector2.Distance(transform.position, target.position);
        // The ratio exceeds 1 beyond the threshold and Lerp clamps it, so the volume stays at
        // minVolume; at 5 of 10 units it is the midpoint.
        float volume = Mathf.Lerp(maxVolume, minVolume, distance / volumeDistanceThreshold);
        // If minVolume is above maxVolume, Clamp resolves to one bound regardless of distance.
        volume = Mathf.Clamp(volume, minVolume, maxVolume);
        audioSource.volume = volume;
    }

    // Adjust the speed based on distance from the player
    public void AdjustSpeed()
    {
        float distance = Vector2.Distance(transform.position, target.position);
        // Speed falls with distance: with 2, 5 and 10, a player 5 units away gives 3.5, and at 10
        // or more it gives 2.
        speed = Mathf.Lerp(maxSpeed, minSpeed, distance / speedDistanceThreshold);
        speed = Mathf.Clamp(speed, minSpeed, maxSpeed);
    }

    // Start the chasing behavior
    public void StartChase()
    {
        isChasing = true;
        chaseTimer = 0f;  // Reset the chase timer
        seeker.StartPath(rb.position, target.position, OnPathComplete);  // Calculate the path to the player

        // Start audio playback if AudioSource is assigned
        if (audioSource != null)
        {
            audioSource.volume = minVolume;  // Start with minimum volume
            audioSource.Play();  // Play the creature sound
        }
    }

    // Stop the chase and despawn the creature
    public void StopChase()
    {
        isChasing = false;
        chaseTimer = 0f;  // Reset the chase timer

        // Stop audio playback if AudioSource is assigned
        if (audioSource != null)
        {
            audioSource.Stop();  // Stop the creature sound
        }

        // The creature is never reused; every chase ends by destroying this object.
        Destroy(gameObject);  // Destroy (despawn) the creature after the chase ends
    }

    // Called when the path is calculated
    void OnPathComplete(Path p)
    {
        // Failed searches leave the previous path and waypoint index in place.
        if (!p.error)
        {
            path = p;
            currentWaypoint = 0;  // Start from the first waypoint
        }
    }
    
    void OnCollisionEnter2D(Collision2D collision){
        if (collision.gameObject.tag == "Player")
        {
            audioSource.Stop();
        }
    }
}
