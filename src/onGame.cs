using UnityEngine;

/// <summary>
/// A value type: assigning or passing it copies both number and sign.
/// </summary>
public struct onGame
{
    public int number;
    public int sign;
}
