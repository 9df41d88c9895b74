/*
 * One piece of an endless level. The first time a camera sees it, it places a random next segment
 * at its anchor, shows or hides its wreck and spawns enemies. It destroys itself once it is more
 * than 50 units from the player.
 */
using UnityEngine;

public class WorldSegment : MonoBehaviour 
{
    public Transform[] spawnPoints;
    public GameObject[] enemies;
    public Transform nextSegmentAnchor;
    public GameObject[] availableSegments;
    public GameObject wreck;

    protected bool nextSegmentSpawned;

    void OnBecameVisible()
    {
        if (!nextSegmentSpawned)
        {
            SpawnWreck();
            SpawnEnemies();
            SpawnNextSegment();
            nextSegmentSpawned = true;
        }
    }

    void Update()
    {
        if (Vector2.Distance(transform.position, PlayerController.Instance.transform.position) > 50)
        {
            Destroy(gameObject);
        }
    }

    protected void SpawnWreck()
    {   
        if (wreck != null) 
        {
            // Shows the wreck only if the player has passed a recorded death depth not yet used;
            // otherwise hides it.
            wreck.SetActive(GameController.Instance.HasWreckCurrentDepth());
        }
    }

    public void SpawnNextSegment()
    {
        GameObject segment = Instantiate(availableSegments[Random.Range(0, availableSegments.Length)]);
        segment.transform.position = nextSegmentAnchor.position;
    }

    void SpawnEnemies()
    {
        if (enemies.Length == 0)
        {
            return;
        }

        // Each 1500 m of depth adds one more entry of enemies, in array order. At 2000 m, for
        // example, the first two can spawn.
        int maxEnemyDepthIndex = (int) Mathf.Ceil(GameController.Instance.GetDepth() / 1500.0f);

        if (maxEnemyDepthIndex > enemies.Length) 
        {
            maxEnemyDepthIndex = enemies.Length;
        }

        foreach (Transform spawnPoint in spawnPoints)
        {
            // Each spawn point fills with chance 0.5 plus depth over 10000, so from 5000 m down
            // every point fills.
            if (Random.value < 0.5f + (GameController.Instance.GetDepth() / 10000f))
            {
                GameObject enemy = Instantiate(enemies[Random.Range(0, maxEnemyDepthIndex)]);
                enemy.transform.position = spawnPoint.position;
            }
        }
    }
}
