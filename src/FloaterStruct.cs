using UnityEngine;

/// <summary>
/// Per-floater state of FloatManager. A struct, so FloatManager writes each copy back.
/// </summary>
public struct FloaterStruct
{
    public Vector3 CenterPos;
    public Vector3 Pos;
    public float Speed;
    public float Phase;
    public float Amount;
}
