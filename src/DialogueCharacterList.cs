using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maps a Yarn speaker name to the character that says the line. Speakers are named by their
/// ObjectType; ChangeCharacter lets one object speak for all objects of its type.
/// </summary>
[Serializable]
public class DialogueCharacterList
{
    private GameManager _gameManager;
    private readonly Dictionary<ObjectType, DraggableObject> _speakers = new Dictionary<ObjectType, DraggableObject>();

    public void Init(GameManager gameManager)
    {
        _gameManager = gameManager;
        _speakers.Clear();
    }

    /// <summary>
    /// Null when the name is no ObjectType or no such character is in the scene.
    /// </summary>
    public DraggableObject GetDraggable(string name)
    {
        if (!Enum.TryParse(name, out ObjectType type))
            return null;

        if (_speakers.TryGetValue(type, out var speaker) && speaker != null)
            return speaker;
        return _gameManager.GetObjectByType(type);
    }

    /// <summary>
    /// Top centre of the speaker's collider. Lines and options without a known speaker are placed
    /// at the player.
    /// </summary>
    public Vector3 GetPosition(string name)
    {
        var character = GetDraggable(name);
        if (character == null)
            character = _gameManager.Player;
        if (character == null)
            return Vector3.zero;

        // A disabled collider reports empty bounds, so it is switched on while measuring.
        var collider = character.Collider;
        var colliderEnabled = collider.enabled;
        collider.enabled = true;
        var bounds = collider.bounds;
        collider.enabled = colliderEnabled;

        // Still empty while the character is inactive.
        if (bounds.size == Vector3.zero)
            return character.GetHeadPosition();
        return new Vector3(bounds.center.x, bounds.max.y, bounds.center.z);
    }

    public void ChangeCharacter(DraggableObject character)
    {
        _speakers[character.ObjectType] = character;
    }
}
