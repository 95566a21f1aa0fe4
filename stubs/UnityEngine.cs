// Stand-in for the part of the Unity engine that the GameState scripts touch; it is not Unity.
// Engine plays the engine's own part: it creates components, calls their Awake, OnEnable, Start,
// Update, OnDisable and OnDestroy, runs coroutines and keeps the clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Stand-in: Destroy calls OnDisable then OnDestroy and drops the component's coroutines.
    /// </summary>
    public class Object
    {
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                gameObject.components.ForEach(Destroy);
            }
            else if (obj is MonoBehaviour behaviour && Engine.live.Remove(behaviour))
            {
                behaviour.Send("OnDisable");
                behaviour.Send("OnDestroy");
            }
        }
    }

    /// <summary>
    /// Stand-in: AddComponent calls the component's Awake then OnEnable.
    /// </summary>
    public class GameObject : Object
    {
        internal readonly List<MonoBehaviour> components = new();

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            var component = new T();
            components.Add(component);
            Engine.live.Add(component);
            component.Send("Awake");
            component.Send("OnEnable");
            return component;
        }
    }

    /// <summary>
    /// Stand-in: a coroutine runs to its first yield at once and is resumed after each Update.
    /// </summary>
    public class MonoBehaviour : Object
    {
        private readonly List<IEnumerator> coroutines = new();
        private bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                coroutines.Add(routine);
            }
        }

        public static void print(object message) => Console.WriteLine(message);

        internal void Send(string message) => GetType()
            .GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);

        internal void RunFrame()
        {
            if (!started)
            {
                started = true;
                Send("Start");
            }

            Send("Update");
        }

        internal void ResumeCoroutines()
        {
            foreach (var routine in coroutines.ToArray())
            {
                if (!(routine.Current is WaitForSecondsRealtime wait && wait.KeepWaiting) && !routine.MoveNext())
                {
                    coroutines.Remove(routine);
                }
            }
        }
    }

    /// <summary>
    /// Stand-in for the engine's frame loop, which Unity itself runs.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<MonoBehaviour> live = new();

        /// <summary>
        /// Each frame moves the real clock on by frameSeconds and scaled time by frameSeconds
        /// times timeScale, then calls Start (once) and Update, then resumes coroutines.
        /// </summary>
        public static void Step(float frameSeconds, int frames = 1)
        {
            for (var i = 0; i < frames; i++)
            {
                Time.realtimeSinceStartup += frameSeconds;
                Time.deltaTime = frameSeconds * Time.timeScale;
                Input.NextFrame();
                foreach (var behaviour in live.ToArray())
                {
                    behaviour.RunFrame();
                }

                foreach (var behaviour in live.ToArray())
                {
                    behaviour.ResumeCoroutines();
                }
            }
        }
    }

    /// <summary>
    /// Stand-in for the engine clock.
    /// </summary>
    public static class Time
    {
        public static float timeScale = 1.0f;
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    /// <summary>
    /// Stand-in: waits on the real clock, so the time scale does not stretch it.
    /// </summary>
    public class WaitForSecondsRealtime
    {
        private readonly float until;

        public WaitForSecondsRealtime(float time)
        {
            until = Time.realtimeSinceStartup + time;
        }

        internal bool KeepWaiting => Time.realtimeSinceStartup < until;
    }

    /// <summary>
    /// Stand-in: a pressed button is down for the next frame only.
    /// </summary>
    public static class Input
    {
        private static string pressed;
        private static string down;

        public static bool GetButtonDown(string buttonName) => down == buttonName;

        public static void PressButton(string buttonName) => pressed = buttonName;

        internal static void NextFrame()
        {
            down = pressed;
            pressed = null;
        }
    }

    /// <summary>
    /// Stand-in: keeps its values in a plain text file in the working folder, read on first use.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string Path = "PlayerPrefs.txt";
        private static Dictionary<string, int> values;

        private static Dictionary<string, int> Values => values ??= File.Exists(Path)
            ? File.ReadAllLines(Path).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var value) ? value : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value;

        public static void Save() => File.WriteAllLines(Path, Values.Select(pair => $"{pair.Key}={pair.Value}"));
    }

    /// <summary>
    /// Stand-in for Unity's math helpers.
    /// </summary>
    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);

        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    /// <summary>
    /// Stand-ins for the inspector attributes; they only mark fields.
    /// </summary>
    public class SerializeField : Attribute
    {
    }

    public class MinAttribute : Attribute
    {
        public MinAttribute(float min)
        {
        }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height)
        {
        }
    }
}
