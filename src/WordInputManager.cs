/*
 * Collects keyboard text into a row of letter boxes, one per target-word letter, or boxCount of
 * them before any target is set, and compares the filled row with the target word. Filling the
 * last box triggers the check: a match raises onWordCorrect and leaves IsWordCorrect true, while a
 * mismatch raises onWordIncorrect, locks typing and clears the boxes after incorrectResetDelay.
 * SetTargetWord rebuilds the boxes, and SetInputActive both gates typing and shows or hides the
 * row through a CanvasGroup.
 */
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class WordInputManager : MonoBehaviour
{
    public bool IsWordCorrect => _isWordCorrect;

    [SerializeField]
    private string targetWord = "";

    [SerializeField]
    private int boxCount = 4;

    [SerializeField]
    private bool ignoreCase = true;

    [SerializeField]
    private bool latinOnly = true;

    [SerializeField]
    private RectTransform container;

    [SerializeField]
    private GameObject boxPrefab;

    [SerializeField]
    private Vector2 boxSize = new Vector2(48f, 48f);

    [SerializeField]
    private Color boxColor = new Color(1f, 1f, 1f, 0.15f);

    [SerializeField]
    private Color letterColor = Color.black;

    [SerializeField]
    private int fontSize = 28;

    [SerializeField]
    private float incorrectResetDelay = 0.8f;

    public UnityEvent onWordCorrect;
    public UnityEvent onWordIncorrect;
    public UnityEvent onLetterTyped;

    private readonly List<TMP_Text> _slots = new();
    /// <summary>
    /// Index of the next empty slot; it equals _slots.Count once the row is full.
    /// </summary>
    private int _currentIndex;
    /// <summary>
    /// Set after a wrong word until ResetInput runs, blocking every key including backspace.
    /// </summary>
    private bool _locked;
    private bool _inputActive = true;
    /// <summary>
    /// Cleared by the first SetTargetWord, after which an empty target yields no boxes instead of
    /// boxCount.
    /// </summary>
    private bool _useBoxCountFallback = true;
    private CanvasGroup _canvasGroup;
    private bool _isWordCorrect;

    private void Awake()
    {
        if (container == null)
            container = CreateDefaultContainer();

        BuildBoxes();

        _canvasGroup = container.GetComponent<CanvasGroup>();
        if (_canvasGroup == null)
            _canvasGroup = container.gameObject.AddComponent<CanvasGroup>();

        // _inputActive starts true, so this call passes the no-change check and hides the row with
        // alpha 0 until input is activated.
        SetInputActive(false);
    }

    private void Update()
    {
        if (ResultsScreen.IsGameOver)
            return;

        if (_locked)
            return;

        if (!_inputActive)
            return;

        string input = Input.inputString;
        if (string.IsNullOrEmpty(input))
            return;

        // inputString can hold several characters typed in one frame; each is handled in order.
        foreach (char c in input)
            HandleChar(c);
    }

    private void BuildBoxes()
    {
        // Destroys the parent of each slot text, which for a default box is the box object itself.
        foreach (var existing in _slots)
            if (existing != null)
                Destroy(existing.transform.parent.gameObject);

        _slots.Clear();
        _currentIndex = 0;

        // Example: target "MILK" gives 4 boxes; with no target and the fallback still on, boxCount
        // boxes.
        int count = !string.IsNullOrEmpty(targetWord)
            ? targetWord.Length
            : (_useBoxCountFallback ? boxCount : 0);

        for (int i = 0; i < count; i++)
        {
            GameObject box = boxPrefab != null
                ? Instantiate(boxPrefab, container)
                : CreateDefaultBox();

            // Needed for default boxes, which are created without a parent; false keeps their
            // local layout values.
            box.transform.SetParent(container, false);
            TMP_Text text = box.GetComponentInChildren<TMP_Text>();

            // Boxes without a text component are still created but never become slots.
            if (text != null)
            {
                text.text = string.Empty;
                _slots.Add(text);
            }
        }
    }

    private void HandleChar(char c)
    {
        // Backspace arrives in inputString as '\b'.
        if (c == '\b')
        {
            RemoveLastLetter();
            return;
        }

        if (!IsAllowedLetter(c))
            return;

        PlaceLetter(c);
    }

    private bool IsAllowedLetter(char c)
    {
        if (latinOnly)
            return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');

        return char.IsLetter(c);
    }

    private void PlaceLetter(char letter)
    {
        // Keys typed after the row is full are dropped.
        if (_currentIndex >= _slots.Count)
            return;

        // With ignoreCase the slot shows uppercase, so the comparison in CheckWord must also
        // ignore case.
        _slots[_currentIndex].text = ignoreCase ? letter.ToString().ToUpperInvariant() : letter.ToString();
        _currentIndex++;

        onLetterTyped?.Invoke();

        if (_currentIndex == _slots.Count)
            CheckWord();
    }

    private void RemoveLastLetter()
    {
        if (_currentIndex == 0)
            return;

        _currentIndex--;
        _slots[_currentIndex].text = string.Empty;
    }

    private void CheckWord()
    {
        // Rows built from the boxCount fallback have nothing to compare against, so filling them
        // does nothing.
        if (string.IsNullOrEmpty(targetWord))
            return;

        StringBuilder sb = new StringBuilder();
        foreach (var slot in _slots)
            sb.Append(slot.text);

        string result = sb.ToString();

        // Example: target "milk" typed as "milk" is stored as "MILK" and matches under
        // OrdinalIgnoreCase; with ignoreCase off, letters are kept as typed and must match
        // exactly.
        bool isCorrect = ignoreCase
            ? string.Equals(result, targetWord, System.StringComparison.OrdinalIgnoreCase)
            : result == targetWord;

        _isWordCorrect = isCorrect;

        if (isCorrect)
        {
            Debug.Log("Good.");
            onWordCorrect?.Invoke();
        }
        else
        {
            Debug.Log("Bad.");
            onWordIncorrect?.Invoke();
            _locked = true;
            // ResetInput runs after the delay, clearing the row and unlocking typing.
            Invoke(nameof(ResetInput), incorrectResetDelay);
        }
    }

    public void ResetInput()
    {
        foreach (var slot in _slots)
            slot.text = string.Empty;

        _currentIndex = 0;
        _locked = false;
        _isWordCorrect = false;
    }

    public void SetTargetWord(string newWord)
    {
        targetWord = newWord;
        _useBoxCountFallback = false;
        _isWordCorrect = false;
        _locked = false;
        BuildBoxes();
    }

    /// <summary>
    /// The smash zone calls this every frame, so unchanged values return early; hiding the row
    /// keeps typed letters in place.
    /// </summary>
    public void SetInputActive(bool active)
    {
        if (_inputActive == active)
            return;

        _inputActive = active;

        if (_canvasGroup != null)
            _canvasGroup.alpha = active ? 1f : 0f;
    }

    private RectTransform CreateDefaultContainer()
    {
        GameObject go = new GameObject("LetterBoxContainer", typeof(RectTransform));
        go.transform.SetParent(transform, false);

        RectTransform rt = go.GetComponent<RectTransform>();
        rt.anchorMin = new Vector2(0.5f, 0.5f);
        rt.anchorMax = new Vector2(0.5f, 0.5f);
        // Width 800 is only a starting value; the ContentSizeFitter below resizes the container to
        // the preferred width of its boxes.
        rt.sizeDelta = new Vector2(800, boxSize.y);

        HorizontalLayoutGroup layout = go.AddComponent<HorizontalLayoutGroup>();
        layout.spacing = 8f;
        layout.childAlignment = TextAnchor.MiddleCenter;
        layout.childForceExpandWidth = false;
        layout.childForceExpandHeight = false;

        ContentSizeFitter fitter = go.AddComponent<ContentSizeFitter>();
        fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

        return rt;
    }

    private GameObject CreateDefaultBox()
    {
        GameObject box = new GameObject("LetterBox", typeof(RectTransform));
        RectTransform rt = box.GetComponent<RectTransform>();
        rt.sizeDelta = boxSize;

        Image image = box.AddComponent<Image>();
        image.color = boxColor;

        // Preferred sizes let the layout group, with force-expand off, give each box exactly
        // boxSize.
        LayoutElement le = box.AddComponent<LayoutElement>();
        le.preferredWidth = boxSize.x;
        le.preferredHeight = boxSize.y;

        GameObject letter = new GameObject("Letter", typeof(RectTransform));
        letter.transform.SetParent(box.transform, false);

        RectTransform txtRt = letter.GetComponent<RectTransform>();
        // Full anchors with zero offsets stretch the letter over the whole box.
        txtRt.anchorMin = Vector2.zero;
        txtRt.anchorMax = Vector2.one;
        txtRt.offsetMin = Vector2.zero;
        txtRt.offsetMax = Vector2.zero;

        TextMeshProUGUI text = letter.AddComponent<TextMeshProUGUI>();
        text.alignment = TextAlignmentOptions.Center;
        text.fontSize = fontSize;
        text.color = letterColor;

        return box;
    }
}
