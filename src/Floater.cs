/*
 * Holds a Speed and an Amount, each defaulting to 1, on a component.
 */
using UnityEngine;

public class Floater : MonoBehaviour
{
    public float Speed = 1;
    
    public float Amount = 1;
}
