// Stand-in for the Spine runtime (Spine, Spine.Unity). There is no skeleton art here: every animation is
// a blank placeholder of one second, and only its track timing is kept.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine
{
    public class TrackEntry
    {
        private const float Duration = 1f;
        private readonly bool _loop;
        private float _time;
        internal bool ended;

        internal TrackEntry(bool loop) => _loop = loop;

        public float TimeScale { get; set; } = 1f;

        /// <summary>Fires each time a loop ends; a looping entry goes on, a single one stops.</summary>
        public event Action<TrackEntry> Complete;

        internal void Advance(float delta)
        {
            _time += delta * TimeScale;
            while (!ended && _time >= Duration)
            {
                _time -= Duration;
                ended = !_loop;
                Complete?.Invoke(this);
            }
        }
    }

    public class AnimationState
    {
        private readonly Dictionary<int, TrackEntry> _tracks = new Dictionary<int, TrackEntry>();

        /// <summary>Replaces the track's entry.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            if (_tracks.TryGetValue(trackIndex, out TrackEntry old)) old.ended = true;
            return _tracks[trackIndex] = new TrackEntry(loop);
        }

        internal void Update(float delta)
        {
            foreach (TrackEntry entry in _tracks.Values.ToList()) entry.Advance(delta);
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public string AnimationName;

        public AnimationState AnimationState { get; } = new AnimationState();

        private void Update() => AnimationState.Update(Time.deltaTime);
    }
}
