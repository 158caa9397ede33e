// Stands in for the Unity engine (UnityEngine): meshes, materials, shaders, renderers, cameras,
// colliders and text meshes, written from what src/ calls. They keep their data; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering {
  public enum BlendMode { Zero = 0, One = 1, OneMinusSrcAlpha = 10 }
}

namespace UnityEngine {

  /// <summary>Triangles over vertices, with one UV a vertex.</summary>
  public sealed class Mesh : Object {
    public Vector3[] vertices { get; set; } = new Vector3[0];
    public int[] triangles { get; set; } = new int[0];
    public Vector2[] uv { get; set; } = new Vector2[0];
  }

  public sealed class Shader : Object {
    internal Shader(string name) {
      this.name = name;
    }

    /// <summary>Any shader name is found: the stand-in keeps no list of the built-in ones.</summary>
    public static Shader Find(string name) {
      return new Shader(name);
    }
  }

  public class Material : Object {
    private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
    private readonly Dictionary<string, int> ints = new Dictionary<string, int>();
    private readonly HashSet<string> keywords = new HashSet<string>();

    public Material(Shader shader) {
      if (shader == null) {
        throw new ArgumentNullException("shader");
      }
      this.shader = shader;
      name = shader.name;
    }

    internal Shader shader { get; }

    public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

    public Texture mainTexture { get; set; }

    public int renderQueue { get; set; } = 2000;

    public void SetFloat(string name, float value) {
      floats[name] = value;
    }

    public void SetInt(string name, int value) {
      ints[name] = value;
    }

    public void SetOverrideTag(string tag, string val) {
    }

    public void EnableKeyword(string keyword) {
      keywords.Add(keyword);
    }

    public void DisableKeyword(string keyword) {
      keywords.Remove(keyword);
    }
  }

  public class Renderer : Component {
    private Material ownMaterial;

    /// <summary>A renderer without one makes a default material when asked, as the engine does.</summary>
    public Material material {
      get {
        if (ownMaterial == null) {
          ownMaterial = new Material(Shader.Find("Standard"));
        }
        return ownMaterial;
      }
      set { ownMaterial = value; }
    }
  }

  public sealed class MeshRenderer : Renderer {
  }

  public sealed class MeshFilter : Component {
    public Mesh mesh { get; set; }

    public Mesh sharedMesh {
      get { return mesh; }
      set { mesh = value; }
    }
  }

  public class Collider : Component {
  }

  /// <summary>The clickable surface of a GameObject: the triangles of its mesh, where they are in the world.</summary>
  public sealed class MeshCollider : Collider {
    public Mesh sharedMesh { get; set; }
  }

  public static class Physics {
    /// <summary>The nearest triangle of an active MeshCollider that the ray crosses.</summary>
    public static bool Raycast(Ray ray, out RaycastHit hitInfo) {
      hitInfo = new RaycastHit();
      float best = float.MaxValue;
      foreach (GameObject gameObject in GameObject.all) {
        if (!gameObject.activeInHierarchy) {
          continue;
        }
        MeshCollider collider = gameObject.GetComponent<MeshCollider>();
        if (collider == null || collider.sharedMesh == null) {
          continue;
        }
        Mesh mesh = collider.sharedMesh;
        Vector3[] v = mesh.vertices;
        int[] t = mesh.triangles;
        Transform transform = gameObject.transform;
        for (int i = 0; i + 2 < t.Length; i += 3) {
          if (t[i] >= v.Length || t[i + 1] >= v.Length || t[i + 2] >= v.Length) {
            continue;
          }
          float d = intersect(ray, transform.TransformPoint(v[t[i]]), transform.TransformPoint(v[t[i + 1]]), transform.TransformPoint(v[t[i + 2]]));
          if (d >= 0f && d < best) {
            best = d;
            hitInfo.hitCollider = collider;
            hitInfo.hitDistance = d;
            hitInfo.hitPoint = new Vector3(ray.origin.x + ray.direction.x * d, ray.origin.y + ray.direction.y * d, ray.origin.z + ray.direction.z * d);
          }
        }
      }
      return hitInfo.hitCollider != null;
    }

