using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The start: does what the engine does for the startup level (one object holding the startup scripts, with their
/// inspector fields as the level sets them, placeholder art) and runs the frame loop over the input script.
/// Usage: Player.exe [input script] [--frames N]
/// </summary>
public static class Program
{
    // the startup level's scripts, in the order the level holds them
    private static readonly string[] sStartupScripts = { "WiiFrameUpdate", "UiStartup", "ProductStartup" };

    public static int Main(string[] args)
    {
        string scriptPath = null;
        int extraFrames = 0;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--frames" && i + 1 < args.Length) extraFrames = int.Parse(args[++i]);
            else scriptPath = args[i];
        }
        InputScript script = scriptPath != null ? InputScript.FromFile(scriptPath) : new InputScript("");
        if (extraFrames > 0) script.Add("wait " + extraFrames);

        GameObject startup = CreateStartupObject();
        Console.WriteLine("Player: startup object '" + startup.name + "' holds " + Describe(startup));

        Input.Script = script;
        int frames = 0;
        string level = Application.loadedLevelName;
        while (!script.Finished)
        {
            PlayerLoop.RunFrame();
            frames++;
            if (Application.loadedLevelName != level)
            {
                level = Application.loadedLevelName;
                Console.WriteLine("Player: frame " + frames + ", level " + level);
            }
        }
        Console.WriteLine("Player: ran " + frames + " frames, level '" + Application.loadedLevelName + "', "
            + PlayerLoop.Exceptions.Count + " script exceptions");
        return PlayerLoop.Exceptions.Count == 0 ? 0 : 1;
    }

    /// <summary>The startup level's object with the components the startup code expects to find together.</summary>
    public static GameObject CreateStartupObject()
    {
        // as a level loads: the fields are set before the scripts wake
        GameObject go = new GameObject("Startup");
        go.active = false;
        List<string> missing = new List<string>();
        foreach (string name in sStartupScripts)
        {
            Component c = FindScript(name) != null ? go.AddComponent(name) : null;
            if (c == null)
            {
                missing.Add(name);
                continue;
            }
            SetLevelFields(c);
        }
        if (missing.Count > 0)
        {
            Console.WriteLine("Player: startup scripts still out of the build: " + string.Join(", ", missing.ToArray()));
        }
        go.active = true;

        // the loading screen the startup level holds, kept across levels
        GameObject screen = new GameObject("PfWiiLoadingScreen");
        screen.active = false;
        if (FindScript("WiiLoadingScreen") != null)
        {
            SetLevelFields(screen.AddComponent("WiiLoadingScreen"));
        }
        screen.active = true;
        new GameObject("PlayerLevels").AddComponent<PlayerLevels>();
        return go;
    }

    /// <summary>What the engine does on a level load: the levels the start passes through hold their objects.</summary>
    private class PlayerLevels : MonoBehaviour
    {
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        private void OnLevelWasLoaded(int level)
        {
            // the transition level holds the script that goes on to the level asked for
            if (Application.loadedLevelName == "LoadTransition" && FindScript("WiiLoadTransition") != null)
            {
                new GameObject("PfLoadTransition").AddComponent("WiiLoadTransition");
            }
        }
    }

    private static Type FindScript(string name)
    {
        foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
        {
            Type t = a.GetType(name, false);
            if (t != null) return t;
        }
        return Assembly.Load("Assembly-CSharp").GetType(name, false);
    }

    // the inspector fields the startup level gives its scripts; art is a blank placeholder
    private static void SetLevelFields(Component c)
    {
        Texture2D blank = new Texture2D(4, 4);
        switch (c.GetType().Name)
        {
            case "WiiFrameUpdate":
                Set(c, "_Icons", new Texture2D[] { blank });
                Set(c, "_ButtonImages", ButtonImages(c.GetType().Assembly, "A", "B", "1", "2"));
                Set(c, "_BufferSize", 64);
                Set(c, "_WiiErrorSkin", new GUISkin());
                Set(c, "_WindowID", 1);
                Set(c, "_WindowRect", new Rect(120f, 140f, 400f, 200f));
                Set(c, "_Banner", blank);
                break;
            case "UiStartup":
                Set(c, "_SplashTime", 2f);
                break;
            case "WiiLoadingScreen":
                Set(c, "_ImageTextures", new Texture[] { blank, new Texture2D(4, 4) });
                Set(c, "_FadeTexture", blank);
                Set(c, "_FadeTime", 0.5f);
                Set(c, "_ChangeDelay", 0f);
                break;
        }
    }

    // the message window's button icons (ButtonImage: _ButtonName, _ButtonTexture), one per button its texts name
    private static Array ButtonImages(Assembly game, params string[] buttons)
    {
        Type type = game.GetType("ButtonImage", false);
        if (type == null) return null;
        Array images = Array.CreateInstance(type, buttons.Length);
        for (int i = 0; i < buttons.Length; i++)
        {
            object image = Activator.CreateInstance(type);
            type.GetField("_ButtonName").SetValue(image, buttons[i]);
            type.GetField("_ButtonTexture").SetValue(image, new Texture2D(25, 25));
            images.SetValue(image, i);
        }
        return images;
    }

    private static void Set(Component c, string field, object value)
    {
        FieldInfo f = c.GetType().GetField(field);
        if (f != null && f.FieldType.IsInstanceOfType(value)) f.SetValue(c, value);
        else if (f != null && f.FieldType.IsArray && value is Array)
        {
            Array src = (Array)value;
            Array dst = Array.CreateInstance(f.FieldType.GetElementType(), src.Length);
            Array.Copy(src, dst, src.Length);
            f.SetValue(c, dst);
        }
    }

    private static string Describe(GameObject go)
    {
        List<string> names = new List<string>();
        foreach (Component c in go.GetComponents(typeof(Component))) names.Add(c.GetType().Name);
        return string.Join(", ", names.ToArray());
    }
}
