using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The start: does what the engine does for the startup level (one object holding the startup scripts, with their
/// inspector fields as the level sets them, and the loading screen the level holds; placeholder art) and runs the
/// frame loop over the input script.
/// Usage: Player.exe [input script] [--frames N]
/// </summary>
public static class Program
{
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

    /// <summary>The startup level's objects: its scripts (fields set before they wake, as a level loads) and the
    /// loading screen it holds, kept across levels.</summary>
    public static GameObject CreateStartupObject()
    {
        Texture2D blank = new Texture2D(4, 4);
        GameObject go = new GameObject("Startup");
        go.active = false;

        WiiFrameUpdate frameUpdate = go.AddComponent<WiiFrameUpdate>();
        frameUpdate._Icons = new Texture2D[] { blank };
        frameUpdate._ButtonImages = ButtonImages("A", "B", "1", "2");
        frameUpdate._BufferSize = 64;
        frameUpdate._WiiErrorSkin = new GUISkin();
        frameUpdate._WindowID = 1;
        frameUpdate._WindowRect = new Rect(120f, 140f, 400f, 200f);
        frameUpdate._Banner = blank;

        // the splash interface is off in the level: ProductStartup turns it on for a fresh start, not after a restart
        UiStartup splash = go.AddComponent<UiStartup>();
        splash._SplashTime = 2f;
        splash.enabled = false;
        go.AddComponent<ProductStartup>();
        go.active = true;

        GameObject screenObject = new GameObject("PfWiiLoadingScreen");
        screenObject.active = false;
        WiiLoadingScreen screen = screenObject.AddComponent<WiiLoadingScreen>();
        screen._ImageTextures = new Texture[] { blank, new Texture2D(4, 4) };
        screen._FadeTexture = blank;
        screen._FadeTime = 0.5f;
        screen._ChangeDelay = 0f;
        screenObject.active = true;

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
            if (Application.loadedLevelName == WiiLoadTransition.TRANSITION_LEVEL)
            {
                new GameObject("PfLoadTransition").AddComponent<WiiLoadTransition>();
            }
        }
    }

    // the message window's button icons, one per button its texts name
    private static ButtonImage[] ButtonImages(params string[] buttons)
    {
        ButtonImage[] images = new ButtonImage[buttons.Length];
        for (int i = 0; i < buttons.Length; i++)
        {
            images[i] = new ButtonImage();
            images[i]._ButtonName = buttons[i];
            images[i]._ButtonTexture = new Texture2D(25, 25);
        }
        return images;
    }

    private static string Describe(GameObject go)
    {
        List<string> names = new List<string>();
        foreach (Component c in go.GetComponents(typeof(Component))) names.Add(c.GetType().Name);
        return string.Join(", ", names.ToArray());
    }
}
