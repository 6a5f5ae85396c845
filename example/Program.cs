// The start: does the Unity player's part and no more. It builds the objects a scene would hold and feeds them the player's input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Host
{
    /// <summary>
    /// Each frame advances game time by 0.02 s before Time.timeScale is applied, so "wait 1" runs
    /// 50 frames.
    /// </summary>
    const float FrameTime = 0.02f;

    /// <summary>
    /// A static constructor runs before Main, so Build is attached before Start's first LoadLevel.
    /// Every later load, including one from LoadLevelAsync that a frame picks up, rebuilds the same
    /// set after the old non-kept objects are destroyed.
    /// </summary>
    static Host() { Application.levelLoaded += Build; }

    static void Main()
    {
        // Application.Quit from any script ends the process at once, mid-frame.
        Application.quitting += () => Environment.Exit(0);
        Start();
        string line;
        // Each input line is one command, and the end of input stops the loop.
        while ((line = Console.ReadLine()) != null)
            Run(line);
    }

    /// <summary>Loads the first level and runs its first frame.</summary>
    public static void Start()
    {
        Application.LoadLevel("mainPage");
        Player.Frame(FrameTime);
    }

    // Every level holds this set of objects, with their inspector fields wired.
    static void Build()
    {
        // pause and black start inactive, so GameObject.Find, and with it a typed command, cannot
        // reach them until some script activates them.
        var pauseButton = new GameObject("pauseButton").AddComponent<buttonPause>();
        pauseButton.pause = Inactive("pause");
        pauseButton.black = Inactive("black");
        new GameObject("back").AddComponent<backbuttonScript>().BuyAnim = new GameObject("BuyAnim");
        var buy = new GameObject("buy");
        buy.AddComponent<buyLoad>();
        buy.AddComponent<buyScript>();
        var ball = new GameObject("ball");
        ball.AddComponent<colball>();
        ball.AddComponent<ballmoveScript>();
        // A duration of 1 makes the particle system's IsAlive turn false once one second of scaled
        // game time has passed since the system was created.
        Effect("spark").OnlyDeactivate = false;
        Effect("puff").OnlyDeactivate = true;
        new GameObject("quit").AddComponent<backscrip>();
        new GameObject("FB").AddComponent<MyFB>();
        new GameObject("store").AddComponent<Purchaser>();
        new GameObject("avatar").AddComponent<UITexture>();
        new GameObject("avatarSprite").AddComponent<SpriteRenderer>();
    }

    static GameObject Inactive(string name)
    {
        var g = new GameObject(name);
        g.SetActive(false);
        return g;
    }

    static CFX_AutoDestructShuriken Effect(string name)
    {
        var effect = new GameObject(name).AddComponent<CFX_AutoDestructShuriken>();
        effect.GetComponent<ParticleSystem>().duration = 1;
        return effect;
    }

    /// <summary>Takes one line of input, then runs a frame; `wait` runs its own frames.</summary>
    public static void Run(string line)
    {
        // Splits on whitespace but keeps a double-quoted run as one word without its quotes: ball
        // Hit "a b" 2 gives ball, Hit, a b and 2.
        var words = Regex.Matches(line, "\"([^\"]*)\"|\\S+").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
        switch (words.FirstOrDefault())
        {
            case "wait":
                // Rounds the seconds to whole frames, so zero or a negative value runs none; it
                // returns early so that no extra frame follows.
                for (int i = (int)Math.Round(float.Parse(words[1]) / FrameTime); i > 0; i--)
                    Player.Frame(FrameTime);
                return;
            case "key":
                // The key counts as held only during the frame run below, because each frame
                // clears the set at its end.
                Input.held.Add(words[1]);
                break;
            case "show":
                Show(words.ElementAtOrDefault(1));
                break;
            case null:
                break;
            default:
                // Any other first word names an object, the second names a method on one of its
                // components, and the rest are that method's arguments.
                Call(words[0], words.ElementAtOrDefault(1), words.Skip(2).ToArray());
                break;
        }
        Player.Frame(FrameTime);
    }

    // As a UI button's click or another script's call: the public method whose parameters fit the arguments.
    static void Call(string name, string method, string[] args)
    {
        // Only active objects are found, so an unknown or inactive name yields no components and
        // reaches the message below.
        foreach (var c in GameObject.Find(name)?.GetComponents<Component>() ?? new Component[0])
            foreach (var m in c.GetType().GetMethods().Where(m => m.Name == method && m.GetParameters().Length == args.Length))
            {
                // An argument that Arg cannot convert comes back null, and this overload is
                // skipped in favour of the next candidate.
                var values = m.GetParameters().Select((p, i) => Arg(p.ParameterType, args[i])).ToArray();
                if (values.Any(v => v is null))
                    continue;
                try
                {
                    // A method that returns IEnumerator is run as a coroutine on that component,
                    // and the cast expects the component to be a MonoBehaviour.
                    if (m.Invoke(c, values) is IEnumerator routine)
                        ((MonoBehaviour)c).StartCoroutine(routine);
                }
                catch (TargetInvocationException e)
                {
                    // An exception thrown inside the invoked method is printed and swallowed, and
                    // the frame still runs.
                    Console.WriteLine(e.InnerException);
                }
                // Stops at the first component and overload that accepted the arguments, even if
                // the call threw.
                return;
            }
        Console.WriteLine($"no {method} on {name} takes those arguments");
    }

    /// <summary>
    /// An int needs a parse that succeeds, and List&lt;string&gt; splits on commas, so a,,b gives
    /// a, an empty string and b. A Component type names an active object and takes its first
    /// component of that type, and a string passes through unchanged. Any other type gives null.
    /// </summary>
    static object Arg(Type type, string text)
    {
        if (type == typeof(int))
            return int.TryParse(text, out var n) ? n : null;
        if (type == typeof(List<string>))
            return text.Split(',').ToList();
        if (typeof(Component).IsAssignableFrom(type))
            return GameObject.Find(text)?.GetComponent(type);
        return type == typeof(string) ? text : null;
    }

    static void Show(string name)
    {
        // With no name, prints the level, the time scale, the saved prefs, the last frame's GUI
        // buttons and every object, inactive ones included.
        if (name == null)
        {
            Console.WriteLine($"level {Application.loadedLevelName}, timeScale {Time.timeScale}");
            foreach (var pref in PlayerPrefs.saved)
                Console.WriteLine($"PlayerPrefs {pref.Key} = {pref.Value}");
            foreach (var button in GUI.drawn)
                Console.WriteLine($"GUI button \"{button.text}\" {button.position}, font size {GUI.skin.button.fontSize}");
            foreach (var g in GameObject.all)
                Console.WriteLine($"{g.name}: active {g.activeSelf}, position {g.transform.position}, rotation {g.transform.eulerAngles}");
            return;
        }
        // Matches every object with that name, active or not, and lists the public fields declared
        // on each component's own class, static ones too. Inherited fields are left out because of
        // DeclaredOnly.
        foreach (var c in GameObject.all.Where(g => g.name == name).SelectMany(g => g.GetComponents<Component>()))
            foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
            {
                var value = f.GetValue(c);
                Console.WriteLine($"{c.GetType().Name}.{f.Name} = {value}");
                // Lists and single textures or sprites are opened one level to show their public
                // instance fields, and any other value prints only through ToString.
                foreach (var item in value as IList ?? (value is Texture or Sprite ? new[] { value } : []))
                    Console.WriteLine("  " + string.Join(", ", item.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Select(i => $"{i.Name} {i.GetValue(item)}")));
            }
    }
}
