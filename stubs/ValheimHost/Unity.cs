// Stand-in for the Unity engine (UnityEngine): an object tree of GameObjects with components,
// Instantiate that copies a whole tree, and the value types, settable device state and
// application calls the mod uses. No rendering.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  /// <summary>
  /// Scene objects are kept as an in-memory tree. Each GameObject owns a component list, and its
  /// Transform links parent and children. Awake runs once per behaviour, by reflection, when its
  /// object is active in the hierarchy. Instantiate clones a tree member by member, then uses a map
  /// from originals to clones to repoint the references inside it at the copies.
  /// </summary>
  public class Object {
    internal bool m_destroyed;
    private string m_name = "";

    public virtual string name { get => m_name; set => m_name = value; }

    public static implicit operator bool(Object obj) => obj is not null && !obj.m_destroyed;

    /// <summary>
    /// A copied behaviour keeps its awoken flag, so Awake does not run again on copies of
    /// behaviours that had already awoken. Unity calls Awake on every instantiated behaviour.
    /// </summary>
    public static T Instantiate<T>(T original, Transform parent) where T : Object {
      GameObject source = original is Component component ? component.gameObject : original as GameObject;
      var map = new Dictionary<Object, Object>();
      GameObject copy = source.CloneTree(map);
      foreach (Object copied in map.Values) if (copied is Component c) c.Remap(map);
      copy.transform.SetParent(parent, false);
      return (T)map[original];
    }

    /// <summary>
    /// Destruction happens at once here: the object tests false and leaves its parent immediately.
    /// Unity destroys it after the current frame's update loop.
    /// </summary>
    public static void Destroy(Object obj) {
      if (obj is null) return;
      obj.m_destroyed = true;
      if (obj is GameObject go) {
        go.transform.SetParent(null);
        foreach (Component component in go.m_components) component.m_destroyed = true;
        foreach (Transform child in go.transform.m_children.ToList()) Destroy(child.gameObject);
      }
      else if (obj is Component c && c is not Transform) c.gameObject.m_components.Remove(c);
    }

    public override string ToString() => name;
  }

  public class GameObject : Object {
    internal readonly List<Component> m_components = new();
    private bool m_active = true;
    public int layer;
    public Transform transform { get; private set; }

    public GameObject(string name = "GameObject") : this(name, true) { }

    private GameObject(string name, bool withTransform) {
      this.name = name;
      if (withTransform) AddComponent<Transform>();
    }

    public bool activeSelf => m_active;
    public bool activeInHierarchy => m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value) {
      m_active = value;
      if (activeInHierarchy) AwakeTree();
    }

    internal void AwakeTree() {
      foreach (MonoBehaviour behaviour in m_components.OfType<MonoBehaviour>().ToList()) behaviour.CallAwake();
      foreach (Transform child in transform.m_children.ToList()) if (child.gameObject.m_active) child.gameObject.AwakeTree();
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type) {
      var component = (Component)Activator.CreateInstance(type, true);
      component.gameObject = this;
      if (component is Transform replacement) {
        Transform old = transform;
        transform = replacement;
        if (old != null) {
          replacement.m_children = old.m_children;
          replacement.localPosition = old.localPosition;
          replacement.localScale = old.localScale;
          foreach (Transform child in replacement.m_children) child.m_parent = replacement;
          replacement.SetParent(old.m_parent, false);
          old.SetParent(null);
          m_components.Remove(old);
        }
      }
      m_components.Add(component);
      if (component is UI.UIBehaviour && transform is not RectTransform) AddComponent<RectTransform>();
      if (component is MonoBehaviour behaviour && activeInHierarchy) behaviour.CallAwake();
      return component;
    }

    public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

    public T GetComponentInChildren<T>() {
      T own = GetComponent<T>();
      if (own != null) return own;
      foreach (Transform child in transform.m_children) {
        T found = child.gameObject.GetComponentInChildren<T>();
        if (found != null) return found;
      }
      return default;
    }

    internal GameObject CloneTree(Dictionary<Object, Object> map) {
      var copy = new GameObject(name, false) { layer = layer, m_active = m_active };
      map[this] = copy;
      foreach (Component component in m_components) {
        var clone = (Component)component.CloneMembers();
        clone.gameObject = copy;
        copy.m_components.Add(clone);
        map[component] = clone;
      }
      copy.transform = (Transform)map[transform];
      copy.transform.m_parent = null;
      copy.transform.m_children = new List<Transform>();
      foreach (Transform child in transform.m_children) {
        GameObject childCopy = child.gameObject.CloneTree(map);
        childCopy.transform.m_parent = copy.transform;
        copy.transform.m_children.Add(childCopy.transform);
      }
      return copy;
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

    internal object CloneMembers() => MemberwiseClone();

    // Points the copy's references to objects of the copied tree at their copies.
    internal void Remap(Dictionary<Object, Object> map) {
      for (Type type = GetType(); type != typeof(Object); type = type.BaseType)
        foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          if (field.GetValue(this) is Object value && map.TryGetValue(value, out Object copy))
            field.SetValue(this, copy);
    }
  }

  public class Transform : Component {
    internal Transform m_parent;
    internal List<Transform> m_children = new();
    public Vector3 localPosition = Vector3.zero;
    public Vector3 localScale = Vector3.one;

    public Transform parent { get => m_parent; set => SetParent(value); }
    public int childCount => m_children.Count;
    public Transform GetChild(int index) => m_children[index];
    /// <summary>
    /// Only direct children are matched by name. Unity's Find also accepts a slash-separated path.
    /// </summary>
    public Transform Find(string n) => m_children.FirstOrDefault(child => child.name == n);

    /// <summary>
    /// The worldPositionStays argument is ignored, so local position never changes. Unity adjusts
    /// it to keep the world position when the argument is true.
    /// </summary>
    public void SetParent(Transform newParent, bool worldPositionStays = true) {
      m_parent?.m_children.Remove(this);
      m_parent = newParent;
      newParent?.m_children.Add(this);
      if (newParent != null && gameObject.activeInHierarchy) gameObject.AwakeTree();
    }
  }

  public class RectTransform : Transform {
    public Vector2 anchoredPosition;
    public Vector2 sizeDelta;
    public Vector2 pivot = new(0.5f, 0.5f);
    public Vector2 anchorMin = new(0.5f, 0.5f);
    public Vector2 anchorMax = new(0.5f, 0.5f);
  }

  public class Behaviour : Component {
    public bool enabled = true;
  }

  public class MonoBehaviour : Behaviour {
    private bool m_awoken;

    internal void CallAwake() {
      if (m_awoken) return;
      m_awoken = true;
      GetType().GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);
    }
  }

  public class ScriptableObject : Object { }

  public class CanvasRenderer : Component { }

  public class Rigidbody : Component { }

  public class Joint : Component {
    public Rigidbody connectedBody;
  }

  public class ConfigurableJoint : Joint { }

  public class Font : Object {
    internal static readonly List<Font> s_loaded = new();
    public Font(string name) { this.name = name; s_loaded.Add(this); }
  }

  public class Texture2D : Object {
    public readonly int width;
    public readonly int height;
    public Texture2D(int width, int height) { this.width = width; this.height = height; }
  }

  public class Sprite : Object {
    public Texture2D texture;
  }

  public static class Resources {
    /// <summary>
    /// Only Font objects created in this process are found. Unity returns all loaded objects of the
    /// type.
    /// </summary>
    public static T[] FindObjectsOfTypeAll<T>() where T : Object => Font.s_loaded.OfType<T>().Where(o => (bool)o).ToArray();
  }

  public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public override string ToString() => $"({x}, {y})";
  }

  public struct Vector3 : IEquatable<Vector3> {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new(0, 0, 0);
    public static Vector3 one => new(1, 1, 1);
    public static Vector3 operator *(Vector3 v, float f) => new(v.x * f, v.y * f, v.z * f);
    public static bool operator ==(Vector3 a, Vector3 b) => a.Equals(b);
    public static bool operator !=(Vector3 a, Vector3 b) => !a.Equals(b);
    public bool Equals(Vector3 other) => x == other.x && y == other.y && z == other.z;
    public override bool Equals(object obj) => obj is Vector3 other && Equals(other);
    public override int GetHashCode() => HashCode.Combine(x, y, z);
    public override string ToString() => $"({x}, {y}, {z})";
  }

  public struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color red => new(1, 0, 0);
    public static Color green => new(0, 1, 0);
    public static Color blue => new(0, 0, 1);
    public static Color yellow => new(1, 0.92f, 0.016f);
    public static Color magenta => new(1, 0, 1);
    public static Color gray => new(0.5f, 0.5f, 0.5f);
    public static Color white => new(1, 1, 1);
    public static Color black => new(0, 0, 0);
    public static Color Lerp(Color a, Color b, float t) {
      t = Mathf.Clamp01(t);
      return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }
    public override string ToString() => $"RGBA({r:0.###}, {g:0.###}, {b:0.###}, {a:0.###})";
  }

  public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

  public static class Mathf {
    public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
    public static float Max(float a, float b) => Math.Max(a, b);
    public static float Min(float a, float b) => Math.Min(a, b);
  }

  // What a player's machine decides is settable here.
  public static class SystemInfo {
    public static Rendering.GraphicsDeviceType graphicsDeviceType = Rendering.GraphicsDeviceType.Direct3D11;
  }

  public static class Application {
    public static string lastOpenedURL;
    public static bool quitRequested;
    /// <summary>
    /// OpenURL and Quit only record the call. Unity opens the URL and quits the player.
    /// </summary>
    public static void OpenURL(string url) => lastOpenedURL = url;
    public static void Quit() => quitRequested = true;
  }
}

namespace UnityEngine.Rendering {
  public enum GraphicsDeviceType { Direct3D11 = 2, OpenGLCore = 17, Direct3D12 = 18, Vulkan = 21 }
}

namespace UnityEngine.Events {
  public delegate void UnityAction();

  public class UnityEvent {
    private readonly List<UnityAction> m_listeners = new();
    public void AddListener(UnityAction call) => m_listeners.Add(call);
    public void Invoke() => m_listeners.ForEach(call => call());
  }
}
