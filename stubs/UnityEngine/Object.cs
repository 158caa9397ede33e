// Stands in for the Unity engine (UnityEngine): the object model. Object, GameObject, Transform,
// Component, Behaviour and MonoBehaviour, written from what src/ calls. No rendering.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("UnityPlayer")]
[assembly: InternalsVisibleTo("Jaldalin.Tests")]
[assembly: InternalsVisibleTo("Rogue.Tests")]

namespace UnityEngine {

  /// <summary>Base of every engine object. A destroyed object compares equal to null, as in the engine.</summary>
  public class Object {
    private string objectName;
    internal bool destroyed;

    public string name {
      get { return objectName; }
      set { objectName = value; }
    }

    public static implicit operator bool(Object exists) {
      return !ReferenceEquals(exists, null) && !exists.destroyed;
    }

    public static bool operator ==(Object x, Object y) {
      bool xNull = ReferenceEquals(x, null) || x.destroyed;
      bool yNull = ReferenceEquals(y, null) || y.destroyed;
      if (xNull || yNull) {
        return xNull && yNull;
      }
      return ReferenceEquals(x, y);
    }

    public static bool operator !=(Object x, Object y) {
      return !(x == y);
    }

    public override bool Equals(object other) {
      return other is Object o ? this == o : (other == null && destroyed);
    }

    public override int GetHashCode() {
      return base.GetHashCode();
    }

    /// <summary>
    /// Gives the bare name, or the type name when there is no name. Unity's ToString puts the type
    /// in parentheses after the name.
    /// </summary>
    public override string ToString() {
      return objectName ?? GetType().Name;
    }

    /// <summary>Destroys at once (the engine waits for the end of the frame; nothing here needs that).</summary>
    public static void Destroy(Object obj) {
      if (ReferenceEquals(obj, null) || obj.destroyed) {
        return;
      }
      obj.onDestroy();
    }

    public static void DestroyImmediate(Object obj) {
      Destroy(obj);
    }

    public static Object Instantiate(Object original) {
      if (ReferenceEquals(original, null) || original.destroyed) {
        throw new ArgumentException("The Object you want to instantiate is null.");
      }
      // A Component passed here is copied on its own by MemberwiseClone. The copy still points at
      // the original's GameObject but is not in that object's component list. Unity instead copies
      // the whole GameObject and returns the matching component of the copy.
      Object copy = original.cloneObject();
      copy.name = original.name + "(Clone)";
      return copy;
    }

    internal virtual void onDestroy() {
      destroyed = true;
    }

    internal virtual Object cloneObject() {
      Object copy = (Object) MemberwiseClone();
      copy.destroyed = false;
      return copy;
    }
  }

  /// <summary>A node of the scene: a name, an active flag, a Transform and components.</summary>
  public sealed class GameObject : Object {
    /// <summary>Every live GameObject, in creation order (the driver and Physics walk it).</summary>
    internal static readonly List<GameObject> all = new List<GameObject>();

    internal readonly List<Component> components = new List<Component>();
    private bool active = true;
    private Transform ownTransform;

    public GameObject(string name) {
      this.name = name;
      ownTransform = new Transform();
      ownTransform.attach(this);
      components.Add(ownTransform);
      all.Add(this);
    }

    public Transform transform {
      get { return ownTransform; }
    }

    public bool activeSelf {
      get { return active; }
    }

    internal bool activeInHierarchy {
      get {
        for (Transform t = ownTransform; t != null; t = t.parent) {
          if (!t.gameObject.active) {
            return false;
          }
        }
        return !destroyed;
      }
    }

    public void SetActive(bool value) {
      if (active == value) {
        return;
      }
      active = value;
      if (value) {
        PlayerLoop.awakeActive(this);
      }
    }

    public T AddComponent<T>() where T : Component, new() {
      return (T) AddComponent(typeof(T));
    }

    internal Component AddComponent(Type type) {
      Component component = (Component) Activator.CreateInstance(type, true);
      // Components that need another component get it first, as the engine does.
      if (component is TextMesh && GetComponent<MeshRenderer>() == null) {
        AddComponent(typeof(MeshRenderer));
      }
      component.attach(this);
      components.Add(component);
      if (component is MonoBehaviour behaviour) {
        PlayerLoop.added(behaviour);
      }
      return component;
    }

    public T GetComponent<T>() where T : class {
      foreach (Component c in components) {
        if (!c.destroyed && c is T found) {
          return found;
        }
      }
      return null;
    }

    /// <summary>
    /// Neither this nor Component.onDestroy calls OnDestroy on the scripts being destroyed. Unity
    /// sends OnDestroy to each destroyed MonoBehaviour that has been awakened.
    /// </summary>
    internal override void onDestroy() {
      if (ownTransform.parent != null) {
        ownTransform.parent = null;
      }
      destroyTree();
    }

    private void destroyTree() {
      foreach (Transform child in ownTransform.children.ToArray()) {
        child.gameObject.destroyTree();
      }
      foreach (Component c in components) {
        c.destroyed = true;
      }
      destroyed = true;
      all.Remove(this);
    }

