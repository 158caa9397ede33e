// Stands in for the Unity engine (UnityEngine): the player loop that calls the scripts' Awake,
// Start, Update and OnApplicationQuit by name, as the engine does. The host driver
// (stubs/UnityPlayer) and tests run frames through it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

  internal static class PlayerLoop {
    private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

    /// <summary>While a scene is being built, Awake waits until its fields are set (awakeScene).</summary>
    internal static bool loadingScene;

    /// <summary>Set by Application.Quit once every wantsToQuit handler agreed.</summary>
    internal static bool quitRequested;

    /// <summary>The last exception a script threw (logged, as the engine does); tests look at it.</summary>
    internal static Exception lastException;

    /// <summary>Set by SceneManager.LoadScene: the name of the scene to build again.</summary>
    internal static string sceneRequested;

    internal static void added(MonoBehaviour behaviour) {
      behaviours.Add(behaviour);
      if (!loadingScene && behaviour.gameObject.activeInHierarchy) {
        awake(behaviour);
      }
    }

    internal static void awakeActive(GameObject gameObject) {
      if (loadingScene) {
        return;
      }
      foreach (MonoBehaviour behaviour in behaviours.ToArray()) {
        if (!behaviour.awoken && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy) {
          awake(behaviour);
        }
      }
    }

    /// <summary>Ends scene loading: Awake on every active script, in the order they were added.</summary>
    internal static void awakeScene() {
      loadingScene = false;
      awakeActive(null);
    }

    private static void awake(MonoBehaviour behaviour) {
      behaviour.awoken = true;
      call(behaviour, "Awake");
    }

    /// <summary>One frame: Time advances by step seconds, then Start (first time) and Update on every live script.</summary>
    internal static void frame(float step) {
      Time.advance(step);
      foreach (MonoBehaviour behaviour in behaviours.ToArray()) {
        if (!runs(behaviour) || behaviour.started) {
          continue;
        }
        behaviour.started = true;
        call(behaviour, "Start");
      }
      foreach (MonoBehaviour behaviour in behaviours.ToArray()) {
        if (runs(behaviour) && behaviour.started) {
          call(behaviour, "Update");
        }
      }
      Input.endFrame();
      behaviours.RemoveAll(b => b.destroyed);
    }

    private static bool runs(MonoBehaviour behaviour) {
      return !behaviour.destroyed && behaviour.awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
    }

    /// <summary>The application ends: OnApplicationQuit on every script.</summary>
    internal static void applicationQuit() {
      foreach (MonoBehaviour behaviour in behaviours.ToArray()) {
        if (!behaviour.destroyed) {
          call(behaviour, "OnApplicationQuit");
        }
      }
    }

    /// <summary>Unloads the scene: every GameObject is destroyed and the loop forgets its scripts.</summary>
    internal static void unloadScene() {
      foreach (GameObject gameObject in GameObject.all.ToArray()) {
        if (!gameObject.destroyed && gameObject.transform.parent == null) {
          Object.Destroy(gameObject);
        }
      }
      behaviours.Clear();
      sceneRequested = null;
    }

    /// <summary>A fresh start of the application in the same process (tests make one per player).</summary>
    internal static void reset() {
      unloadScene();
      quitRequested = false;
      loadingScene = false;
      lastException = null;
      Input.reset();
      Application.reset();
    }

    private static void call(MonoBehaviour behaviour, string name) {
      Type type = behaviour.GetType();
      string key = type.FullName + "." + name;
      if (!methods.TryGetValue(key, out MethodInfo method)) {
        method = null;
        for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
          method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
          if (method != null) {
            break;
          }
        }
        methods[key] = method;
      }
      if (method != null) {
        // As in the engine, an exception in a script is logged and the frame goes on.
        try {
          method.Invoke(behaviour, null);
        } catch (TargetInvocationException e) when (e.InnerException != null) {
          lastException = e.InnerException;
          Console.Error.WriteLine(e.InnerException);
        }
      }
    }
  }
}
