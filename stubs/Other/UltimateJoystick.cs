// Stand-in for the Ultimate Joystick on-screen stick (UltimateJoystick): the host sets where each named stick is held.
using System.Collections.Generic;
using UnityEngine;

public class UltimateJoystick : MonoBehaviour
{
    static readonly Dictionary<string, Vector2> positions = new Dictionary<string, Vector2>();

    static UltimateJoystick()
    {
        EngineHost.Resetting += positions.Clear;
    }

    public static Vector2 GetPosition(string joystickName)
        => positions.TryGetValue(joystickName, out Vector2 p) ? p : Vector2.zero;

    public static void SetPosition(string joystickName, Vector2 position)
        => positions[joystickName] = position.magnitude > 1f ? position.normalized : position;
}