    /// <summary>Distance along the ray to the triangle (both faces), or -1 (Moeller-Trumbore).</summary>
    private static float intersect(Ray ray, Vector3 a, Vector3 b, Vector3 c) {
      Vector3 e1 = sub(b, a), e2 = sub(c, a);
      Vector3 p = cross(ray.direction, e2);
      float det = dot(e1, p);
      if (Math.Abs(det) < 1e-9f) {
        return -1f;
      }
      float inv = 1f / det;
      Vector3 s = sub(ray.origin, a);
      float u = dot(s, p) * inv;
      if (u < 0f || u > 1f) {
        return -1f;
      }
      Vector3 q = cross(s, e1);
      float w = dot(ray.direction, q) * inv;
      if (w < 0f || u + w > 1f) {
        return -1f;
      }
      return dot(e2, q) * inv;
    }

    private static Vector3 sub(Vector3 a, Vector3 b) {
      return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    private static float dot(Vector3 a, Vector3 b) {
      return a.x * b.x + a.y * b.y + a.z * b.z;
    }

    private static Vector3 cross(Vector3 a, Vector3 b) {
      return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }
  }

  /// <summary>An orthographic camera looking along +z from its position.</summary>
  public sealed class Camera : Behaviour {
    public float orthographicSize { get; set; } = 5f;

    public RenderTexture targetTexture { get; set; }

    /// <summary>Screen pixels (origin bottom left) to a ray from the camera's plane along +z.</summary>
    public Ray ScreenPointToRay(Vector3 pos) {
      float w = targetTexture != null ? targetTexture.width : Screen.width;
      float h = targetTexture != null ? targetTexture.height : Screen.height;
      float unitsPerPixel = orthographicSize * 2f / h;
      Vector3 origin = transform.position;
      origin = new Vector3(origin.x + (pos.x - w / 2f) * unitsPerPixel, origin.y + (pos.y - h / 2f) * unitsPerPixel, origin.z);
      return new Ray(origin, Vector3.forward);
    }
  }

  public static class Graphics {
    public static void Blit(Texture source, RenderTexture dest) {
    }

    public static void Blit(Texture source, RenderTexture dest, Material mat) {
    }
  }

  public static class GL {
    public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) {
    }
  }

  public enum CursorMode { Auto, ForceSoftware }

  public static class Cursor {
    internal static Texture2D texture;

    public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) {
      Cursor.texture = texture;
    }
  }

  public enum TextAlignment { Left, Center, Right }

  public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

  /// <summary>Text drawn in the world: it keeps its text and layout settings.</summary>
  public sealed class TextMesh : Component {
    public string text { get; set; } = "";
    public Font font { get; set; }
    public float characterSize { get; set; } = 1f;
    public float lineSpacing { get; set; } = 1f;
    public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
    public TextAlignment alignment { get; set; } = TextAlignment.Left;
    public bool richText { get; set; } = true;
  }

  public struct CharacterInfo {
    public int advance { get; set; }
  }

  /// <summary>A font with fixed metrics: every character advances half the font size; no glyphs are drawn.</summary>
  public sealed class Font : Object {
    internal const int SIZE = 16;

    internal Font(string name) {
      this.name = name;
      material = new Material(Shader.Find("GUI/Text Shader"));
    }

    public Material material { get; set; }

    public int fontSize {
      get { return SIZE; }
    }

    public int lineHeight {
      get { return SIZE + SIZE / 4; }
    }

    public void RequestCharactersInTexture(string characters) {
    }

    public bool GetCharacterInfo(char ch, out CharacterInfo info) {
      info = new CharacterInfo();
      info.advance = SIZE / 2;
      return true;
    }
  }
}
