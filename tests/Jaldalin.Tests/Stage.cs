using System;
using System.IO;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Jaldalin.Tests {

  /// <summary>
  /// The engine's part for the Gfx tests: one Sequencer with an orthographic camera (100 pixels a
  /// unit on the stand-in's 1920x1080 screen), a Resources folder holding a blank button sheet and
  /// empty fonts, and frames run by the engine stand-in's player loop.
  /// </summary>
  static class Stage {
    public const float FRAME = 0.02f;

    private static Sequencer sequencer;

    public static Sequencer get() {
      if (sequencer == null) {
        string dir = Path.Combine(Path.GetTempPath(), "jaldalin-tests-" + Environment.ProcessId);
        Directory.CreateDirectory(Path.Combine(dir, "jaldalin", "images", "interface"));
        Directory.CreateDirectory(Path.Combine(dir, "jaldalin", "fonts"));
        File.WriteAllBytes(Path.Combine(dir, "jaldalin", "images", "interface", "defaultButton.png"), new Texture2D(64, 64).EncodeToPNG());
        File.WriteAllBytes(Path.Combine(dir, "jaldalin", "fonts", "SourceSansPro-Regular.ttf"), new byte[0]);
        Resources.root = dir;
        GameObject eye = new GameObject("MainCamera");
        Camera camera = eye.AddComponent<Camera>();
        camera.orthographicSize = 5.4f;
        eye.transform.position = new Vector3(0f, 0f, -10f);
        sequencer = new GameObject("Sequencer").AddComponent<Sequencer>();
        sequencer.mainCamera = camera;
      }
      return sequencer;
    }

    /// <summary>A fresh full-screen root for one test.</summary>
    public static LayerAnim root() {
      if (get().getRoot() != null) {
        get().getRoot().destroy();
      }
      Input.reset();
      LayerAnim root = new LayerAnim("Root", 0, 0, AnimObject.screenWidth, AnimObject.screenHeight);
      get().setRoot(root);
      return root;
    }

    public static void frames(int count) {
      for (int i = 0; i < count; i++) {
        PlayerLoop.frame(FRAME);
      }
    }
  }
}
