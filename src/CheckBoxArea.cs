/*
 * Forwards every 2D trigger entry to the product word queue as a candidate.
 */
using UnityEngine;

public class CheckBoxArea : MonoBehaviour
{
    [SerializeField] private ProductWordQueue queueManager;

    private void OnTriggerEnter2D(Collider2D other)
    {
        queueManager.RegisterEntry(other);
    }
}
