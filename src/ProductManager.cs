using UnityEngine;

public class ProductManager : MonoBehaviour
{
    [Tooltip("Name")]
    [SerializeField] private string word = "BOX";
    /// <summary>
    /// Always upper-cased, so the inspector casing doesn't matter.
    /// </summary>
    public string Word => word.ToUpperInvariant();

    public bool IsResolved {get; private set;}  // has been handled (already typed/passed without hitting)
    public void MarkResolved()
    {
        IsResolved = true;
    }
}
