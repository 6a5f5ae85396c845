// Stand-in for the Unity engine's objects, components, script messages and coroutines; Player runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;
    internal bool destroyed;

    public static void Destroy(Object obj)
    {
        // Destruction takes effect immediately here. Unity delays it until after the current
        // Update loop, so there the object still works for the rest of that frame.
        obj.destroyed = true;
        if (obj is GameObject go)
        {
            GameObject.all.Remove(go);
            go.components.ForEach(c => c.destroyed = true);
        }
        else if (obj is Component c)
            c.gameObject.components.Remove(c);
    }

    /// <summary>
    /// Only a GameObject is accepted here, whereas Unity also takes a component and keeps that
    /// component's GameObject.
    /// </summary>
    public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

    // A destroyed object compares equal to null, as in Unity.
    static bool Dead(Object o) => o is null || o.destroyed;
    public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) == Dead(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object o) => this == o as Object;
    public override int GetHashCode() => base.GetHashCode();
    public override string ToString() => $"{name} ({GetType().FullName})";
}

public class GameObject : Object
{
    public static readonly List<GameObject> all = new();
    internal readonly List<Component> components = new();
    internal bool kept;
    public bool activeSelf { get; private set; } = true;
    public Transform transform { get; }

    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        all.Add(this);
    }

    public static GameObject Find(string name) => all.FirstOrDefault(g => g.activeSelf && g.name == name);

    /// <summary>
    /// Deactivating sends no OnDisable here, unlike Unity.
    /// </summary>
    public void SetActive(bool value)
    {
        bool enabling = value && !activeSelf;
        activeSelf = value;
        if (enabling)
            foreach (var b in GetComponents<MonoBehaviour>())
                b.Send("OnEnable");
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            if (GetComponent(r.m_Type0) == null)
                AddComponent(r.m_Type0);
        var c = (Component)Activator.CreateInstance(type);
        c.gameObject = this;
        components.Add(c);
        if (c is MonoBehaviour b)
        {
            // Awake is sent even on an inactive object here, whereas Unity holds it back until the
            // object is first activated.
            b.Send("Awake");
            if (activeSelf && !destroyed)
                b.Send("OnEnable");
        }
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Transform : Component
{
    const float Rad = MathF.PI / 180;
    System.Numerics.Quaternion q = System.Numerics.Quaternion.Identity;
    public Vector3 position;
    public Quaternion rotation => new(q.X, q.Y, q.Z, q.W);

    // Unity's order: about z, then x, then y.
    public Vector3 eulerAngles => new(
        Degrees(MathF.Asin(Math.Clamp(2 * (q.W * q.X - q.Y * q.Z), -1, 1))),
        Degrees(MathF.Atan2(2 * (q.W * q.Y + q.X * q.Z), 1 - 2 * (q.X * q.X + q.Y * q.Y))),
        Degrees(MathF.Atan2(2 * (q.W * q.Z + q.X * q.Y), 1 - 2 * (q.X * q.X + q.Z * q.Z))));

    static float Degrees(float radians) => (radians / Rad + 360) % 360;

    public void Rotate(float xAngle, float yAngle, float zAngle) =>
        q *= System.Numerics.Quaternion.CreateFromYawPitchRoll(yAngle * Rad, xAngle * Rad, zAngle * Rad);
}

public class MonoBehaviour : Component
{
    internal bool started;

    // Finds a script message by name, private ones too, as Unity does.
    internal void Send(string message) =>
        GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);

    public Coroutine StartCoroutine(string methodName) =>
        StartCoroutine((IEnumerator)GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null));

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var c = new Coroutine { owner = this, routine = routine };
        if (c.Advance())
            Coroutine.running.Add(c);
        return c;
    }
}

public sealed class Coroutine
{
    internal static readonly List<Coroutine> running = new();
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal Func<bool> ready;
    internal int frame;

    // Runs to the next yield and works out when to go on: null waits a frame, WaitForSeconds waits in scaled time, a WWW till done.
    internal bool Advance()
    {
        frame = Player.frames;
        if (!routine.MoveNext())
            return false;
        float until = Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0);
        ready = routine.Current is WWW www ? () => www.isDone : () => Time.time >= until;
        return true;
    }
}

public sealed class WaitForSeconds(float seconds)
{
    internal readonly float seconds = seconds;
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent(Type requiredComponent) : Attribute
{
    public Type m_Type0 = requiredComponent;
}

public class ParticleSystem : Component
{
    readonly float born = Time.time;
    public float duration = 5;
    public bool IsAlive(bool withChildren) => Time.time - born < duration;
}

// Stand-in only: the player loop, run a frame at a time by the host.
public static class Player
{
    internal static int frames;

    public static void Frame(float seconds)
    {
        frames++;
        Time.deltaTime = seconds * Time.timeScale;
        Time.time += Time.deltaTime;
        Application.LoadPending();
        GUI.drawn.Clear();
        foreach (var b in Behaviours())
        {
            if (!b.started)
            {
                b.started = true;
                b.Send("Start");
            }
            b.Send("Update");
        }
        foreach (var c in Coroutine.running.ToArray())
            if (c.owner == null || !c.owner.gameObject.activeSelf || c.frame != frames && c.ready() && !c.Advance())
                Coroutine.running.Remove(c);
        foreach (var b in Behaviours())
            b.Send("OnGUI");
        Input.held.Clear();
    }

    // The live scripts on active objects, looked up as each one runs, since a script may destroy or load.
    static IEnumerable<MonoBehaviour> Behaviours() =>
        GameObject.all.ToArray().SelectMany(g => g.GetComponents<MonoBehaviour>()).Where(b => b != null && b.gameObject.activeSelf);
}
