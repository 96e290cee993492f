/*
 * Spawns a random product prefab at this object's position under spawnParent each time a countdown
 * runs out; the countdown is frozen during game over and while the feed is stopped.
 */
using UnityEngine;

public class SpawnManager : MonoBehaviour
{
    [SerializeField]
    private ProductManager[] productPrefabs;

    [SerializeField]
    private Transform spawnParent;

    [SerializeField]
    private float interval = 2.5f;

    [SerializeField]
    private float intervalJitter = 0.5f;

    [SerializeField]
    private float minInterval = 1f;

    private float _timer;

    private void Awake()
    {
        // Zero makes the first spawn happen on the first running frame.
        _timer = 0f;
    }

    private void Update()
    {
        if (ResultsScreen.IsGameOver)
            return;

        if (FeedManager.Instance != null && FeedManager.Instance.IsStopped)
            return;

        _timer -= Time.deltaTime;
        if (_timer > 0f)
            return;

        SpawnRandom();
        // Example: interval 2.5 and jitter 0.5 give 2.0 to 3.0 seconds; interval 1.2 gives 0.7 to
        // 1.7, clamped to 1 to 1.7.
        _timer = Mathf.Max(minInterval, interval + Random.Range(-intervalJitter, intervalJitter));
    }

    public void SpawnRandom()
    {
        if (productPrefabs == null || productPrefabs.Length == 0)
            return;

        var prefab = productPrefabs[Random.Range(0, productPrefabs.Length)];
        Instantiate(prefab, transform.position, Quaternion.identity, spawnParent);
    }

    public void SetInterval(float newInterval)
    {
        // Takes effect only after the current countdown ends.
        interval = newInterval;
    }
}
