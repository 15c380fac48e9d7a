// A stand-in for the Unity engine, holding only what the scripts, the host and the tests call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        T copy = Instantiate(original, null);
        (copy as GameObject).transform.position = position;
        return copy;
    }

    // No hierarchy is kept, so the parent is left out.
    public static T Instantiate<T>(T original, Transform parent) where T : Object => (original as GameObject).copy() as T;

    /// <summary>
    /// Destroy casts to GameObject here, so passing a component throws, while Unity removes just
    /// that component.
    /// </summary>
    public static void Destroy(Object obj, float t = 0) => Engine.doomed[(GameObject)obj] = Time.time + t;

    public static T[] FindObjectsOfType<T>() => Engine.objects.SelectMany(o => o.components).OfType<T>().ToArray();
}

public class GameObject : Object
{
    public string name, tag;
    internal List<Component> components = new();
    internal bool started;

    // A new object joins the active scene.
    public GameObject(string name, params Type[] types)
    {
        this.name = name;
        foreach (Type type in types.Prepend(typeof(Transform)))
        {
            AddComponent(type);
        }
        Engine.objects.Add(this);
    }

    public Transform transform => GetComponent<Transform>();

    public Component AddComponent(Type type)
    {
        Component component = (Component)Activator.CreateInstance(type);
        component.gameObject = this;
        components.Add(component);
        return component;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public static GameObject Find(string name) => Engine.objects.Find(o => o.name == name);

    public void SendMessage(string methodName, object value = null)
    {
        foreach (Component behaviour in components.OfType<MonoBehaviour>().ToList())
        {
            MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // A message that no component handles is silently dropped here, while Unity's
            // SendMessage by default logs an error for a missing receiver.
            method?.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { value });
        }
    }

    // Public fields are copied; one that points at this object or its components points at the copy's.
    internal GameObject copy()
    {
        GameObject copy = new GameObject(name, components.Skip(1).Select(c => c.GetType()).ToArray()) { tag = tag };
        Dictionary<object, object> map = components.Zip(copy.components).ToDictionary(p => (object)p.First, p => (object)p.Second);
        map[this] = copy;
        foreach (Component component in components)
        {
            foreach (FieldInfo field in component.GetType().GetFields())
            {
                object value = field.GetValue(component);
                field.SetValue(map[component], value != null && map.ContainsKey(value) ? map[value] : value);
            }
        }
        return copy;
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    /// <summary>
    /// Searches only the object's own components here, unlike Unity, which also searches its
    /// children.
    /// </summary>
    public T GetComponentInChildren<T>() => gameObject.GetComponent<T>();
    public bool CompareTag(string tag) => gameObject.tag == tag;
}

public class MonoBehaviour : Component { }

public class Transform : Component
{
    public Vector3 position;
    public Vector3 localScale = new Vector3(1, 1, 1);
}

public enum ForceMode2D { Impulse }

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public float mass = 1;

    public void AddForce(Vector2 force, ForceMode2D mode) => velocity = new Vector2(velocity.x + force.x / mass, velocity.y + force.y / mass);
}

public class Animator : Component
{
    Dictionary<string, bool> bools = new();
    public void SetBool(string name, bool value) => bools[name] = value;
    public bool GetBool(string name) => bools.GetValueOrDefault(name);
}

public class AudioSource : Component
{
    public bool isPlaying;
    public void Play() => isPlaying = true;
}

public class SpriteRenderer : Component
{
    public Color color;
}

public class Collider2D : Component { }

public class Collision2D
{
    public GameObject gameObject;
    public ContactPoint2D[] contacts;
}

public struct ContactPoint2D
{
    public Vector2 point;
}

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) => (this.x, this.y) = (x, y);
    public static Vector2 up => new Vector2(0, 1);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
}

public struct Quaternion
{
    public static Quaternion identity;
}

public struct Color
{
    public float r, g, b;
    public Color(float r, float g, float b) => (this.r, this.g, this.b) = (r, g, b);
}

public static class Random
{
    static System.Random random = new();
    public static int Range(int min, int max) => random.Next(min, max);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Time
{
    public static float time, deltaTime;
}

public static class Application
{
    public static event Action quitting;
    public static void Quit() => quitting?.Invoke();
}

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}

// The engine's own loop, which Unity does not expose: the host runs one Frame at a time.
public static class Engine
{
    internal static List<GameObject> objects = new();
    internal static Dictionary<GameObject, float> doomed = new();

    public static void Frame(float deltaTime)
    {
        SceneManagement.SceneManager.load_pending();
        Time.deltaTime = deltaTime;
        Time.time += deltaTime;
        List<GameObject> fresh = objects.Where(o => !o.started).ToList();
        fresh.ForEach(o => o.started = true);
        foreach (string message in new[] { "Awake", "Start", "FixedUpdate", "Update" })
        {
            (message.EndsWith("Update") ? objects.Where(o => o.started).ToList() : fresh).ForEach(o => o.SendMessage(message));
        }
        foreach (GameObject gone in doomed.Where(d => d.Value <= Time.time).Select(d => d.Key).ToList())
        {
            objects.Remove(gone);
            doomed.Remove(gone);
        }
    }
}
