// The host driver: it plays the engine's part for the game and no more. It builds the scene
// "Rogue" as the engine would from its scene file, runs frames through the engine stand-in's
// player loop, feeds Input from commands, and prints what the screen shows in place of a renderer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Jaldalin.Gfx;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityPlayer {

  public class Player {
    /// <summary>Seconds a frame takes (60 frames a second).</summary>
    public float frameStep = 1f / 60f;

    private Sequencer sequencer;
    private Main.Rogue rogue;
    private long frameCount;
    private bool ended;

    /// <summary>Each player is a fresh start of the application: no scene, no input, no quit asked.</summary>
    public Player() {
      PlayerLoop.reset();
    }

    /// <summary>True once the game quit (Application.Quit granted) or the player was closed.</summary>
    public bool hasEnded() {
      return ended;
    }

    public Sequencer getSequencer() {
      return sequencer;
    }

    public Main.Rogue getRogue() {
      return rogue;
    }

    /// <summary>
    /// Builds the scene "Rogue": one GameObject holding the Sequencer and the game's Main.Rogue,
    /// with its two orthographic cameras as children (the render camera starts inactive; RenderAnim
    /// turns it on). The fields the scene file sets are set before any Awake, then Awake runs.
    /// </summary>
    public void loadScene() {
      PlayerLoop.loadingScene = true;
      GameObject root = new GameObject("Rogue");
      GameObject mainCameraObject = new GameObject("Main Camera");
      mainCameraObject.transform.parent = root.transform;
      mainCameraObject.transform.localPosition = new Vector3(0f, 0f, -10f);
      Camera mainCamera = mainCameraObject.AddComponent<Camera>();
      // Half the view height in units: 5, which the game's RenderAnim takes for granted when it sizes
      // the render camera for a screen other than its layout (so that clicks find their widgets there).
      mainCamera.orthographicSize = 5f;
      GameObject renderCameraObject = new GameObject("Render Camera");
      renderCameraObject.transform.parent = root.transform;
      renderCameraObject.transform.localPosition = new Vector3(0f, 0f, -10f);
      Camera renderCamera = renderCameraObject.AddComponent<Camera>();
      renderCamera.orthographicSize = 5f;
      renderCameraObject.SetActive(false);
      sequencer = root.AddComponent<Sequencer>();
      sequencer.mainCamera = mainCamera;
      sequencer.renderCamera = renderCamera;
      rogue = root.AddComponent<Main.Rogue>();
      rogue.sequencer = sequencer;
      PlayerLoop.awakeScene();
    }

    /// <summary>One frame; then the engine's end-of-frame work: a granted quit, or a scene to load again.</summary>
    public void frame() {
      if (ended) {
        return;
      }
      PlayerLoop.frame(frameStep);
      frameCount++;
      if (PlayerLoop.quitRequested) {
        close();
      } else if (PlayerLoop.sceneRequested != null) {
        PlayerLoop.unloadScene();
        loadScene();
      }
    }

    public void frames(int n) {
      for (int i = 0; i < n && !ended; i++) {
        frame();
      }
    }

    /// <summary>The application ends: every script gets OnApplicationQuit.</summary>
    public void close() {
      if (!ended) {
        ended = true;
        PlayerLoop.applicationQuit();
      }
    }

    /// <summary>The window's close button: the game is asked through Application.Quit.</summary>
    public bool quit() {
      Application.Quit();
      if (PlayerLoop.quitRequested) {
        close();
      }
      return ended;
    }

    /// <summary>Presses a key (a KeyCode name) for one frame and releases it the next.</summary>
    public void key(string name) {
      hold(name);
      release(name);
    }

    /// <summary>Presses a key or mouse button (a KeyCode name, Mouse0 to Mouse6 included) and keeps it down for the frames that follow.</summary>
    public void hold(string name) {
      Input.press((KeyCode) Enum.Parse(typeof(KeyCode), name, true));
      frame();
    }

    /// <summary>Lets a held key or mouse button go.</summary>
    public void release(string name) {
      Input.release((KeyCode) Enum.Parse(typeof(KeyCode), name, true));
      frame();
    }

    /// <summary>Types the text, one character a frame.</summary>
    public void type(string text) {
      foreach (char c in text) {
        Input.type(c.ToString());
        frame();
      }
    }

    /// <summary>Moves the pointer to x, y (screen pixels from the top left), then presses and releases the left button.</summary>
    public void click(int x, int y) {
      move(x, y);
      key("Mouse0");
    }

    /// <summary>Moves the pointer to x, y (screen pixels from the top left), where it stays, and runs a frame.</summary>
    public void move(int x, int y) {
      Input.setMouse(x, Screen.height - y);
      frame();
    }

    /// <summary>
    /// What the screen shows: each visible anim from the Sequencer's root, depth first, indented by
    /// depth, with its name, rectangle (x,y wxh from the top left), the text its TextMesh shows and
    /// the image its material shows.
    /// </summary>
    public string screen() {
      StringBuilder sb = new StringBuilder();
      sb.Append("screen ").Append(Screen.width).Append('x').Append(Screen.height)
        .Append(" frame ").Append(frameCount).Append('\n');
      AnimObject root = sequencer != null ? sequencer.getRoot() : null;
      if (root != null) {
        list(root, 0, sb);
      }
      return sb.ToString();
    }

    /// <summary>The ring of siblings that starts at first, each one followed by its visible children.</summary>
    private void list(AnimObject first, int depth, StringBuilder sb) {
      AnimObject anim = first;
      do {
        if (anim.isVisible()) {
          describe(anim, depth, sb);
          if (anim.getChild() != null) {
            list(anim.getChild(), depth + 1, sb);
          }
        }
        anim = anim.getNext();
      } while (anim != null && anim != first);
    }

    private static void describe(AnimObject anim, int depth, StringBuilder sb) {
      GameObject go = anim.getGameObject();
      TextMesh textMesh = go != null ? go.GetComponent<TextMesh>() : null;
      int x = anim.getScreenX(), y = anim.getScreenY(), w = anim.getWidth(), h = anim.getHeight();
      if (textMesh != null && anim.getBounds().w == 0 && anim.getBounds().h == 0) {
        // Text is drawn around its anchor point, as the text mesh's anchor says.
        TextAnchor a = textMesh.anchor;
        x -= a == TextAnchor.UpperCenter || a == TextAnchor.MiddleCenter || a == TextAnchor.LowerCenter ? w / 2
          : a == TextAnchor.UpperRight || a == TextAnchor.MiddleRight || a == TextAnchor.LowerRight ? w : 0;
        y -= a == TextAnchor.MiddleLeft || a == TextAnchor.MiddleCenter || a == TextAnchor.MiddleRight ? h / 2
          : a == TextAnchor.LowerLeft || a == TextAnchor.LowerCenter || a == TextAnchor.LowerRight ? h : 0;
      }
      sb.Append(' ', depth * 2).Append(anim.getName() ?? "?")
        .Append(" [").Append(x).Append(',').Append(y).Append(' ').Append(w).Append('x').Append(h).Append(']');
      if (go != null) {
        if (textMesh != null && !string.IsNullOrEmpty(textMesh.text)) {
          string text = textMesh.richText ? Regex.Replace(textMesh.text, "</?color[^>]*>", "") : textMesh.text;
          sb.Append(" text=\"").Append(text.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\"", "\\\"")).Append('"');
        }
        MeshRenderer renderer = go.GetComponent<MeshRenderer>();
        if (renderer != null && textMesh == null && renderer.material.mainTexture != null) {
          Texture texture = renderer.material.mainTexture;
          sb.Append(" image=").Append(string.IsNullOrEmpty(texture.name) ? "(made)" : texture.name)
            .Append(' ').Append(texture.width).Append('x').Append(texture.height);
        }
      }
      sb.Append('\n');
    }

    /// <summary>Runs one command line; false for an unknown one.</summary>
    public bool command(string line, TextWriter output) {
      string[] words = line.Trim().Split((char[]) null, 2, StringSplitOptions.RemoveEmptyEntries);
      if (words.Length == 0 || words[0].StartsWith("#")) {
        return true;
      }
      string arg = words.Length > 1 ? words[1] : "";
      switch (words[0]) {
        case "frames":
          frames(int.Parse(arg, CultureInfo.InvariantCulture));
          return true;
        case "key":
          key(arg.Trim());
          return true;
        case "type":
          type(arg);
          return true;
        case "hold":
          hold(arg.Trim());
          return true;
        case "release":
          release(arg.Trim());
          return true;
        case "click":
          string[] xy = arg.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries);
          click(int.Parse(xy[0], CultureInfo.InvariantCulture), int.Parse(xy[1], CultureInfo.InvariantCulture));
          return true;
        case "move":
          string[] to = arg.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries);
          move(int.Parse(to[0], CultureInfo.InvariantCulture), int.Parse(to[1], CultureInfo.InvariantCulture));
          return true;
        case "screen":
          output.Write(screen());
          return true;
        case "quit":
          if (!quit()) {
            output.WriteLine("quit refused");
          }
          return true;
      }
      return false;
    }
  }

  public static class Program {
    /// <summary>
    /// Builds the scene, runs one frame, then one command a line from standard input until the
    /// game quits or the input ends (then the application closes as a window would). Options:
    /// --screen WxH (the window's size, 1920x1080 by default), --step MS (a frame's length).
    /// </summary>
    public static int Main(string[] args) {
      Player player = new Player();
      for (int i = 0; i + 1 < args.Length; i += 2) {
        if (args[i] == "--screen") {
          string[] wh = args[i + 1].Split('x');
          Screen.setSize(int.Parse(wh[0], CultureInfo.InvariantCulture), int.Parse(wh[1], CultureInfo.InvariantCulture));
        } else if (args[i] == "--step") {
          player.frameStep = float.Parse(args[i + 1], CultureInfo.InvariantCulture) / 1000f;
        }
      }
      // The display's sizes, smallest first and its own (the --screen size) last: the common sizes
      // that fit in it. Where the saved size is not offered the game takes the last one, and
      // 1280x720, its first-start size, is left out, so that a first start keeps the --screen size.
      int[,] sizes = { { 1600, 900 }, { 1680, 1050 }, { 1920, 1080 }, { 1920, 1200 }, { 2560, 1440 } };
      List<Resolution> offered = new List<Resolution>();
      for (int i = 0; i < sizes.GetLength(0); i++) {
        if (sizes[i, 0] <= Screen.width && sizes[i, 1] <= Screen.height && (sizes[i, 0] < Screen.width || sizes[i, 1] < Screen.height)) {
          offered.Add(new Resolution { width = sizes[i, 0], height = sizes[i, 1] });
        }
      }
      offered.Add(new Resolution { width = Screen.width, height = Screen.height });
      Screen.offered = offered.ToArray();
      player.loadScene();
      player.frame();
      TextWriter output = Console.Out;
      string line;
      while (!player.hasEnded() && (line = Console.In.ReadLine()) != null) {
        try {
          if (!player.command(line, output)) {
            output.WriteLine("unknown command: " + line.Trim());
          }
        } catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException) {
          output.WriteLine("bad command: " + line.Trim() + " (" + e.Message + ")");
        }
        output.Flush();
      }
      if (player.hasEnded()) {
        output.WriteLine("the game quit");
      }
      player.close();
      // The process ends with the application, as the engine's does, whatever threads the game
      // left running (a client socket's thread keeps it alive otherwise).
      Environment.Exit(0);
      return 0;
    }
  }
}
