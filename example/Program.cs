// The start: a console host that does Unity's part for the scripts. It builds the scene and the
// prefabs that Unity would load, then runs frames and turns typed lines into clicks and messages.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using cn.sharesdk.unity3d;
using LuaFramework;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    private static bool screen;

    /// <summary>The repository folder: the first one up from the program that holds src/Resources.</summary>
    public static string Root
    {
        get
        {
            string dir = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "src", "Resources")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            }
            return dir;
        }
    }

    /// <summary>Sets the data folders and builds the scene; Lua's Main() runs last.</summary>
    public static void Start(string dataFolder)
    {
        Application.dataPath = Path.Combine(Root, "src");
        Application.persistentDataPath = dataFolder;
        new GameObject("Canvas");

        GameObject generator = new GameObject("CardGenerator");
        foreach (string path in new[] { "Cards", "kaipai", "kaipai/BankerText", "TouchCard", "TouchCard/touchContent", "TouchCard/TouchCardId" })
        {
            Node(generator, path);
        }
        Node(generator, "Text", typeof(Text));
        Node(generator, "Reset", typeof(Button));
        Node(generator, "kaipai/SureOpenCard", typeof(Button));
        Node(generator, "kaipai/count_chair0", typeof(Text)).GetComponent<Text>().text = "0";
        Node(generator, "kaipai/count_chair1", typeof(Text)).GetComponent<Text>().text = "0";
        Node(generator, "TouchCard/SureTouchCard", typeof(Button));
        Toggles(generator, "kaipai", "chair0", "chair1", "bao");
        Toggles(generator, "kaipai/BankerText", "Toggle", "Toggle (1)");
        Toggles(generator, "TouchCard/TouchCardId", "Toggle", "Toggle (1)");
        Node(generator, "kaipai/chair0/chair0Content");
        Node(generator, "kaipai/chair1/chair1Content");
        Node(generator, "kaipai/bao/chair0Content");
        GameObject touchCard = generator.transform.Find("TouchCard").gameObject;
        touchCard.AddComponent<CanvasGroup>();
        touchCard.SetActive(false);

        GameObject card = new GameObject("Card");
        Node(card, "CardContent", typeof(Image), typeof(Button));
        Node(card, "Remain", typeof(Text), typeof(Button));

        GameObject main = new GameObject("Main");
        CardGenerator cardGenerator = main.AddComponent<CardGenerator>();
        cardGenerator.generatorPrefab = generator;
        cardGenerator.cardPrefab = card;
        main.AddComponent<ShareSDK>();
        main.AddComponent<ShareScreenShot>();
        main.AddComponent<LuaManager>();
    }

    /// <summary>Adds an object at a path under root, with the given components.</summary>
    private static GameObject Node(GameObject root, string path, params Type[] components)
    {
        int slash = path.LastIndexOf('/');
        GameObject go = new GameObject(path.Substring(slash + 1));
        go.transform.SetParent(slash < 0 ? root.transform : root.transform.Find(path.Remove(slash)), false);
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    /// <summary>Toggles under one group object, in one ToggleGroup, the first on.</summary>
    private static void Toggles(GameObject root, string groupPath, params string[] names)
    {
        ToggleGroup group = root.transform.Find(groupPath).gameObject.AddComponent<ToggleGroup>();
        foreach (string name in names)
        {
            Toggle toggle = Node(root, groupPath + "/" + name, typeof(Toggle)).GetComponent<Toggle>();
            toggle.group = group;
            toggle.isOn = name == names[0];
        }
    }

    private static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : Path.Combine(Root, "example"));
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Add(line);
            }
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        // One typed line a frame, so that each one sees what the line before it did.
        while (!lines.IsCompleted)
        {
            string line;
            if (lines.TryTake(out line))
            {
                if (line.Trim() == "quit") break;
                Command(line);
            }
            Engine.Frame();
            // Like Unity's picture, the screen shows what the frame ends with.
            if (screen) Print(GameObject.Find("Canvas").transform, 0);
            screen = false;
            Thread.Sleep(33);
        }
    }

    private static void Command(string line)
    {
        string[] words = line.Trim().Split(' ');
        float x, y;
        if (words[0] == "click" && words.Length == 3 && float.TryParse(words[1], out x) && float.TryParse(words[2], out y))
        {
            Engine.Click(x, y);
        }
        else if (words[0] == "click")
        {
            GameObject go = GameObject.Find(line.Trim().Substring(5).Trim());
            if (go == null) Console.WriteLine("no active object at that path");
            else Engine.Click(go);
        }
        else if (words[0] == "screen")
        {
            screen = true;
        }
        else
        {
            MessageCenter.Post("Console", line);
        }
    }

    /// <summary>The active objects as an indented tree, with each Text's text and each Toggle's isOn.</summary>
    private static void Print(Transform parent, int depth)
    {
        foreach (Transform child in parent)
        {
            if (!child.gameObject.activeSelf) continue;
            Text text = child.GetComponent<Text>();
            Toggle toggle = child.GetComponent<Toggle>();
            Console.WriteLine(new string(' ', depth * 2) + child.name
                + (text != null ? " \"" + text.text + "\"" : string.Empty)
                + (toggle != null ? (toggle.isOn ? " [on]" : " [off]") : string.Empty));
            Print(child, depth + 1);
        }
    }
}
