// Stand-in for Animancer: plays a clip by keeping it as the current state with its speed (no animation is sampled).
using System.Collections.Generic;
using UnityEngine;

namespace Animancer
{
    public class AnimancerComponent : MonoBehaviour
    {
        private readonly List<AnimancerState> _states = new List<AnimancerState>();

        public AnimancerState CurrentState { get; private set; }

        /// <summary>Makes the clip's state (one per clip) the current one and returns it.</summary>
        public AnimancerState Play(AnimationClip clip)
        {
            var state = _states.Find(s => s.Clip == clip);
            if (state == null)
            {
                state = new AnimancerState(clip);
                _states.Add(state);
            }
            CurrentState = state;
            return state;
        }
    }

    public class AnimancerState
    {
        public AnimancerState(AnimationClip clip)
        {
            Clip = clip;
        }

        public AnimationClip Clip { get; }
        public float Speed { get; set; } = 1f;
    }
}
