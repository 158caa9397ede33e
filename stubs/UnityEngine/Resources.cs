// Stands in for the Unity engine (UnityEngine): Resources.Load reads the project's
// Assets/Resources/<path>.<ext> and makes the asset by the file's extension; null where no file is.
// Also the asset types that only hold data here: TextAsset, AudioClip.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine {

  public sealed class TextAsset : Object {
    internal TextAsset(string name, string text) {
      this.name = name;
      this.text = text;
    }

    public string text { get; }

    /// <summary>A text asset reads as its text.</summary>
    public override string ToString() {
      return text;
    }
  }

  /// <summary>A sound file; nothing is played here.</summary>
  public sealed class AudioClip : Object {
    internal AudioClip(string name) {
      this.name = name;
    }
  }

  public class AsyncOperation {
  }

  public static class Resources {
    /// <summary>The extensions looked for, in this order, and what each becomes.</summary>
    private static readonly string[] EXTENSIONS = { ".png", ".txt", ".xml", ".prefab", ".shader", ".wav", ".ogg", ".mp3", ".ttf", ".otf" };

    private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
    private static string folder;

    /// <summary>
    /// The Resources folder: $UNITY_RESOURCES if set, else the first Assets/Resources found walking
    /// up from the current directory, then from the program's own folder.
    /// </summary>
    internal static string root {
      get {
        if (folder == null) {
          folder = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
          if (string.IsNullOrEmpty(folder)) {
            folder = find(Directory.GetCurrentDirectory()) ?? find(AppContext.BaseDirectory) ?? "";
          }
        }
        return folder;
      }
      set {
        folder = value;
        loaded.Clear();
      }
    }

    private static string find(string start) {
      for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent) {
        string candidate = Path.Combine(dir.FullName, "Assets", "Resources");
        if (Directory.Exists(candidate)) {
          return candidate;
        }
      }
      return null;
    }

    public static Object Load(string path) {
      if (path == null) {
        return null;
      }
      if (loaded.TryGetValue(path, out Object asset) && asset) {
        return asset;
      }
      asset = null;
      string file = find(path.Replace('\\', '/'), out string ext);
      if (file != null) {
        asset = make(file, ext, Path.GetFileName(path));
      }
      if (asset != null) {
        loaded[path] = asset;
      }
      return asset;
    }

    /// <summary>
    /// The file for path with the first extension found; names match without regard to case, as
    /// the engine's asset names do.
    /// </summary>
    private static string find(string path, out string found) {
      string dir = root;
      string[] parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
      found = null;
      if (parts.Length == 0 || !Directory.Exists(dir)) {
        return null;
      }
      for (int i = 0; i < parts.Length - 1; i++) {
        dir = match(Directory.GetDirectories(dir), parts[i]);
        if (dir == null) {
          return null;
        }
      }
      string[] files = Directory.GetFiles(dir);
      foreach (string ext in EXTENSIONS) {
        string file = match(files, parts[parts.Length - 1] + ext);
        if (file != null) {
          found = ext;
          return file;
        }
      }
      return null;
    }

    /// <summary>The entry named name exactly, else the one named so in another case.</summary>
    private static string match(string[] entries, string name) {
      string other = null;
      foreach (string entry in entries) {
        string entryName = Path.GetFileName(entry);
        if (entryName == name) {
          return entry;
        }
        if (other == null && string.Equals(entryName, name, StringComparison.OrdinalIgnoreCase)) {
          other = entry;
        }
      }
      return other;
    }

    /// <summary>Null also where the asset at path is of another type.</summary>
    public static T Load<T>(string path) where T : Object {
      return Load(path) as T;
    }

    /// <summary>Frees assets nothing uses in the engine; nothing to free here.</summary>
    public static AsyncOperation UnloadUnusedAssets() {
      return new AsyncOperation();
    }

    private static Object make(string file, string ext, string name) {
      Object asset;
      switch (ext) {
        case ".png":
          asset = Texture2D.fromPng(File.ReadAllBytes(file));
          break;
        case ".txt":
        case ".xml":
          asset = new TextAsset(name, File.ReadAllText(file, Encoding.UTF8));
          break;
        case ".prefab":
          // An empty GameObject named like the file, kept out of the scene as an asset.
          GameObject prefab = new GameObject(name);
          GameObject.all.Remove(prefab);
          asset = prefab;
          break;
        case ".shader":
          asset = new Shader(name);
          break;
        case ".ttf":
        case ".otf":
          asset = new Font(name);
          break;
        default:
          asset = new AudioClip(name);
          break;
      }
      if (asset != null) {
        asset.name = name;
      }
      return asset;
    }
  }
}
