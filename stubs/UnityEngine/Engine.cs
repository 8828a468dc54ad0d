// Stand-in for Unity's player loop, input, logging and resources (UnityEngine). Engine is the
// stand-in's own API: the host and the tests run frames and clicks through it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SkiaSharp;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<Object> destroys = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frame;
        private static Vector2? click;
        private static readonly List<GameObject> clicked = new List<GameObject>();

        /// <summary>Starts, Updates, clicks on objects, coroutines, the OnGUI pass, end-of-frame coroutines, then the destroys.</summary>
        public static void Frame()
        {
            frame++;
            MonoBehaviour[] behaviours = GameObject.all.ToArray().SelectMany(go => go.components.OfType<MonoBehaviour>()).ToArray();
            foreach (MonoBehaviour m in behaviours)
            {
                if (m.live && !m.started)
                {
                    m.started = true;
                    m.Call("Start");
                }
            }
            Run(behaviours, "Update");
            GameObject[] gos = clicked.ToArray();
            clicked.Clear();
            foreach (GameObject go in gos) Send(go);
            Resume(false);
            Run(behaviours, "OnGUI");
            click = null;
            Resume(true);
            // Destroys are applied only here, after OnGUI and end-of-frame coroutines, so an
            // object destroyed in an Update still gets those calls; Unity applies them after the
            // Update loop, before rendering.
            Object[] pending = destroys.ToArray();
            destroys.Clear();
            foreach (Object o in pending)
            {
                if (!o.destroyed) o.DestroyNow();
            }
        }

        private static void Run(MonoBehaviour[] behaviours, string method)
        {
            foreach (MonoBehaviour m in behaviours)
            {
                if (m.live) m.Call(method);
            }
        }

        private static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!coroutines.Contains(c)) continue;
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy) coroutines.Remove(c);
                else if (c.endOfFrame == endOfFrame && (endOfFrame || c.frame < frame)) c.Step();
            }
        }

        /// <summary>In the next frame, after the Updates, as Unity's event system does, sends pointer down, up and click
        /// to the object's components that handle them.</summary>
        public static void Click(GameObject go)
        {
            clicked.Add(go);
        }

        private static void Send(GameObject go)
        {
            if (go.destroyed || !go.activeInHierarchy) return;
            var data = new PointerEventData { position = go.transform.localPosition };
            // Only the clicked object's own enabled components get the events; Unity's event
            // system would pass each event up to the nearest parent that handles it.
            Component[] handlers = go.components.Where(c => (c as Behaviour)?.enabled != false).ToArray();
            foreach (IPointerDownHandler h in handlers.OfType<IPointerDownHandler>()) h.OnPointerDown(data);
            foreach (IPointerUpHandler h in handlers.OfType<IPointerUpHandler>()) h.OnPointerUp(data);
            foreach (IPointerClickHandler h in handlers.OfType<IPointerClickHandler>()) h.OnPointerClick(data);
        }

        /// <summary>In the next OnGUI pass, the GUI.Button whose rect holds this point returns true.</summary>
        public static void Click(float x, float y)
        {
            click = new Vector2(x, y);
        }

        internal static bool Hit(Rect r)
        {
            return click.HasValue && click.Value.x >= r.x && click.Value.x <= r.x + r.width
                && click.Value.y >= r.y && click.Value.y <= r.y + r.height;
        }
    }

    public static class GUI
    {
        public static bool Button(Rect position, string text)
        {
            return Engine.Hit(position);
        }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception,
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Emit(message, LogType.Log);
        }

        public static void LogError(object message)
        {
            Emit(message, LogType.Error);
        }

        private static void Emit(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Error ? "Error: " + text : text);
            Application.Raise(text, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static string dataPath { get; set; }
        public static string persistentDataPath { get; set; }

        internal static void Raise(string text, LogType type)
        {
            LogCallback handler = logMessageReceived;
            // Handlers always get an empty stack trace here, where Unity passes one.
            if (handler != null) handler(text, string.Empty, type);
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public static class Resources
    {
        /// <summary>A Texture2D, or a Sprite of it, from dataPath/Resources/path.png; null where there is none.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(Application.dataPath, "Resources", path + ".png");
            if (!File.Exists(file)) return null;
            Texture2D texture;
            using (SKBitmap bitmap = SKBitmap.Decode(file))
            {
                // The decoded bitmap gives only the size: the texture's pixels stay zero, where
                // Unity's loaded texture holds the image.
                texture = new Texture2D(bitmap.Width, bitmap.Height, TextureFormat.RGB24, false);
            }
            if (typeof(T) == typeof(Sprite))
            {
                return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)) as T;
            }
            return texture as T;
        }
    }
}
