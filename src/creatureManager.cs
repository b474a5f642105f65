using UnityEngine;
using Pathfinding;

/// <summary>
/// Spawns a chasing creature near the player at a random interval, away from the player's facing
/// direction.
/// </summary>
public class creatureManager : MonoBehaviour
{
    public chaserController creaturePrefab;  // Creature prefab to spawn
    public Transform player;  // Reference to the player
    public float minWaitTime = 10f;  // Minimum wait time before spawning a creature
    public float maxWaitTime = 30f;  // Maximum wait time before spawning a creature
    public float spawnRadius = 5f;  // Radius around the player for valid creature spawn points
    public float minSpawnDistance = 2f;  // Minimum distance from the player to spawn a creature

    private float waitTimer = 0f;  // Timer to track the wait time
    private float nextAppearanceTime;  // Time for the next creature to appear

    void Start()
    {
        // Set the first random appearance time
        ScheduleNextAppearance();
    }

    void Update()
    {
        waitTimer += Time.deltaTime;

        // If the wait time has passed, spawn a creature near the player
        if (waitTimer >= nextAppearanceTime)
        {
            SpawnCreatureNearPlayer();
            // The timer counts from the spawn attempt, even when no position was found.
            waitTimer = 0f;  // Reset the timer
            ScheduleNextAppearance();  // Schedule the next creature appearance
        }
    }

    void ScheduleNextAppearance()
    {
        // Schedule the next creature appearance at a random time within the specified wait range
        nextAppearanceTime = Random.Range(minWaitTime, maxWaitTime);
    }

   void SpawnCreatureNearPlayer()
    {
        Vector3 spawnPosition = FindValidSpawnPosition();  // Get valid spawn position

        // Vector3.zero is the failure value, so a valid spawn exactly at the world origin is
        // treated as no position.
        if (spawnPosition != Vector3.zero)
        {
            chaserController creature = Instantiate(creaturePrefab, spawnPosition, Quaternion.identity);
            // Initialize has to come before StartChase, which uses the seeker, rigidbody and
            // target set there.
            creature.Initialize(player);
            creature.StartChase();  // Make the creature chase the player
        }
        else
        {
            Debug.LogWarning("Could not find valid spawn position for creature.");
        }
    }


    // Check if the object is roughly in front of the player
    bool IsInFrontOfPlayer(Vector2 position)
    {
        Vector2 playerDirection = GetPlayerDirection();

        // If the player is not moving, allow spawning from any direction
        if (playerDirection == Vector2.zero)
        {
            // A zero direction occurs only before the player has ever moved, since the last
            // direction is kept while standing still.
            return false;
        }

        // Calculate the direction towards the spawn position
        Vector2 toTarget = (position - (Vector2)player.position).normalized;

        // Calculate the angle between the player's direction and the target direction
        float angle = Vector2.Angle(playerDirection, toTarget);

        // Treat a 60-degree arc as being in front of the player
        float frontViewAngle = 60f;  // Total width of the arc in degrees

        // Check if the angle is within the specified field of view in front of the player
        return angle < frontViewAngle / 2f;
    }

    // Get the player's movement direction from the playerController
    Vector2 GetPlayerDirection()
    {
        playerController player = this.player.GetComponent<playerController>();

        if (player != null)
        {
            Vector2 playerMovement = player.movement;

            // If the player is moving, return the current movement direction
            if (playerMovement != Vector2.zero)
            {
                return playerMovement.normalized;
            }

            // If the player is not moving, return the last movement direction stored in playerController
            return player.lastMovementDirection.normalized;
        }

        // Default to zero vector if playerController is not found
        return Vector2.zero;
    }



    // Find a valid spawn position around the player using A* Pathfinding's NNInfo
    Vector3 FindValidSpawnPosition()
    {
        // Try multiple times to find a valid position
        for (int i = 0; i < 10; i++)
        {
            // Generate a random direction and distance for this attempt
            Vector2 randomDirection = Random.insideUnitCircle.normalized;
            // Distance is between minSpawnDistance and spawnRadius; the snap to the nearest node
            // can still move the point closer or farther.
            float randomDistance = Random.Range(minSpawnDistance, spawnRadius);
            Vector2 randomPosition = (Vector2)player.position + randomDirection * randomDistance;

            // Skip if the position is directly in front of the player
            if (IsInFrontOfPlayer(randomPosition))
                continue;

            // Use A* Pathfinding to find the nearest walkable position
            NNInfo nearestNodeInfo = AstarPath.active.GetNearest(randomPosition);

            // If the nearest node is valid and walkable, return the position
            if (nearestNodeInfo.node != null && nearestNodeInfo.node.Walkable)
            {
                // This is the point on the nearest node, which can lie outside the spawn radius or
                // inside the front arc.
                return nearestNodeInfo.position;
            }
        }

        // If no valid position is found after attempts, gracefully return zero vector
        return Vector3.zero;
    }
}
