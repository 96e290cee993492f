/*
 * Pauses the feed and attempts a smash whenever a product collider enters this trigger, with the
 * pause length picked from the product's word length. Each frame the word input is shown only
 * while the queue's active product overlaps the zone. A smash needs a correct word and an active
 * product that is in the zone and not yet resolved. It then scores, plays the hand and robot
 * animations and notifies the product's movement component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SmashManager : MonoBehaviour
{
    [SerializeField]
    private HandManager hand;

    [SerializeField]
    private WordInputManager wordInput;

    [SerializeField]
    private ProductWordQueue queue;

    [SerializeField]
    private RobotReaction robot;

    [SerializeField]
    private float stopDuration = 5f;

    /// <summary>
    /// Entries are checked in order and the first whose maxLetters is at or above the word length
    /// wins, so they must be sorted ascending.
    /// </summary>
    [SerializeField]
    private DurationByLength[] durations = new DurationByLength[]
    {
        new DurationByLength { maxLetters = 4, duration = 3f },
        new DurationByLength { maxLetters = 6, duration = 4f },
        new DurationByLength { maxLetters = 8, duration = 5f }
    };

    /// <summary>
    /// Colliders currently overlapping the trigger; destroyed ones are pruned before each check.
    /// </summary>
    private readonly HashSet<Collider2D> _inside = new();

    private void Update()
    {
        wordInput.SetInputActive(ActiveProductInZone());
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.TryGetComponent(out ProductManager product))
            return;

        _inside.Add(other);
        StartCoroutine(PauseBelt(GetDuration(product.Word)));
        // Covers a word typed correctly before the product arrived, since IsWordCorrect stays true
        // until the input is reset or retargeted.
        TrySmash();
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        _inside.Remove(other);
    }

    public void OnLetterTyped()
    {
        if (!ActiveProductInZone())
            return;

        hand.StartTap();
        if (robot != null)
            robot.PlayHit();
    }

    public void OnWordCorrect()
    {
        TrySmash();
    }

    private void TrySmash()
    {
        if (!wordInput.IsWordCorrect)
            return;

        if (!ActiveProductInZone())
            return;

        ProductManager active = queue.ActiveProduct;
        if (active == null || active.IsResolved)
            return;

        ScoreManager.Instance?.RegisterSmash(active);

        hand.StartSmash();

        if (robot != null)
            robot.PlayHit();

        if (active.TryGetComponent(out ProductMovementManager movement))
            movement.OnSmashed();
        else
            Debug.LogWarning($"[SMASH] На '{active.name}' нет ProductMovementManager", active);
    }

    private bool ActiveProductInZone()
    {
        _inside.RemoveWhere(c => c == null);

        foreach (var c in _inside)
            if (queue.IsActiveProduct(c))
                return true;

        return false;
    }

    private float GetDuration(string word)
    {
        if (string.IsNullOrEmpty(word) || durations == null || durations.Length == 0)
            return stopDuration;

        // Example: a five-letter word fails the 4 entry, matches 6 and gets 4 seconds; a
        // ten-letter word matches none and falls through to the last entry, 5 seconds.
        int len = word.Length;
        foreach (var entry in durations)
        {
            if (len <= entry.maxLetters)
                return entry.duration;
        }

        return durations[^1].duration;
    }

    private IEnumerator PauseBelt(float duration)
    {
        FeedManager.Instance.Stop();
        yield return new WaitForSeconds(duration);
        FeedManager.Instance.Resume();
    }

    [System.Serializable]
    private struct DurationByLength
    {
        public int maxLetters;
        public float duration;
    }
}
