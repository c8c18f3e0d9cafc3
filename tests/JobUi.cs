using System.Linq;
using UnityEngine;

/// <summary>Interfaces as a level holds them: the component's fields set before it wakes.</summary>
public static class JobUi
{
    public static UiItemInfo Item(string name, UiItemType type, float x, float y, float w, float h)
    {
        UiItemInfo info = new UiItemInfo();
        info._Name = name;
        info._Type = type;
        info._Pos = new Vector2(x, y);
        info._Rect = new Rect(0f, 0f, w, h);
        return info;
    }

    public static UiItemInfo Button(string name, float x, float y)
    {
        return Item(name, UiItemType.BUTTON, x, y, 100, 40);
    }

    /// <summary>An inactive object with the component added; set its fields, then call Wake.</summary>
    public static T Add<T>(string name, params UiItemInfo[] items) where T : UiInterface
    {
        GameObject go = new GameObject(name);
        go.active = false;
        T ui = (T)go.AddComponent(typeof(T));
        ui._ItemInfo = items;
        return ui;
    }

    public static T Wake<T>(T ui, bool enabled) where T : MonoBehaviour
    {
        ui.enabled = enabled;
        ui.gameObject.active = true;
        return ui;
    }

    /// <summary>The backpack (UiBackpack, its page buttons, UiBackpackMenu) added, switched off, to the level's interface
    /// object before it wakes.</summary>
    public static UiBackpackMenu Backpack(GameObject go)
    {
        UiItemInfo quantity = Item("QuantityTemplate", UiItemType.TEXT, 0, 0, 64, 20);
        quantity._Skin = new GUISkin();
        quantity._NotInteractive = true;
        UiBackpack backpack = go.AddComponent<UiBackpack>();
        backpack._ItemInfo = new[]
        {
            Button("BtnBpClose", 560, 20), Button("BtnBpDecor", 20, 80), Button("BtnBpGift", 20, 140),
            Button("BtnBpMusic", 20, 200), Button("BtnBpHelp", 20, 260), quantity,
        };
        backpack.enabled = false;
        UiBackpackMenu menu = go.AddComponent<UiBackpackMenu>();
        menu._ParentInterfaceName = "UiBackpack";
        menu._ScrollPrevBtnName = "";
        menu._ScrollNextBtnName = "";
        menu._MenuRect = new Rect(150, 80, 384, 256);
        menu._ItemRect = new Rect(0, 0, 64, 64);
        menu._NumRowOrCol = 6;
        return menu;
    }

    /// <summary>A placeholder clip with its name and no length (a sound of it is done on the next frame).</summary>
    public static AudioClip Clip(string name)
    {
        AudioClip clip = new AudioClip();
        clip.name = name;
        return clip;
    }

    /// <summary>The level's NPC manager added to the object, holding the greeting, thank-you and refuse clips of the
    /// NPCs whose lines the global listing names with the prefixes (e.g. "DlgFran"), each a spoken line of 10 frames.</summary>
    public static NPCManager NpcSpeech(GameObject go, params string[] prefixes)
    {
        NPCManager npcs = go.AddComponent<NPCManager>();
        npcs._NPCInfo = new NPCManager.Info[0];
        npcs._NPCAudio = prefixes.SelectMany(p => new[] { p + "Greet", p + "ThankYou", p + "Refuse" })
            .Select(n => new AudioClip(n, 10 * PlayerLoop.FrameStep)).ToArray();
        return npcs;
    }

    public static AudioClip[] Clips(string name, int count)
    {
        AudioClip[] clips = new AudioClip[count];
        for (int i = 0; i < count; i++) clips[i] = Clip(name + i);
        return clips;
    }

    /// <summary>The bundle at the path under data/, as a level's assets come from it.</summary>
    public static AssetBundle Bundle(string path)
    {
        WWW www = new WWW(path);
        PlayerLoop.RunFrame();
        return www.assetBundle;
    }

    /// <summary>A blank placeholder texture with its name.</summary>
    public static Texture2D Tex(string name)
    {
        Texture2D tex = new Texture2D(4, 4);
        tex.name = name;
        return tex;
    }
}
