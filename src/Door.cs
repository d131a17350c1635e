/*
 * Plays open and close clips through Animancer, and on Start copies LetDoorDraggable onto the
 * DraggableObject found on itself or a parent, if any.
 */
using Animancer;
using UnityEngine;

public class Door : MonoBehaviour
{
    public Animator Animator;
    public Transform SnapPoint;
    public AnimancerComponent Animancer;
    
    [SerializeField] private AnimationClip _openAnimation;
    [SerializeField] private AnimationClip _closeAnimation;

    public bool LetDoorDraggable;

    void Start()
    {
        DraggableObject parent = GetComponentInParent<DraggableObject>();
        if (parent != null) parent.Draggable = LetDoorDraggable;
    }

    public void Open(float speed = 1f)
    {
        Animancer.Play(_openAnimation).Speed = speed;
    }

    public void Close()
    {
        // Closing always runs at triple speed, whatever speed the last Open used.
        Animancer.Play(_closeAnimation).Speed = 3f;
    }
}
