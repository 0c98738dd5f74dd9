/*
 * Stand-in for the SimpleInput plug-in (the on-screen joystick and buttons): it answers with the
 * values the host sets.
 */
using System.Collections.Generic;

public static class SimpleInput
{
    static Dictionary<string, float> axes = new Dictionary<string, float>();
    static HashSet<string> buttons = new HashSet<string>();

    public static float GetAxisRaw(string axis) { return axes.TryGetValue(axis, out float v) ? v : 0; }
    public static bool GetButton(string button) { return buttons.Contains(button); }

    public static void SetAxis(string axis, float value) { axes[axis] = value; }

    public static void SetButton(string button, bool down)
    {
        if (down)
            buttons.Add(button);
        else
            buttons.Remove(button);
    }

    public static void Reset()
    {
        axes.Clear();
        buttons.Clear();
    }
}
