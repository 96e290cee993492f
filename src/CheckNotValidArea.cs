/*
 * Marks a product that reaches this trigger as missed in the score, then tells the word queue that
 * the collider has left.
 */
using UnityEngine;

public class CheckNotValidArea : MonoBehaviour
{
    [SerializeField] private ProductWordQueue queueManager;

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Colliders without a ProductManager skip scoring but still reach RegisterExit, which only
        // acts on colliders it has queued.
        if (other.TryGetComponent<ProductManager>(out ProductManager product))
        {
            // Passed through without being smashed
            ScoreManager.Instance?.RegisterMissed(product);
        }
        queueManager.RegisterExit(other);  // unified with CheckBoxArea
    }
}
