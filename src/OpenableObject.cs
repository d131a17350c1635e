/*
 * Plays Open and Close animator triggers on request, and finds an Animator in children if none is
 * assigned. It is marked obsolete.
 */
using UnityEngine;

[System.Obsolete()]
public class OpenableObject : MonoBehaviour
{
    /// <summary>
    /// Trigger names are hashed once to ids so each SetTrigger call avoids a string lookup.
    /// </summary>
    private static readonly int OpenTrigger = Animator.StringToHash("Open");
    private static readonly int CloseTrigger = Animator.StringToHash("Close");

    public Animator Animator;

    public void Start()
    {
        if (Animator == null)
        {
            Animator = GetComponentInChildren<Animator>();
        }
    }

    private void Reset() {
        if (Animator == null)
        {
            Animator = GetComponentInChildren<Animator>();
        }
    }

    public void Open()
    {
        Animator.SetTrigger(OpenTrigger);
    }

    public void Close()
    {
        Animator.SetTrigger(CloseTrigger);
    }
}
