/*
 * Moves a product left each frame at the shared conveyor speed and destroys it past destroyX. On
 * its first smash it zeroes any Rigidbody2D velocity and swaps its sprite after a short delay.
 */
using UnityEngine;

public class ProductMovementManager : MonoBehaviour
{
    [SerializeField] private float destroyX = -11f;
    [SerializeField] private Sprite newSprite;
    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private float spriteChangeDelay = 0.3f;

    private void Awake()
    {
        // Falls back to the first SpriteRenderer on this object or its children when none is
        // assigned.
        if (spriteRenderer == null)
            spriteRenderer = GetComponentInChildren<SpriteRenderer>();
    }

    private void Update()
    {
        if (FeedManager.Instance == null || FeedManager.Instance.IsStopped) return;
        transform.position += Vector3.left * FeedManager.Instance.Speed * Time.deltaTime;

        if (transform.position.x < destroyX)
        {
            Destroy(gameObject);
        }
    }

    private bool _smashed;
    public void OnSmashed()
    {
        // Repeated smash calls are ignored, so the sprite-swap coroutine starts only once per
        // product.
        if (_smashed) return;
        _smashed = true;

        // Stopping the Product from continuing
        if (TryGetComponent<Rigidbody2D>(out var rb))  // no Velocity (2022LTS)
            rb.linearVelocity = Vector2.zero;

        StartCoroutine(ChangeSpriteAfterDelay());
    }

    private System.Collections.IEnumerator ChangeSpriteAfterDelay()  // wait until hit moment passed
    {
        // A delay of zero or less swaps the sprite in the same frame as the smash.
        if (spriteChangeDelay > 0f)
            yield return new WaitForSeconds(spriteChangeDelay);
        if (spriteRenderer != null && newSprite != null)
            spriteRenderer.sprite = newSprite;
    }
}
