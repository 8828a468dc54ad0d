using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine, the Lua state and the message queue are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The example's scene, built once; Lua runs through its console message, as on the host.</summary>
static class Game
{
    static readonly List<string> log = new List<string>();
    static bool started;

    public static void Start()
    {
        if (started) return;
        started = true;
        // Only plain logs: errors may come late from other tests' socket threads.
        Application.logMessageReceived += (text, stack, type) =>
        {
            if (type == LogType.Log) lock (log) log.Add(text);
        };
        Host.Start(Path.Combine(Host.Root, "example"));
        Engine.Frame();
    }

    /// <summary>What was logged, not counting errors, since the last call.</summary>
    public static List<string> Log()
    {
        lock (log)
        {
            var lines = new List<string>(log);
            log.Clear();
            return lines;
        }
    }

    /// <summary>Runs a Lua chunk in one frame and returns what was logged.</summary>
    public static List<string> Lua(string code)
    {
        Start();
        Log();
        MessageCenter.Post("Console", code);
        Engine.Frame();
        return Log();
    }
}
