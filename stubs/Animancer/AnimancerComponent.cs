// Stand-in for Animancer: playing a clip gives its state, whose speed can be set (no animation is sampled).
using UnityEngine;

namespace Animancer
{
    public class AnimancerComponent : MonoBehaviour
    {
        public AnimancerState Play(AnimationClip clip) => new AnimancerState();
    }

    public class AnimancerState
    {
        public float Speed { get; set; } = 1f;
    }
}
