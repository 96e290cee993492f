/*
 * Moves a pressing hand through a cycle of descending, pausing and returning to its start
 * position, as either a fast tap or a slower smash. A descent ends at maxDepth below the start, or
 * when the hand's trigger touches a product or a feed-tagged collider. At the end of the pause the
 * hit or tap sound plays and the hand moves back. Dust can spawn once per descent at the impact
 * point, optionally after a delay.
 */
using UnityEngine;
using System.Collections;

public class HandManager : MonoBehaviour
{
    [SerializeField] private float speed = 5f;
    [SerializeField] private float pauseTime = 0.5f;
    [SerializeField] private float returnSpeed = 10f;

    [SerializeField] private float tapSpeed = 20f;
    [SerializeField] private float tapPauseTime = 0.05f;
    [SerializeField] private float tapReturnSpeed = 25f;

    [SerializeField] private float maxDepth = 3f;
    [SerializeField] private AudioClip hitClip;
    [SerializeField] private AudioClip tapClip;
    [SerializeField] private GameObject dustPrefab;
    [SerializeField] private Transform dustPoint;
    [SerializeField] private float dustDelay = 0f;
    [SerializeField] private Vector2 dustOffset = Vector2.zero;
    [SerializeField] private float dustLifetime = 1f;
    [SerializeField] private bool dustOnTap = false;
    [SerializeField] private string feedTag = "Feed";

    [SerializeField] private bool debugLogs = true;

    private AudioSource audioSource;
    /// <summary>
    /// Captured in Start as the resting point; every descent depth and every return is measured
    /// against it.
    /// </summary>
    private Vector3 startPos;

    private enum State { Idle, Descending, Paused, Returning }
    private State state = State.Idle;

    private float timer;

    /// <summary>
    /// True from StartSmash until the pause ends, so it is already false while the hand is still
    /// travelling back up.
    /// </summary>
    public bool IsSmashing { get; private set; } = false;

    private bool isTap;
    private bool dustPlayedThisDescent;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    private void Start()
    {
        startPos = transform.position;
    }

    private void Update()
    {
        switch (state)
        {
            case State.Descending:
                // Example: with speed 5 and maxDepth 3, full depth is reached after about 0.6 s if
                // nothing is hit first.
                transform.position += Vector3.down * (isTap ? tapSpeed : speed) * Time.deltaTime;

                if (startPos.y - transform.position.y >= maxDepth)
                {
                    PlayDust(transform.position);
                    EnterPause();
                }
                break;

            case State.Paused:
                timer += Time.deltaTime;
                if (timer >= (isTap ? tapPauseTime : pauseTime))
                {
                    PlayHitSound();
                    timer = 0f;
                    state = State.Returning;
                    IsSmashing = false;
                }
                break;

            case State.Returning:
                transform.position = Vector3.MoveTowards(
                    transform.position, startPos, (isTap ? tapReturnSpeed : returnSpeed) * Time.deltaTime
                );
                // MoveTowards lands exactly on the target once the remaining distance is shorter
                // than one step, so this equality check does end the return.
                if (transform.position == startPos)
                {
                    state = State.Idle;
                }
                break;
        }
    }

    public void StartTap()
    {
        // A tap cannot interrupt a smash in progress, but a smash always restarts the descent,
        // even in the middle of a tap.
        if (IsSmashing) return;
        isTap = true;
        BeginDescent();
    }

    public void StartSmash()
    {
        isTap = false;
        IsSmashing = true;
        BeginDescent();
    }

    public void StartDescend() => StartSmash();

    private void BeginDescent()
    {
        state = State.Descending;
        dustPlayedThisDescent = false;
    }

    private void EnterPause()
    {
        state = State.Paused;
        timer = 0f;
    }

    private void PlayHitSound()
    {
        if (audioSource == null) return;
        AudioClip clip = (isTap && tapClip != null) ? tapClip : hitClip;
        if (clip != null) audioSource.PlayOneShot(clip);
    }

    private void PlayDust(Vector3 position)
    {
        if (dustPrefab == null) return;
        // Only the first impact of a descent spawns dust, and taps make dust only when dustOnTap
        // is set.
        if (dustPlayedThisDescent) return;
        if (isTap && !dustOnTap) return;

        dustPlayedThisDescent = true;

        // A fixed dustPoint overrides the impact position, and the offset applies in both cases.
        Vector3 spawnPos = (dustPoint != null ? dustPoint.position : position) + (Vector3)dustOffset;

        if (dustDelay > 0f)
        {
            StartCoroutine(SpawnDustAfterDelay(spawnPos));
        }
        else
        {
            SpawnDust(spawnPos);
        }
    }

    private IEnumerator SpawnDustAfterDelay(Vector3 pos)
    {
        yield return new WaitForSeconds(dustDelay);
        SpawnDust(pos);
    }

    private void SpawnDust(Vector3 pos)
    {
        GameObject dust = Instantiate(dustPrefab, pos, Quaternion.identity);
        // A lifetime of zero or less leaves the spawned dust in place with no timed destroy.
        if (dustLifetime > 0f) Destroy(dust, dustLifetime);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (state != State.Descending) return;

        // Products stop the hand without dust, and the check looks at parents so a child collider
        // counts; feed contact spawns dust at the point on that collider closest to the hand.
        if (other.GetComponentInParent<ProductManager>() != null)
        {
            EnterPause();
            return;
        }

        if (!string.IsNullOrEmpty(feedTag) && other.CompareTag(feedTag))
        {
            Vector3 impactPoint = other.ClosestPoint(transform.position);
            PlayDust(impactPoint);
            EnterPause();
        }
    }
}
