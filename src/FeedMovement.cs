/*
 * Slides this feed object left each physics step at the shared conveyor speed, pausing while
 * stopped or when there is no manager, and destroys it once it passes destroyX.
 */
using UnityEngine;

public class FeedMovement : MonoBehaviour
{
    [SerializeField] private float destroyX = -1001f;

    private bool stopped = false;
    private Coroutine destroyRoutine;

    private void FixedUpdate()
    {
        if (FeedManager.Instance == null || FeedManager.Instance.IsStopped) return;
        transform.position += Vector3.left * FeedManager.Instance.Speed * Time.deltaTime;

        if (transform.position.x < destroyX)
        {
            Destroy(gameObject);
        }
    }
}
