// Stand-in for Unity's UI and events (UnityEngine.UI, UnityEngine.Events): layout and image components
// as plain data, and UnityEvent's listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color color;
    }

    public class LayoutElement : Component
    {
        public float preferredWidth, preferredHeight;
    }

    public class HorizontalLayoutGroup : Component
    {
        public float spacing;
        public TextAnchor childAlignment;
        public bool childForceExpandWidth = true, childForceExpandHeight = true;
    }

    public class ContentSizeFitter : Component
    {
        /// <summary>
        /// Unity's FitMode also has MinSize between these two, so PreferredSize is 1 here but 2 in
        /// Unity.
        /// </summary>
        public enum FitMode { Unconstrained, PreferredSize }

        public FitMode horizontalFit, verticalFit;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in _listeners.ToArray()) call();
        }
    }
}
