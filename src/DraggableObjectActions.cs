/*
 * An Interaction pairs a target, either a specific DraggableObject or an ObjectType, with up to
 * two callbacks. Invoking it runs both callbacks, and a non-repeatable one then flags itself for
 * deletion. DraggableObjectActions holds the drag interaction and the list that DraggableObject
 * searches and prunes.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Events;
using Object = UnityEngine.Object;

[Serializable]
public class Interaction
{
    public DraggableObject Target;
    public ObjectType TargetType;

    public bool Repeatable;

    public UnityAction Invokable;
    public UnityAction<DraggableObject, DraggableObject> InvokableWithParams;
    public bool MarkedForDelete;

    /// <summary>
    /// The no-argument callback runs before the two-object one. Marking happens after both, and
    /// nothing is removed here.
    /// </summary>
    public void Invoke(DraggableObject obj1, DraggableObject obj2)
    {
        Invokable?.Invoke();
        InvokableWithParams?.Invoke(obj1, obj2);

        if (!Repeatable)
            MarkedForDelete = true;
    }

    /// <summary>
    /// An interaction without callbacks is ignored by HasInteractionWith.
    /// </summary>
    public bool AnyActive()
    {
        return Invokable != null || InvokableWithParams != null;
    }
}

[Serializable]
public class DraggableObjectActions
{
    public Interaction OnDragActionsInteraction;
    public List<Interaction> Interactions = new List<Interaction>();

    /// <summary>
    /// Only flags matching entries. DraggableObject.RemoveMarkedForDeleteInteractions removes them.
    /// </summary>
    public void RemoveInteractionsWith(DraggableObject who)
    {
        foreach (var interaction in Interactions)
        {
            if (interaction.Target == who)
            {
                interaction.MarkedForDelete = true;
            }
        }
    }
}
