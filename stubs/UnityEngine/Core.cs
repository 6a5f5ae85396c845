// Stand-in for the Unity engine's values and services: vectors, time, input, screen, GUI, log, PlayerPrefs, levels, textures, WWW.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;

namespace UnityEngine;

public struct Vector2(float x, float y)
{
    public float x = x, y = y;
}

public struct Vector3(float x, float y, float z)
{
    public float x = x, y = y, z = z;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
}

public struct Quaternion(float x, float y, float z, float w)
{
    public float x = x, y = y, z = z, w = w;
}

public struct Rect(float x, float y, float width, float height)
{
    public float x = x, y = y, width = width, height = height;
    public override string ToString() => $"(x:{x}, y:{y}, width:{width}, height:{height})";
}

public static class Time
{
    public static float timeScale = 1, deltaTime, time;
}

public static class Input
{
    // Stand-in only: the keys the host holds down for the next frame.
    public static readonly HashSet<string> held = new();
    public static bool GetKey(string name) => held.Contains(name);
}

public static class Screen
{
    public static int width = 800, height = 600;
}

public class GUIStyle
{
    public int fontSize;
}

public class GUISkin
{
    public GUIStyle button = new();
}

public static class GUI
{
    public static GUISkin skin = new();
    // Stand-in only: the buttons drawn in the last frame.
    public static readonly List<(Rect position, string text)> drawn = new();

    public static bool Button(Rect position, string text)
    {
        drawn.Add((position, text));
        return false;
    }
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class PlayerPrefs
{
    // Stand-in only: what is saved, in memory.
    public static readonly SortedDictionary<string, int> saved = new();
    public static int GetInt(string key) => saved.GetValueOrDefault(key);
    public static void SetInt(string key, int value) => saved[key] = value;
    public static void DeleteAll() => saved.Clear();
}

public class AsyncOperation
{
}

public static class Application
{
    public static string loadedLevelName = "";
    public static event Action quitting;
    // Stand-in only: raised once a level has loaded, for the host to build its objects.
    public static event Action levelLoaded;
    static string pending;

    public static void LoadLevel(string name)
    {
        pending = null;
        loadedLevelName = name;
        foreach (var g in GameObject.all.ToArray())
            if (!g.kept)
                Object.Destroy(g);
        levelLoaded?.Invoke();
    }

    public static AsyncOperation LoadLevelAsync(string levelName)
    {
        pending = levelName;
        return new();
    }

    internal static void LoadPending()
    {
        if (pending != null)
            LoadLevel(pending);
    }

    public static void Quit() => quitting?.Invoke();
}

public class Texture : Object
{
    public int width, height;
}

public class Texture2D : Texture
{
    public Texture2D(int width, int height)
    {
        this.width = width;
        this.height = height;
    }
}

public class Sprite : Object
{
    public Texture2D texture;
    public Rect rect;
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new() { texture = texture, rect = rect };
}

public class SpriteRenderer : Component
{
    public Sprite sprite;
}

public class Material : Object
{
    public Texture mainTexture;
}

// This machine has no network: an address is answered by the handler that a stand-in registers for its host.
public class WWW
{
    // Stand-in only: answers for a path on a host, or null where there is nothing.
    public static readonly Dictionary<string, Func<string, byte[]>> hosts = new();
    public byte[] bytes { get; }
    public string error { get; }
    public bool isDone { get; } = true;

    public WWW(string url)
    {
        var uri = new Uri(url);
        bytes = hosts.TryGetValue(uri.Host, out var answer) ? answer(uri.AbsolutePath) : null;
        error = bytes == null ? "cannot load " + url : null;
    }

    // Takes the size of a PNG from its header.
    public void LoadImageIntoTexture(Texture2D texture)
    {
        if (bytes == null)
            return;
        texture.width = BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(16));
        texture.height = BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(20));
    }
}
