/*
 * Helpers for MonoBehaviour, ObjectType and GameObject. One runs a list of coroutines side by side
 * and completes only when all of them have ended. Two classify ObjectType values. The last returns
 * an existing component or attaches a new one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Extensions
{
    /// <summary>
    /// Each coroutine is wrapped so that its end increments a shared counter. The outer routine
    /// then yields one frame at a time until the counter equals the list length, so an empty list
    /// ends without yielding.
    /// </summary>
    public static IEnumerator WaitForAllCoroutines(this MonoBehaviour monoBehaviour, List<IEnumerator> coroutines)
    {
        var counter = 0;

        IEnumerator RunAndNotify(IEnumerator coroutine, UnityEngine.Events.UnityAction onEnd)
        {
            yield return monoBehaviour.StartCoroutine(coroutine);
            onEnd();
        }

        foreach (IEnumerator coroutine in coroutines)
        {
            monoBehaviour.StartCoroutine(RunAndNotify(coroutine, () => ++counter));
        }

        while (counter < coroutines.Count)
        {
            yield return null;
        }
    }

    public static bool HasCharacterAnimations(this ObjectType objectType)
    {
        // AdvocateHole is where this and IsCharacter disagree: it counts as a character but has no
        // character animations. Every unlisted value returns true.
        switch (objectType)
        {
            case ObjectType.None:
            case ObjectType.SmallAdvocateBox:
            case ObjectType.AdvocateHole:
                return false;
        }

        return true;
    }

    public static bool IsCharacter(this ObjectType objectType)
    {
        if (objectType == ObjectType.None ||
            objectType == ObjectType.SmallAdvocateBox)
        {
            return false;
        }

        return true;
    }

    public static T GetOrAddComponent<T>(this GameObject self) where T : Component
    {
        var component = self.GetComponent<T>();
        // The comparison uses Unity's null check, so a destroyed component is replaced by a
        // freshly added one.
        return component != null ? component : self.AddComponent<T>();
    }
}
