/*
 * Keeps up to maxHayCount hay objects on a map plane. Each one goes at a random spot inside the
 * plane's renderer bounds that is at least minSpawnDistance from every active hay. GameManager
 * reads the active list for its distance checks, and the list is pruned of destroyed entries
 * whenever it is read. A collected hay is removed and replaced one for one through OnHayCollected.
 */
using UnityEngine;
using System.Collections.Generic;

public class HaySpawner : MonoBehaviour
{
    public GameObject hayPrefab;
    public Transform mapPlane;
    public int maxHayCount = 8;
    public float minSpawnDistance = 3f;
    public int maxSpawnAttempts = 10;

    private List<GameObject> activeHays = new List<GameObject>();

    void Start()
    {
        SpawnHayUntilMax();
    }

    private void SpawnHayUntilMax()
    {
        // Destroyed entries are removed first so they do not count toward the cap.
        activeHays.RemoveAll(h => h == null);
        while (activeHays.Count < maxHayCount)
        {
            int countBefore = activeHays.Count;
            SpawnSingleHay();
            // Stops when a spawn adds nothing, such as no free spot or a missing reference.
            // Otherwise the loop would never end.
            if (activeHays.Count == countBefore)
                break;
        }
    }
    public List<GameObject> GetActiveHays()
    {
        activeHays.RemoveAll(h => h == null);
        // Returns the live list itself, so callers see later changes to it.
        return activeHays;
    }

    public void SpawnSingleHay()
    {
        if (activeHays.Count >= maxHayCount)
            return;

        if (mapPlane == null || hayPrefab == null)
        {
            Debug.LogError("HaySpawner: Jestem ślepym cwelem i nie wiem gdzie hayPrefab lub mapPlane!");
            return;
        }

        Bounds bounds = mapPlane.GetComponent<Renderer>().bounds;
        Vector3 spawnPosition = Vector3.zero;
        bool positionFound = false;

        // Up to maxSpawnAttempts random tries; the first spot clear of every hay is used.
        for (int i = 0; i < maxSpawnAttempts; i++)
        {
            float x = Random.Range(bounds.min.x, bounds.max.x);
            float z = Random.Range(bounds.min.z, bounds.max.z);
            // The height is fixed at 0, not taken from the plane's surface.
            Vector3 randomPos = new Vector3(x, 0, z);

            bool isFarEnough = true;
            foreach (var hay in activeHays)
            {
                if (hay == null) continue;
                float dist = Vector3.Distance(randomPos, hay.transform.position);
                if (dist < minSpawnDistance)
                {
                    isFarEnough = false;
                    break;
                }
            }

            if (isFarEnough)
            {
                spawnPosition = randomPos;
                positionFound = true;
                break;
            }
        }

        if (!positionFound)
        {
            Debug.LogWarning("HaySpawner: Hej jestem HaySpawner i jestem cwelem i chujowom mam pozycje " + maxSpawnAttempts + " zwiększ kurwo minSpawnDistance lub mape, lub zmniejsz maxHayCountS");
            return;
        }

        // Every spawned hay gets the same 270 degree X rotation.
        Quaternion prefabRotation = Quaternion.Euler(270, 0, 0);
        GameObject newHay = Instantiate(hayPrefab, spawnPosition, prefabRotation);
        // The prefab must carry a Hay component, or this line throws.
        newHay.GetComponent<Hay>().SetSpawner(this);
        activeHays.Add(newHay);
    }

    public void OnHayCollected(GameObject collectedHay)
    {
        // The collected hay still exists while it flies off. Removing it here stops it from
        // counting toward the cap and from blocking spawn spacing.
        activeHays.Remove(collectedHay);

        activeHays.RemoveAll(h => h == null);

        if (activeHays.Count < maxHayCount)
        {
            SpawnSingleHay();
        }
    }
}
