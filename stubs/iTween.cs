// Stand-in for iTween: MoveTo with a spring ease, a tween component run by the engine stand-in's frames.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { spring }

    Vector3 from, to;
    float time, elapsed;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i < args.Length; i += 2)
            hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween.from = target.transform.position;
        tween.to = (Vector3)args["position"];
        tween.time = Convert.ToSingle(args["time"]);
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = Math.Min(elapsed / time, 1);
        // A damped spring: overshoots the target, swings back and ends exactly on it.
        float spring = 1 - (1 - t) * MathF.Exp(-5 * t) * MathF.Cos(4 * MathF.PI * t);
        transform.position = from + (to - from) * spring;
        if (t == 1)
            Destroy(this);
    }
}
