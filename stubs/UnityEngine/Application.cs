// Stands in for the Unity engine (UnityEngine): the application, time, screen, system facts, the
// log, the clipboard and scene loading. The host driver (stubs/UnityPlayer) reads the quit and
// scene requests and sets the frame step and the screen size.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement {

  public static class SceneManager {
    /// <summary>The scene is built again by the host once the current frame ends.</summary>
    public static void LoadScene(string sceneName) {
      PlayerLoop.sceneRequested = sceneName;
    }
  }
}

namespace UnityEngine.Assertions {
  /// <summary>Holds the engine's assertion helpers; src/ names the namespace and calls none.</summary>
  internal static class Assert {
  }
}

namespace UnityEngine {

  public static class Application {
    /// <summary>This never runs inside the editor.</summary>
    public static bool isEditor {
      get { return false; }
    }

    /// <summary>Each handler may refuse the quit by returning false.</summary>
    public static event Func<bool> wantsToQuit;

    /// <summary>Asks every wantsToQuit handler; when none refuses, the host ends after this frame.</summary>
    public static void Quit() {
      Func<bool> handlers = wantsToQuit;
      if (handlers != null) {
        foreach (Func<bool> handler in handlers.GetInvocationList()) {
          if (!handler()) {
            return;
          }
        }
      }
      PlayerLoop.quitRequested = true;
    }

    internal static void reset() {
      wantsToQuit = null;
    }
  }

  public static class Time {
    private static float delta;

    /// <summary>Seconds the last frame took: the host's frame step, times timeScale.</summary>
    public static float deltaTime {
      get { return delta; }
    }

    public static float fixedDeltaTime { get; set; } = 0.02f;

    public static float timeScale { get; set; } = 1f;

    internal static void advance(float step) {
      delta = step * timeScale;
    }
  }

  public static class Screen {
    private static int screenWidth = 1920;
    private static int screenHeight = 1080;

    public static int width {
      get { return screenWidth; }
    }

    public static int height {
      get { return screenHeight; }
    }

    public static bool fullScreen { get; set; } = true;

    /// <summary>The sizes the display offers; the host may set them.</summary>
    public static Resolution[] resolutions {
      get { return (Resolution[]) offered.Clone(); }
    }

    internal static Resolution[] offered = { new Resolution { width = 1920, height = 1080 } };

    public static void SetResolution(int width, int height, bool fullscreen) {
      setSize(width, height);
      fullScreen = fullscreen;
    }

    internal static void setSize(int width, int height) {
      screenWidth = width;
      screenHeight = height;
    }
  }

  public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

  public static class SystemInfo {
    public static OperatingSystemFamily operatingSystemFamily {
      get {
        if (OperatingSystem.IsWindows()) {
          return OperatingSystemFamily.Windows;
        }
        if (OperatingSystem.IsMacOS()) {
          return OperatingSystemFamily.MacOSX;
        }
        return OperatingSystem.IsLinux() ? OperatingSystemFamily.Linux : OperatingSystemFamily.Other;
      }
    }
  }

  /// <summary>The engine's log: messages to standard error.</summary>
  public static class Debug {
    public static void Log(object message) {
      Console.Error.WriteLine(message);
    }

    public static void LogError(object message) {
      Console.Error.WriteLine("Error: " + message);
    }
  }

  public static class GUIUtility {
    /// <summary>The clipboard, kept in memory.</summary>
    public static string systemCopyBuffer { get; set; } = "";
  }

  /// <summary>Limits a field to a range in the editor's inspector; no effect at run time.</summary>
  [AttributeUsage(AttributeTargets.Field)]
  public sealed class RangeAttribute : Attribute {
    public RangeAttribute(float min, float max) {
    }
  }
}