    internal override Object cloneObject() {
      GameObject copy = new GameObject(name);
      copy.active = active;
      copy.ownTransform.localPosition = ownTransform.localPosition;
      copy.ownTransform.localScale = ownTransform.localScale;
      copy.ownTransform.localRotation = ownTransform.localRotation;
      foreach (Component c in components) {
        if (c is Transform || c.destroyed) {
          continue;
        }
        Component cc = (Component) c.cloneObject();
        cc.attach(copy);
        copy.components.Add(cc);
        if (cc is MonoBehaviour behaviour) {
          PlayerLoop.added(behaviour);
        }
      }
      foreach (Transform child in ownTransform.children) {
        GameObject cg = (GameObject) child.gameObject.cloneObject();
        cg.transform.setParentLocal(copy.transform);
      }
      return copy;
    }
  }

  /// <summary>A part attached to a GameObject.</summary>
  public class Component : Object {
    private GameObject owner;

    internal void attach(GameObject gameObject) {
      owner = gameObject;
      name = gameObject.name;
    }

    public GameObject gameObject {
      get { return owner; }
    }

    public Transform transform {
      get { return owner?.transform; }
    }

    public T GetComponent<T>() where T : class {
      return owner?.GetComponent<T>();
    }

    internal override void onDestroy() {
      // Destroying a Transform does nothing and reports nothing in this stub. Unity also keeps the
      // Transform, but it logs an error.
      if (this is Transform) {
        return;
      }
      destroyed = true;
      owner?.components.Remove(this);
    }
  }

  public class Behaviour : Component {
    public bool enabled = true;
  }

  /// <summary>Scripts. The player loop calls their Awake, Start, Update and OnApplicationQuit by name.</summary>
  public class MonoBehaviour : Behaviour {
    internal bool awoken;
    internal bool started;

    internal override Object cloneObject() {
      MonoBehaviour copy = (MonoBehaviour) base.cloneObject();
      copy.awoken = false;
      copy.started = false;
      return copy;
    }
  }

  /// <summary>Position, rotation and scale, relative to the parent; the world position follows the parents.</summary>
  public sealed class Transform : Component {
    internal readonly List<Transform> children = new List<Transform>();
    private Transform parentTransform;
    private Vector3 local = Vector3.zero;
    private Vector3 scale = new Vector3(1f, 1f, 1f);
    internal Quaternion localRotation = Quaternion.identity;

    public Transform parent {
      get { return parentTransform; }
      set {
        // Position, rotation and scale stay as they were in the world, as the engine keeps them
        // when reparenting.
        Vector3 world = position;
        Quaternion worldRotation = rotation;
        Vector3 worldScale = lossyScale;
        setParentLocal(value);
        position = world;
        rotation = worldRotation;
        Vector3 parentScale = value == null ? new Vector3(1f, 1f, 1f) : value.lossyScale;
        scale = new Vector3(divide(worldScale.x, parentScale.x), divide(worldScale.y, parentScale.y), divide(worldScale.z, parentScale.z));
      }
    }

    internal void setParentLocal(Transform value) {
      if (parentTransform != null) {
        parentTransform.children.Remove(this);
      }
      parentTransform = value;
      if (value != null) {
        value.children.Add(this);
      }
    }

    public Vector3 localPosition {
      get { return local; }
      set { local = value; }
    }

    public Vector3 localScale {
      get { return scale; }
      set { scale = value; }
    }

    /// <summary>The rotation in the world: the parents' rotations, then this one's own.</summary>
    public Quaternion rotation {
      get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
      set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
    }

    private static float divide(float a, float b) {
      return b == 0f ? 0f : a / b;
    }

    /// <summary>The scale in the world: this one's times the parents'.</summary>
    internal Vector3 lossyScale {
      get {
        Vector3 s = scale;
        for (Transform t = parentTransform; t != null; t = t.parentTransform) {
          s = new Vector3(s.x * t.scale.x, s.y * t.scale.y, s.z * t.scale.z);
        }
        return s;
      }
    }

    public Vector3 position {
      get { return parentTransform == null ? local : parentTransform.TransformPoint(local); }
      set { local = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
    }

    /// <summary>Local point to world: scale, rotate about z, move; then the same for each parent.</summary>
    internal Vector3 TransformPoint(Vector3 p) {
      Vector3 s = new Vector3(p.x * scale.x, p.y * scale.y, p.z * scale.z);
      Vector3 r = localRotation * s;
      Vector3 w = new Vector3(r.x + local.x, r.y + local.y, r.z + local.z);
      return parentTransform == null ? w : parentTransform.TransformPoint(w);
    }

    internal Vector3 InverseTransformPoint(Vector3 p) {
      Vector3 q = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
      Vector3 m = new Vector3(q.x - local.x, q.y - local.y, q.z - local.z);
      Vector3 r = Quaternion.Inverse(localRotation) * m;
      return new Vector3(scale.x == 0 ? 0 : r.x / scale.x, scale.y == 0 ? 0 : r.y / scale.y, scale.z == 0 ? 0 : r.z / scale.z);
    }

    public void Rotate(Vector3 eulers) {
      localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
    }
  }
}
