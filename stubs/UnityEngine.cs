// A plain stand-in for the Unity engine, not the engine itself: only the members that src/, the
// start and the tests call. No rendering and no collisions: bodies just move by their velocity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) => (this.x, this.y) = (x, y);
    public static Vector2 one => new Vector2(1, 1);
    public static Vector2 up => new Vector2(0, 1);
    public static Vector2 zero => new Vector2(0, 0);
    public static Vector2 operator *(Vector2 v, float k) => new Vector2(v.x * k, v.y * k);
    public static Vector2 operator /(Vector2 v, float k) => new Vector2(v.x / k, v.y / k);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
}

public static class Mathf
{
    public static float Pow(float f, float p) => MathF.Pow(f, p);
    public static float Sqrt(float f) => MathF.Sqrt(f);
    public static float Abs(float f) => MathF.Abs(f);
    public static float Cos(float f) => MathF.Cos(f);
    public static float Sin(float f) => MathF.Sin(f);
    public static float Max(float a, float b) => MathF.Max(a, b);
    public static float Min(float a, float b) => MathF.Min(a, b);
}

public static class Random
{
    static readonly System.Random source = new System.Random();
    public static int Range(int min, int max) => source.Next(min, max);
    public static float Range(float min, float max) => min + (max - min) * source.Next(0x1000001) / 0x1000000;
}

public static class Time
{
    public static float time { get; internal set; }
    public static float deltaTime { get; internal set; }
    public static float timeScale = 1;
}

public static class Input
{
    static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
    /// <summary>
    /// An axis that was never set gives 0 in this stub; Unity throws an ArgumentException for an
    /// axis name not defined in its input settings.
    /// </summary>
    public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
    public static void SetAxis(string axisName, float value) => axes[axisName] = value;
}

public class GameObject
{
    public readonly Transform transform = new Transform();
    internal readonly List<Component> components = new List<Component>();
    public GameObject()
    {
        Engine.objects.Add(this);
    }
    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T();
        component.gameObject = this;
        components.Add(component);
        return component;
    }
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public void SendMessage(string methodName, params object[] args)
    {
        foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>())
        {
            Engine.Call(behaviour, methodName, args);
        }
    }
}

public class Transform
{
    public Vector3 position;
    public Vector3 localScale = new Vector3(1, 1, 1);
}

public class Component
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class MonoBehaviour : Component
{
    public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(routine);
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class Camera : Component
{
    public float orthographicSize = 5, aspect = 1;
    /// <summary>
    /// Gives the first Camera on any object; Unity's Camera.main gives the first enabled camera
    /// tagged MainCamera.
    /// </summary>
    public static Camera main => Engine.All<Camera>().FirstOrDefault();
    public Vector3 ViewportToWorldPoint(Vector3 p) => new Vector3(
        transform.position.x + (p.x - 0.5f) * 2 * orthographicSize * aspect,
        transform.position.y + (p.y - 0.5f) * 2 * orthographicSize,
        transform.position.z + p.z);
}

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public Vector2 position
    {
        get => transform.position;
        set => transform.position = new Vector3(value.x, value.y, transform.position.z);
    }
}

public class ParticleSystem : Component
{
    MinMaxCurve size, speed;
    public bool isPlaying { get; private set; }
    public MainModule main => new MainModule(this);
    public void Play() => isPlaying = true;

    public struct MainModule
    {
        readonly ParticleSystem system;
        internal MainModule(ParticleSystem system) => this.system = system;
        public MinMaxCurve startSize { get => system.size; set => system.size = value; }
        public MinMaxCurve startSpeed { get => system.speed; set => system.speed = value; }
    }

    public struct MinMaxCurve
    {
        public float constantMin, constantMax;
        public MinMaxCurve(float min, float max) => (constantMin, constantMax) = (min, max);
    }
}

public class TrailRenderer : Component
{
    internal readonly List<Vector3> points = new List<Vector3>();
    public int positionCount => points.Count;
    public void Clear() => points.Clear();
}

// The scene's objects and the frames that run them.
public static class Engine
{
    internal static readonly List<GameObject> objects = new List<GameObject>();
    static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
    static readonly List<(IEnumerator routine, float wake)> routines = new List<(IEnumerator, float)>();

    public static void Clear()
    {
        objects.Clear();
        started.Clear();
        routines.Clear();
        Time.time = 0;
        Time.timeScale = 1;
    }

    public static void RunFrame(float seconds)
    {
        // Routines started in this frame resume in a later one.
        var waiting = routines.ToArray();
        routines.Clear();
        Time.deltaTime = seconds * Time.timeScale;
        Time.time += Time.deltaTime;
        foreach (MonoBehaviour behaviour in All<MonoBehaviour>().Where(started.Add))
        {
            Call(behaviour, "Start");
        }
        // Bodies move once per frame by velocity × deltaTime, before Update, with no collisions;
        // Unity moves them in fixed physics steps.
        foreach (Rigidbody2D body in All<Rigidbody2D>())
        {
            body.position = new Vector2(body.position.x + body.velocity.x * Time.deltaTime,
                body.position.y + body.velocity.y * Time.deltaTime);
        }
        foreach (TrailRenderer trail in All<TrailRenderer>())
        {
            // Adds one point every frame and never drops any; a Unity trail adds points as the
            // object moves and removes them once its time runs out.
            trail.points.Add(trail.transform.position);
        }
        foreach (MonoBehaviour behaviour in All<MonoBehaviour>())
        {
            Call(behaviour, "Update");
        }
        foreach (var (routine, wake) in waiting)
        {
            if (Time.time >= wake)
            {
                StartCoroutine(routine);
            }
            else
            {
                routines.Add((routine, wake));
            }
        }
    }

    internal static void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext())
        {
            routines.Add((routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }
    }

    internal static List<T> All<T>() => objects.SelectMany(o => o.components.OfType<T>()).ToList();

    internal static void Call(MonoBehaviour behaviour, string methodName, params object[] args)
    {
        behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(behaviour, args);
    }
}
