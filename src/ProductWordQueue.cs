/*
 * Keeps one active product, whose word is the typing target, and a first-in, first-out list of
 * products waiting behind it. When the active one exits, the next surviving waiter becomes active
 * and its word goes to the word input, or an empty target is sent if none remain.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProductWordQueue : MonoBehaviour
{
    [SerializeField] private WordInputManager wordInput;

    private readonly List<Collider2D> _waiting = new List<Collider2D>();
    private Collider2D _active;

    public void RegisterEntry(Collider2D other)
    {
        // Colliders without a ProductManager, and ones already active or waiting, are ignored, so
        // re-entering a trigger never queues a product twice.
        if (!other.TryGetComponent<ProductManager>(out _)) return;

        if (other == _active) return;
        if (_waiting.Contains(other)) return;

        // if no active product, set it as active; otherwise add to waiting queue
        if (_active == null)
        {
            SetActive(other);
        }
        else
        {
            _waiting.Add(other);
        }
    }

    public void RegisterExit(Collider2D other) // unified CheckBoxArea and CheckNotValidArea
    {
        if (other == _active)
        {
            _active = null;
            AdvanceQueue();
        }
        else
        {
            _waiting.Remove(other);
        }
    }

    public bool IsActiveProduct(Collider2D other) => other == _active;

    public ProductManager ActiveProduct =>
        _active != null ? _active.GetComponent<ProductManager>() : null;

    // private
    private void SetActive(Collider2D other)  // set which product comes next
    {
        _active = other;
        wordInput.SetTargetWord(other.GetComponent<ProductManager>().Word);
    }

    private void AdvanceQueue()
    {
        while (_waiting.Count > 0)
        {
            Collider2D next = _waiting[0];
            _waiting.RemoveAt(0);
            // Destroyed products compare equal to null under Unity's equality, so they are dropped
            // and the loop tries the next one.
            if (next != null)
            {
                SetActive(next);
                return;
            }
        }
        // no one else in waiting
        wordInput.SetTargetWord(string.Empty);
    }
}
