/*
 * The host: does the engine's part. It loads the scene and runs frames, and feeds the on-screen
 * joystick, the buttons and the UI clicks from typed commands, one a line (see README).
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Assets.SimpleAndroidNotifications;
using Assets.SimpleAndroidNotifications.Data;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Every number parsed or formatted here uses this culture, so "wait 0.5" or a slider value
    /// reads and prints the same on any machine locale.
    /// </summary>
    static CultureInfo invariant = CultureInfo.InvariantCulture;

    public static void Main(string[] args)
    {
        // Saved values come from game.prefs in the working directory; --from-notification anywhere
        // in the arguments makes the launch look opened from notification 1 with data "CallBack".
        Load(Path.Combine(Directory.GetCurrentDirectory(), "game.prefs"), Array.IndexOf(args, "--from-notification") >= 0);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // With input from a file or pipe, each command is echoed, so the transcript shows it
            // before its output.
            if (Console.IsInputRedirected)
                Console.WriteLine("> " + line);
            Run(line);
        }
    }

    /// <summary>A launch: the saved values, the scene, and its first frame.</summary>
    public static void Load(string prefsPath, bool fromNotification, int seed = 1)
    {
        // Order matters: the engine is reset with the seed first, then prefs are loaded and input
        // and notification state cleared, so the scene built next and its first frame see only
        // this launch's values.
        Engine.Reset(seed);
        PlayerPrefs.Load(prefsPath);
        SimpleInput.Reset();
        NotificationManager.scheduled.Clear();
        // Scripts read this through NotificationManager.GetNotificationCallback, so it must be set
        // before the first frame runs.
        NotificationManager.openedFrom = fromNotification ? new NotificationCallback { Id = 1, Data = "CallBack" } : null;
        Scene.Build();
        Engine.Frame();
    }

    public static void Run(string line)
    {
        // Runs of blanks are dropped, e.g. "  axis  Horizontal 1 " gives the words axis,
        // Horizontal and 1.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            // Blank lines and words starting with # do nothing. "wait" turns seconds into frames
            // by rounding; with a step of 0.02, "wait 1" runs 50 frames, and a time under half a
            // step runs none. Unmatched first words go to Click.
            if (words.Length == 0 || words[0].StartsWith("#"))
                return;
            else if (words[0] == "wait")
                for (int i = (int)Math.Round(float.Parse(words[1], invariant) / Engine.Step); i > 0; i--)
                    Engine.Frame();
            else if (words[0] == "axis")
                SimpleInput.SetAxis(words[1], float.Parse(words[2], invariant));
            else if (words[0] == "button")
                SimpleInput.SetButton(words[1], words[2] == "1");
            else if (words[0] == "show")
                Console.Write(Show());
            else
                Click(words, line.Trim());
        }
        catch (Exception e)
        {
            // A missing word, a bad number or an exception inside an invoked method ends only this
            // command; reflection wraps a method's exception, so its inner message is printed when
            // there is one.
            Console.WriteLine("error: " + (e.InnerException ?? e).Message);
        }
    }

    /// <summary>A UI click: the public method of the scene's component of that type.</summary>
    static void Click(string[] words, string line)
    {
        // The first word must be Type.Method, e.g. "OptionsManager.ToggleMinimap true"; any other
        // shape is rejected.
        string[] name = words[0].Split('.');
        if (name.Length != 2)
            throw new ArgumentException("unknown command " + words[0]);
        // Objects are scanned in engine order and the first component whose type name matches is
        // kept, so only one instance of a type can be clicked.
        Component target = null;
        foreach (GameObject g in Engine.objects)
            foreach (Component c in g.GetComponents<Component>())
                if (target == null && c.GetType().Name == name[0])
                    target = c;
        if (target == null)
            throw new ArgumentException("no " + name[0] + " in the scene");
        // A method matches by name and by taking as many parameters as there are argument words,
        // or, with two or more words, a single string, so "PlayerManager.SetPlayerName Sir Ivor"
        // passes a name with a space.
        int count = words.Length - 1;
        MethodInfo method = Array.Find(target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance),
            m => m.Name == name[1] && (m.GetParameters().Length == count || (count > 1 && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(string))));
        if (method == null)
            throw new ArgumentException("no " + words[0] + " taking " + count + " arguments");
        ParameterInfo[] parameters = method.GetParameters();
        object[] args = new object[parameters.Length];
        // In the single-string case the rest of the trimmed line is passed with its inner spacing
        // kept; otherwise each word is converted to its parameter's type, e.g. "true" to bool or
        // "0.5" to float.
        for (int i = 0; i < args.Length; i++)
            args[i] = Convert.ChangeType(args.Length < count ? line.Substring(words[0].Length).Trim() : words[i + 1], parameters[i].ParameterType, invariant);
        // The control's own part runs first, with the first argument as text, so a toggle or
        // slider already holds the new value when the script's method reads it.
        if (Scene.controls.ContainsKey(words[0]))
            Scene.controls[words[0]](Convert.ToString(args[0], invariant));
        method.Invoke(target, args);
    }

    /// <summary>The screen: each active UI element under the canvas, then the minimap.</summary>
    public static string Show()
    {
        StringBuilder s = new StringBuilder("-- screen --\n");
        ShowUI(Scene.canvas, "", s);
        s.Append("-- minimap --\n");
        // Characters are listed whether active or not, marked active or off, with the mood of
        // those that carry an Enemy.
        foreach (Transform t in Scene.characters)
        {
            Enemy enemy = t.GetComponent<Enemy>();
            s.Append(t.name + " " + t.position + (t.gameObject.activeInHierarchy ? " active" : " off") + (enemy ? " " + enemy.mood : "") + "\n");
        }
        // Icons are found only by a name ending in Icon and listed only while active in the
        // hierarchy, so the inactive icon prefabs never appear.
        foreach (GameObject g in Engine.objects)
            if (g.name.EndsWith("Icon") && g.activeInHierarchy)
                s.Append(g.name + " " + g.transform.position + "\n");
        return s.ToString();
    }

    /// <summary>
    /// Depth first, two spaces deeper per level; an inactive child is skipped with everything
    /// beneath it.
    /// </summary>
    static void ShowUI(Transform parent, string indent, StringBuilder s)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            GameObject g = parent.GetChild(i).gameObject;
            if (!g.activeSelf)
                continue;
            s.Append(indent + g.name);
            // Each component present adds its own suffix; slider values print with at most two
            // decimals, e.g. 0.333 as 0.33, and a non-interactable toggle gets (locked).
            if (g.GetComponent<Text>())
                s.Append(": " + g.GetComponent<Text>().text);
            if (g.GetComponent<InputField>())
                s.Append(": [" + g.GetComponent<InputField>().text + "]");
            if (g.GetComponent<Slider>())
                s.Append(": " + g.GetComponent<Slider>().value.ToString("0.##", invariant));
            if (g.GetComponent<Toggle>())
                s.Append(g.GetComponent<Toggle>().isOn ? ": on" : ": off").Append(g.GetComponent<Toggle>().interactable ? "" : " (locked)");
            if (g.GetComponent<Image>())
                s.Append(": " + (g.GetComponent<Image>().sprite ? g.GetComponent<Image>().sprite.name : ""));
            s.Append("\n");
            ShowUI(g.transform, indent + "  ", s);
        }
    }
}
