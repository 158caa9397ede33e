/*
 * Base for on-screen elements that each wrap one Unity GameObject and form a tree: a parent keeps
 * only its first child, and siblings are linked in a circular doubly linked ring through next and
 * prev, so the last child is the first child's prev. Layout is kept in pixels as an AnimRect
 * measured from an alignment anchor inside the parent's size, or inside screenWidth by
 * screenHeight for a root. updateLocalPosition turns that into a local transform position through
 * the shared Sequencer gfx, with a z depth taken from sibling order. Bounds setters, linking and
 * reordering all call updateLocalPosition, so gfx must be assigned before any element is
 * positioned or linked. Input events are built here, handed to a copy of the registered listeners,
 * and action events are then followed by a sound.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Jaldalin.Gfx {
  using Utils;

  public abstract class AnimObject {
    /// <summary>
    /// Anchor that x and y are measured from within the parent, or the screen for a root: Left and
    /// Right measure x inward from that edge, Top and Bottom measure y inward from that edge, and
    /// on a centred axis the value is an offset from the middle, with y growing downward.
    /// </summary>
    public enum Align {
      Center, Top, Left, Right, Bottom, TopLeft, TopRight, BottomLeft, BottomRight
    }

    /// <summary>
    /// Each holds its own name as text; processInputEvent(int, string) tests only the shared prefix
    /// and the CHECK ending, so a new traversal text needs that prefix to get a focus-style sound.
    /// </summary>
    protected readonly static string FOCUS_TRAVERSE_CHECK = "FOCUS_TRAVERSE_CHECK";
    protected readonly static string FOCUS_TRAVERSE_ESCAPE = "FOCUS_TRAVERSE_ESCAPE";
    protected readonly static string FOCUS_TRAVERSE_FORWARD = "FOCUS_TRAVERSE_FORWARD";
    protected readonly static string FOCUS_TRAVERSE_BACKWARD = "FOCUS_TRAVERSE_BACKWARD";
    /// <summary>
    /// These static fields are filled before the class is first used; Resources.Load returns null
    /// for a missing asset, which leaves the field null, while an asset of another type would make
    /// the cast throw.
    /// </summary>
    protected static Font DEFAULT_CODE_FONT = (Font)Resources.Load("jaldalin/fonts/SourceCodePro-Regular");
    protected static Font SEMIBOLD_CODE_FONT = (Font)Resources.Load("jaldalin/fonts/SourceCodePro-Semibold");
    protected static Font DEFAULT_SANS_FONT = (Font)Resources.Load("jaldalin/fonts/SourceSansPro-Regular");
    protected static Font SEMIBOLD_SANS_FONT = (Font)Resources.Load("jaldalin/fonts/SourceSansPro-Semibold");
    protected static Font ITALIC_SANS_FONT = (Font)Resources.Load("jaldalin/fonts/SourceSansPro-Italic");
    protected static Font DEFAULT_SERIF_FONT = (Font)Resources.Load("jaldalin/fonts/SourceSerifPro-Regular");
    protected static Font SEMIBOLD_SERIF_FONT = (Font)Resources.Load("jaldalin/fonts/SourceSerifPro-Semibold");
    /// <summary>
    /// Fallback shader for updateMaterial when it is passed null.
    /// </summary>
    protected static Shader DEFAULT_SHADER = Shader.Find("Sprites/Default");
    /// <summary>
    /// CLICK_SOUND is what each new element starts with as clickSound; CHECK_SOUND and FOCUS_SOUND
    /// are chosen by the focus-traversal branch of processInputEvent(int, string).
    /// </summary>
    public static AudioClip CLICK_SOUND = (AudioClip)Resources.Load("jaldalin/sounds/interface/defaultClick");
    public static AudioClip CHECK_SOUND = (AudioClip)Resources.Load("jaldalin/sounds/interface/defaultCheck");
    public static AudioClip FOCUS_SOUND = (AudioClip)Resources.Load("jaldalin/sounds/interface/defaultFocus");
    public static AudioClip TYPE_SOUND = (AudioClip)Resources.Load("jaldalin/sounds/interface/defaultType");
    /// <summary>
    /// Resource paths rather than loaded assets; loadTextures takes a base path and appends a frame
    /// index to it.
    /// </summary>
    protected static string DEFAULT_BUTTON = "jaldalin/images/interface/defaultButton";
    protected static string DEFAULT_CHECK_BOX = "jaldalin/images/interface/defaultCheckBox";
    protected static string DEFAULT_INPUT = "jaldalin/images/interface/defaultInput";
    protected static string DEFAULT_CARET = "jaldalin/images/interface/defaultCaret";
    protected static string DEFAULT_RANGE = "jaldalin/images/interface/defaultRange";
    protected static string DEFAULT_SELECT = "jaldalin/images/interface/defaultSelect";
    protected static string DEFAULT_WINDOW = "jaldalin/images/interface/defaultWindow";
    protected static string DEFAULT_TOOL_TIP = "jaldalin/images/interface/defaultToolTip";
    protected static string DEFAULT_LOAD_ICON = "jaldalin/images/interface/defaultLoadIcon";
    protected static string DEFAULT_TEXT_AREA = "jaldalin/images/interface/defaultTextArea";
    protected static string DEFAULT_HRZ_BAR = "jaldalin/images/interface/defaultHrzBar";
    protected static string DEFAULT_VRT_BAR = "jaldalin/images/interface/defaultVrtBar";
    protected static string DEFAULT_SCROLLER = "jaldalin/images/interface/defaultScroller";
    protected static string DEFAULT_ICONS = "jaldalin/images/interface/defaultIcons";
    protected static string DEFAULT_MENU = "jaldalin/images/interface/defaultMenu";
    protected static string DEFAULT_SEPARATOR = "jaldalin/images/interface/defaultSeparator";
    protected static string DEFAULT_PREFAB = "jaldalin/images/interface/defaultPrefab";
    protected static string MIRRORED_CHECK_BOX = "jaldalin/images/interface/mirroredCheckBox";
    /// <summary>
    /// Color32 channels convert to 0..1 floats, so an alpha of 191 becomes about 0.75 and 63 about
    /// 0.25.
    /// </summary>
    protected static Color ENABLED_TEXT_COLOR = new Color32(255, 255, 255, 255);
    protected static Color DISABLED_TEXT_COLOR = new Color32(191, 191, 191, 191);
    protected static Color SELECTED_TEXT_COLOR = new Color32(255, 191, 0, 63);
    protected const int MINIMUM_FONT_SIZE = 16, DEFAULT_FONT_SIZE = 26, MAXIMUM_FONT_SIZE = 64;

    /// <summary>
    /// Reference resolution: the alignment and screen coordinates of any element without a parent
    /// use these as the parent size.
    /// </summary>
    public static int screenWidth = 1920, screenHeight = 1080;
    /// <summary>
    /// Shared sequencer used for unit conversion, focus and sounds; updateLocalPosition
    /// dereferences it without a null check, so it must be set before any element is positioned.
    /// </summary>
    public static Sequencer gfx = null;

    /// <summary>
    /// Set to null by destroy; most members check for null and then do nothing or return a default.
    /// </summary>
    protected GameObject gameObject;
    protected AudioClip clickSound;
    /// <summary>
    /// child is the first child only; next and prev link siblings in a ring. A detached node links
    /// to itself, and destroy sets all four to null.
    /// </summary>
    private AnimObject parent, child, next, prev;
    /// <summary>
    /// Kept so setScale on a parent can reapply each child's own factors.
    /// </summary>
    private float scaleX, scaleY;
    /// <summary>
    /// Not set by the constructor, so every new element starts disabled, not focusable, not
    /// clickable and without tick delay.
    /// </summary>
    protected bool enabled, focusable, clickable, tickDelay;
    /// <summary>
    /// x and y are offsets from the anchor given by align, w and h the size in pixels; angle is
    /// written by setAngle and not touched by setBounds.
    /// </summary>
    protected AnimRect bounds;
    protected bool mousePressed;
    protected bool focusGained;
    /// <summary>
    /// The add methods reject null and entries already present, so each list holds distinct
    /// objects.
    /// </summary>
    private List<Mutator> mutators;
    private List<AnimListener> animListeners;
    private List<InputListener> inputListeners;
    /// <summary>
    /// Subtracted from the local z in updateLocalPosition, so a larger offset gives a lower z
    /// value.
    /// </summary>
    protected float zOffset;

    /// <summary>
    /// The GameObject is created unparented and is not positioned here; that happens once bounds
    /// are set or the element is linked into a parent.
    /// </summary>
    public AnimObject(string name) {
      gameObject = new GameObject(name);
      clickSound = CLICK_SOUND;

      parent = child = null;
      // A lone node is a ring of one, which is what lets the do-while walks over children stop.
      next = prev = this;

      scaleX = scaleY = 1f;

      bounds = new AnimRect(0, 0, 0, 0, Align.Center);

      mutators = new List<Mutator>();
      animListeners = new List<AnimListener>();
      inputListeners = new List<InputListener>();
    }

    /// <summary>
    /// Loads a TextAsset from a Resources path and returns its text, or null when nothing is found.
    /// </summary>
    protected static string getTextAsset(string file) {
      TextAsset asset = (TextAsset)Resources.Load(file);
      return asset?.ToString();
    }

    /// <summary>
    /// Detaches and destroys this GameObject, then destroys each child element in turn, which
    /// recurses through the whole subtree.
    /// </summary>
    public virtual void destroy() {
      // Object.Destroy takes effect later in the frame, so the transform is detached first to
      // leave its parent's hierarchy at once.
      gameObject.transform.parent = null;
      UnityEngine.Object.Destroy(gameObject);
      gameObject = null;

      if (child != null) {
        // The next sibling is read before bob.destroy, because destroy clears bob's links; the
        // loop stops by reference when it wraps back to the first child, even though that child's
        // links are already cleared.
        AnimObject bob = child, next = null;
        do {
          next = bob.next;
          bob.destroy();
          bob = next;
        } while (bob != child);
      }

      // Only this object's own links are cleared; the parent's ring and child pointer still refer
      // to it.
      parent = next = prev = child = null;
    }

    /// <summary>
    /// Gives, for example, "ok [10,20,100,40,TopLeft]"; after destroy the name part is empty
    /// because getName returns null.
    /// </summary>
    public override String ToString() {
      return getName() + " [" + bounds.x + "," + bounds.y + "," + bounds.w + "," + bounds.h + "," + bounds.align + "]";
    }

    public GameObject getGameObject() {
      return gameObject;
    }

    public string getName() {
      return gameObject?.name;
    }

    public AnimObject getPrev() {
      return prev;
    }

    public AnimObject getNext() {
      return next;
    }

    public AnimObject getChild() {
      return child;
    }

    /// <summary>
    /// Indexes from 0 count forward from the first child and negative ones count back from the
    /// last, with -1 the last child; past the end gives null. The backward walk returns null on
    /// reaching the first child, so with A, B, C, -1 gives C, -2 gives B and -3 gives null, and -1
    /// gives null when there is a single child.
    /// </summary>
    public AnimObject getChild(int index) {
      if (child != null) {
        if (index < 0) {
          AnimObject backward = child.prev;
          for (int i = -1; i > index; i--) {
            if ((backward = backward.prev) == child) {
              return null;
            }
          }
          if (backward != child) {
            return backward;
          }
        }
        if (index == 0) {
          return child;
        }
        AnimObject forward = child;
        // With A, B, C, index 2 steps A to B to C and returns C, while index 3 wraps back to A and
        // returns null.
        for (int j = 0; j < index; j++) {
          if ((forward = forward.next) == child) {
            return null;
          }
        }
        if (forward != child) {
          return forward;
        }
      }
      return null;
    }

    public AnimObject getLastChild() {
      return child?.prev;
    }

    public AnimObject getParent() {
      return parent;
    }

    public int getX() {
      return bounds.x;
    }

    public int getY() {
      return bounds.y;
    }

    /// <summary>
    /// Left edge in screen pixels, adding each ancestor's left edge. With a parent 400 wide and an
    /// element 100 wide at x 10, Center gives 400/2 - 100/2 + 10 = 160 and Right gives 400 - 100 -
    /// 10 = 290 before the parent's screen x is added; integer division drops odd halves.
    /// </summary>
    public int getScreenX() {
      bool left = bounds.align == Align.Left || bounds.align == Align.TopLeft || bounds.align == Align.BottomLeft;
      bool right = bounds.align == Align.Right || bounds.align == Align.TopRight || bounds.align == Align.BottomRight;
      int width = parent != null ? parent.bounds.w : screenWidth, screenX = 0;

      if (left) {
        screenX = bounds.x;
      } else if (right) {
        screenX = width - bounds.w - bounds.x;
      } else {
        screenX = width / 2 - bounds.w / 2 + bounds.x;
      }

      if (parent != null) {
        screenX += parent.getScreenX();
      }

      return screenX;
    }

    /// <summary>
    /// Top edge in screen pixels with y growing downward. At the root with screenHeight 1080, an
    /// element 40 high at y 20 aligned Bottom gives 1080 - 40 - 20 = 1020.
    /// </summary>
    public int getScreenY() {
      bool up = bounds.align == Align.Top || bounds.align == Align.TopLeft || bounds.align == Align.TopRight;
      bool down = bounds.align == Align.Bottom || bounds.align == Align.BottomLeft || bounds.align == Align.BottomRight;
      int height = parent != null ? parent.bounds.h : screenHeight, screenY = 0;

      if (up) {
        screenY = bounds.y;
      } else if (down) {
        screenY = height - bounds.h - bounds.y;
      } else {
        screenY = height / 2 - bounds.h / 2 + bounds.y;
      }

      if (parent != null) {
        screenY += parent.getScreenY();
      }

      return screenY;
    }

    public virtual int getWidth() {
      return bounds.w;
    }

    public virtual int getHeight() {
      return bounds.h;
    }

    public Align getAlign() {
      return bounds.align;
    }

    public Position getPosition() {
      return new Position(bounds.x, bounds.y);
    }

    /// <summary>
    /// Returns a new AnimRect built from bounds, so callers do not get the field itself.
    /// </summary>
    public AnimRect getBounds() {
      return new AnimRect(bounds);
    }

    /// <summary>
    /// activeSelf reports this object's own flag, so it can be true while an inactive ancestor
    /// keeps it hidden.
    /// </summary>
    public bool isVisible() {
      return gameObject != null && gameObject.activeSelf;
    }

    public virtual bool isEnabled() {
      return enabled;
    }

    public bool isFocusable() {
      return focusable;
    }

    public bool isClickable() {
      return clickable;
    }

    public bool usesTickDelay() {
      return tickDelay;
    }

    public int getAngle() {
      return bounds.angle;
    }

    public float getScaleX() {
      return scaleX;
    }

    public float getScaleY() {
      return scaleY;
    }

    /// <summary>
    /// Reads alpha from the MeshRenderer's material; 0 comes back both for a fully transparent
    /// element and for one with no GameObject or renderer.
    /// </summary>
    public float getOpacity() {
      if (gameObject != null) {
        MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();
        if (meshRenderer != null) {
          return meshRenderer.material.color.a;
        }
      }
      return 0f;
    }

    public Color getTintColor() {
      if (gameObject != null) {
        MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();
        if (meshRenderer != null) {
          return meshRenderer.material.color;
        }
      }
      return Color.clear;
    }

    public float getZOffset() {
      return zOffset;
    }

    /// <summary>
    /// Sets only this side of the link; the neighbour's matching link must be set separately to
    /// keep the ring closed.
    /// </summary>
    public void setPrev(AnimObject prev) {
      this.prev = prev;
    }

    public void setNext(AnimObject next) {
      this.next = next;
    }

    /// <summary>
    /// Only reparents the transform and replaces the first-child pointer; the new child's parent
    /// field and ring links are not changed, so its position is computed against whatever parent it
    /// already records, or the screen size when it has none.
    /// </summary>
    public void setChild(AnimObject child) {
      if (child != null && child.gameObject != null) {
        child.gameObject.transform.parent = gameObject.transform;
        child.updateLocalPosition();
      }
      this.child = child;
    }

    /// <summary>
    /// Sets the parent and reparents the transform before the position update, so the new parent's
    /// size is used for alignment.
    /// </summary>
    public void setParent(AnimObject parent) {
      // Only the parent field and transform change here; addChild is what links the object into
      // the parent's ring, and updateLocalPosition walks that ring until it finds this object, so
      // it should already be linked.
      this.parent = parent;
      if (parent != null && gameObject != null) {
        gameObject.transform.parent = parent.gameObject.transform;
        updateLocalPosition();
      }
    }

    /// <summary>
    /// Each single-field setter passes the other fields back unchanged, so the position refresh
    /// happens in setBounds alone.
    /// </summary>
    public virtual void setX(int x) {
      setBounds(x, bounds.y, bounds.w, bounds.h, bounds.align);
    }

    public virtual void setY(int y) {
      setBounds(bounds.x, y, bounds.w, bounds.h, bounds.align);
    }

    public virtual void setPosition(int x, int y) {
      setBounds(x, y, bounds.w, bounds.h, bounds.align);
    }

    public virtual void setAlign(Align align) {
      setBounds(bounds.x, bounds.y, bounds.w, bounds.h, align);
    }

    /// <summary>
    /// Every layout change funnels through here, so an override sees all of them; the position is
    /// recomputed once all fields are set.
    /// </summary>
    protected virtual void setBounds(int x, int y, int w, int h, Align align) {
      bounds.x = x;
      bounds.y = y;
      bounds.w = w;
      bounds.h = h;
      bounds.align = align;
      updateLocalPosition();
    }

    /// <summary>
    /// Copies the values except angle; the passed AnimRect itself is not kept.
    /// </summary>
    protected virtual void setBounds(AnimRect bounds) {
      this.bounds.x = bounds.x;
      this.bounds.y = bounds.y;
      this.bounds.w = bounds.w;
      this.bounds.h = bounds.h;
      this.bounds.align = bounds.align;
      updateLocalPosition();
    }

    /// <summary>
    /// Converts the pixel layout into a local position measured from the centre of the parent area,
    /// in units from gfx.getUnits, negating y because screen y grows downward. At the root of 1920
    /// by 1080, an element 200 by 100 at 0,0 aligned TopLeft gets -0 - 50 + 540 = 490 on y and 0 +
    /// 100 - 960 = -860 on x before conversion.
    /// </summary>
    public virtual void updateLocalPosition() {
      bool up = bounds.align == Align.Top || bounds.align == Align.TopLeft || bounds.align == Align.TopRight;
      bool left = bounds.align == Align.Left || bounds.align == Align.TopLeft || bounds.align == Align.BottomLeft;
      bool right = bounds.align == Align.Right || bounds.align == Align.TopRight || bounds.align == Align.BottomRight;
      bool down = bounds.align == Align.Bottom || bounds.align == Align.BottomLeft || bounds.align == Align.BottomRight;
      float posX = 0f, posY = 0f;
      int width = parent != null ? parent.bounds.w : screenWidth, height = parent != null ? parent.bounds.h : screenHeight;

      if (up) {
        posY = gfx.getUnits(-bounds.y - bounds.h / 2 + height / 2);
      } else if (down) {
        posY = gfx.getUnits(bounds.y + bounds.h / 2 - height / 2);
      } else {
        // On a centred axis the offset is already from the middle, so y only changes sign and x
        // passes straight through.
        posY = gfx.getUnits(-bounds.y);
      }

      if (left) {
        posX = gfx.getUnits(bounds.x + bounds.w / 2 - width / 2);
      } else if (right) {
        posX = gfx.getUnits(-bounds.x - bounds.w / 2 + width / 2);
      } else {
        posX = gfx.getUnits(bounds.x);
      }

      // z is this object's place in the parent's ring counted from the first child. Each step
      // lowers the final z by 0.0001, so later siblings get lower values: the third child with
      // zOffset 0 ends at -0.01 - 0.0002 = -0.0102.
      int z = 0;
      if (parent != null) {
        AnimObject sibling = parent.getChild();
        while (sibling != this) {
          sibling = sibling.next;
          z++;
        }
      }

      // ugly hacked-in stuff for controlling z-depth...
      if (gameObject != null) {
        // The shared default instances in ToolTipAnim and MenuAnim take a fixed 5, and
        // DialogAnim's takes 4, in place of the usual 0.01.
        if (this == Anims.ToolTipAnim.defaultToolTip) {
          gameObject.transform.localPosition = new Vector3(posX, posY, -zOffset - 5f - z * 0.0001f);
        } else if (this == Anims.MenuAnim.defaultMenu) {
          gameObject.transform.localPosition = new Vector3(posX, posY, -zOffset - 5f - z * 0.0001f);
        } else if (this == Anims.DialogAnim.defaultDialog) {
          gameObject.transform.localPosition = new Vector3(posX, posY, -zOffset - 4f - z * 0.0001f);
        } else {
          gameObject.transform.localPosition = new Vector3(posX, posY, -zOffset - 0.01f - z * 0.0001f);
        }
      }
    }

    /// <summary>
    /// SetActive also hides or shows the child GameObjects beneath this one.
    /// </summary>
    public virtual void setVisible(bool visible) {
      if (gameObject != null) {
        gameObject.SetActive(visible);
      }
    }

    public virtual void setEnabled(bool enabled) {
      this.enabled = enabled;
    }

    public virtual void setFocusable(bool focusable) {
      this.focusable = focusable;
    }

    public virtual void setClickable(bool clickable) {
      this.clickable = clickable;
    }

    public virtual void setTickDelay(bool tickDelay) {
      this.tickDelay = tickDelay;
    }

    /// <summary>
    /// Normalises before storing: -90 becomes 360 + (-90) = 270 and 450 becomes 90, while -360
    /// gives 360 because -360 % 360 is 0. Nothing is stored or applied without a GameObject, and
    /// the rotation is set in world space with the sign flipped.
    /// </summary>
    public virtual void setAngle(int angle) {
      if (gameObject != null) {
        bounds.angle = angle >= 0 ? angle % 360 : 360 + angle % 360;
        gameObject.transform.rotation = Quaternion.Euler(0f, 0f, -bounds.angle);
      }
    }

    public virtual void setScale(float scale) {
      setScale(scale, scale);
    }

    /// <summary>
    /// The factors are stored only when there is a GameObject; localScale is relative to the parent
    /// transform.
    /// </summary>
    public virtual void setScale(float scaleX, float scaleY) {
      if (gameObject != null) {
        this.scaleX = scaleX;
        this.scaleY = scaleY;

        gameObject.transform.localScale = new Vector3(scaleX, scaleY, 1f);

        // Reapplies each child's own stored factors, which recurses through that child's children
        // in turn.
        if (child != null) {
          AnimObject bob = child;
          do {
            bob.setScale(bob.scaleX, bob.scaleY);
            bob = bob.next;
          } while (bob != child);
        }
      }
    }

    /// <summary>
    /// Values outside 0..1 are ignored rather than clamped, so 1.5 leaves the alpha as it was; only
    /// alpha changes.
    /// </summary>
    public virtual void setOpacity(float opacity) {
      if (gameObject != null && opacity >= 0f && opacity <= 1f) {
        MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();
        if (meshRenderer != null && meshRenderer.material != null) {
          Color color = meshRenderer.material.color;
          meshRenderer.material.color = new Color(color.r, color.g, color.b, opacity);
        }
      }
    }

    /// <summary>
    /// The passed color's alpha is ignored, so the current opacity is kept.
    /// </summary>
    public virtual void setTintColor(Color color) {
      if (gameObject != null) {
        MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();
        if (meshRenderer != null && meshRenderer.material != null) {
          Color oldColor = meshRenderer.material.color;
          meshRenderer.material.color = new Color(color.r, color.g, color.b, oldColor.a);
        }
      }
    }

    public virtual void setZOffset(float zOffset) {
      this.zOffset = zOffset;
      updateLocalPosition();
    }

    /// <summary>
    /// Gives the renderer a fresh material from the given shader, or DEFAULT_SHADER when null, with
    /// its texture and premultiplied-alpha transparency: source blend One with destination
    /// OneMinusSrcAlpha expects color already multiplied by alpha, depth writes are off, and queue
    /// 3000 is the transparent queue.
    /// </summary>
    protected void updateMaterial(Shader shader, MeshRenderer meshRenderer, Texture texture) {
      // The old material is kept so it can be destroyed afterwards, since a material made at
      // runtime is not released automatically when replaced.
      Material oldMat = meshRenderer.material;
      meshRenderer.material = new Material(shader ?? DEFAULT_SHADER);
      meshRenderer.material.mainTexture = texture;
      meshRenderer.material.SetOverrideTag("RenderType", "Transparent");
      meshRenderer.material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
      meshRenderer.material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
      meshRenderer.material.SetInt("_ZWrite", 0);
      meshRenderer.material.DisableKeyword("_ALPHATEST_ON");
      meshRenderer.material.DisableKeyword("_ALPHABLEND_ON");
      meshRenderer.material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
      meshRenderer.material.renderQueue = 3000;
      if (oldMat != null) {
        UnityEngine.Object.Destroy(oldMat);
      }
    }

    /// <summary>
    /// -1 appends the node as the last child.
    /// </summary>
    public void addChild(AnimObject node) {
      addChild(node, -1);
    }

    /// <summary>
    /// With no children the index is ignored. Index 0 inserts before the first child and makes the
    /// node first; a negative index inserts at the same ring spot but keeps the old first child, so
    /// the node ends up last. A positive index walks that many steps and inserts before the node
    /// reached: with A, B, C, index 1 gives A, node, B, C, and any index that wraps appends. The
    /// node's old links are overwritten without unlinking, so it should already be detached.
    /// </summary>
    public void addChild(AnimObject node, int index) {
      if (child == null) {
        node.gameObject.transform.parent = gameObject.transform;
        node.parent = this;
        node.next = node;
        node.prev = node;
        child = node;
        node.updateLocalPosition();
      } else {
        if (index <= 0) {
          node.gameObject.transform.parent = gameObject.transform;
          node.parent = this;
          node.next = child;
          node.prev = child.prev;
          child.prev.next = node;
          child.prev = node;
          if (index == 0) {
            child = node;
          }
          // Every sibling is repositioned because z depends on ring order, which the insertion
          // just shifted.
          updateChildPositions();
        } else {
          AnimObject bob = child;
          for (int i = 0; i < index; i++) {
            if ((bob = bob.next) == child) {
              node.gameObject.transform.parent = gameObject.transform;
              node.parent = this;
              node.next = child;
              node.prev = child.prev;
              child.prev.next = node;
              child.prev = node;
              updateChildPositions();
              return;
            }
          }
          node.gameObject.transform.parent = gameObject.transform;
          node.parent = this;
          node.next = bob;
          node.prev = bob.prev;
          bob.prev.next = node;
          bob.prev = node;
          updateChildPositions();
        }
      }
    }

    /// <summary>
    /// Does not check that node is a child of this; a node with null links, as after destroy, is
    /// skipped. Focus is released only when the node itself holds it. The node keeps its own
    /// parent, next and prev values, and its GameObject's active state is left unchanged.
    /// </summary>
    public void removeChild(AnimObject node) {
      if (node != null && node.next != null && node.prev != null) {
        if (gfx.getFocusOwner() == node) {
          gfx.requestFocus(null);
        }

        node.gameObject.transform.parent = null;
        // A node linked to itself is taken as the only child, so the parent ends up with none.
        if (node.next == node && node.prev == node) {
          child = null;
        } else {
          if (child == node) {
            child = node.next;
          }
          node.prev.next = node.next;
          node.next.prev = node.prev;
          updateChildPositions();
        }
      }
    }

    /// <summary>
    /// Null when no child has that name; removeChild ignores null.
    /// </summary>
    public AnimObject removeChild(string name) {
      AnimObject node = findChild(name);
      removeChild(node);
      return node;
    }

    public AnimObject removeChild(int index) {
      AnimObject node = getChild(index);
      removeChild(node);
      return node;
    }

    public AnimObject removeFirstChild() {
      return removeChild(0);
    }

    /// <summary>
    /// With no children this asks for index -1, and getChild returns null because there is no first
    /// child.
    /// </summary>
    public AnimObject removeLastChild() {
      return removeChild(countChildren() - 1);
    }

    /// <summary>
    /// Searches direct children only and returns the first match in ring order; string.CompareTo is
    /// culture-sensitive, so equality follows the current culture rather than an ordinal match.
    /// </summary>
    public AnimObject findChild(string name) {
      if (child != null) {
        AnimObject bob = child;
        do {
          if (bob.getName().CompareTo(name) == 0) {
            return bob;
          }
          bob = bob.next;
        } while (bob != child);
      }
      return null;
    }

    /// <summary>
    /// This object itself is never counted as its own child.
    /// </summary>
    public bool isChild(AnimObject anim, bool recursive = false) {
      if (child != null) {
        // Iterative pre-order walk: break_point is the first node of the ring being walked, so
        // reaching it again means that ring is done. Before descending, the ring's break point and
        // the sibling to resume at are pushed, and popped together once the child ring is
        // finished; a last sibling with children descends without pushing, since nothing in its
        // ring remains.
        if (recursive) {
          List<AnimObject> stack = new List<AnimObject>();
          AnimObject bob = child, break_point = bob;
          while (bob != null) {
            if (bob == anim) {
              return true;
            }
            if (bob.getNext() != break_point) {
              if (bob.getChild() != null) {
                // Pushed on the front in this order so that stack[0] is the break point and
                // stack[1] the resume node when popped below.
                stack.Insert(0, bob.getNext());
                stack.Insert(0, break_point);
                bob = bob.getChild();
                break_point = bob;
              } else {
                bob = bob.getNext();
              }
            } else if (bob.getChild() != null) {
              bob = bob.getChild();
              break_point = bob;
            } else if (stack.Count > 0) {
              break_point = stack[0];
              stack.RemoveAt(0);
              bob = stack[0];
              stack.RemoveAt(0);
            } else {
              break;
            }
          }
        } else {
          AnimObject bob = child;
          do {
            if (bob == anim) {
              return true;
            }
            bob = bob.next;
          } while (bob != child);
        }
      }
      return false;
    }

    /// <summary>
    /// Same walk as isChild, collecting each node: for this with children A (holding A1, A2) and B,
    /// the recursive list is A, A1, A2, B, and the plain list is A, B.
    /// </summary>
    public List<AnimObject> listChildren(bool recursive = false) {
      List<AnimObject> list = new List<AnimObject>();

      if (child != null) {
        if (recursive) {
          List<AnimObject> stackList = new List<AnimObject>();
          AnimObject bob = child, break_point = bob;
          while (bob != null) {
            list.Add(bob);
            if (bob.getNext() != break_point) {
              if (bob.getChild() != null) {
                stackList.Insert(0, bob.getNext());
                stackList.Insert(0, break_point);
                bob = bob.getChild();
                break_point = bob;
              } else {
                bob = bob.getNext();
              }
            } else if (bob.getChild() != null) {
              bob = bob.getChild();
              break_point = bob;
            } else if (stackList.Count > 0) {
              break_point = stackList[0];
              stackList.RemoveAt(0);
              bob = stackList[0];
              stackList.RemoveAt(0);
            } else {
              break;
            }
          }
        } else {
          AnimObject bob = child;
          do {
            list.Add(bob);
            bob = bob.next;
          } while (bob != child);
        }
      }

      return list;
    }

    public int countChildren() {
      if (child != null) {
        AnimObject bob = child;
        int count = 0;
        do {
          count++;
          bob = bob.next;
        } while (bob != child);
        return count;
      }
      return 0;
    }

    /// <summary>
    /// Includes this object; a root counts as 1.
    /// </summary>
    public int countSiblings() {
      if (parent != null) {
        return parent.countChildren();
      }
      return 1;
    }

    /// <summary>
    /// Depth including this object, so a root gives 1 and its child 2.
    /// </summary>
    public int countParents() {
      AnimObject bob = this;
      int count = 0;
      do {
        count++;
        bob = bob.parent;
      } while (bob != null);
      return count;
    }

    /// <summary>
    /// Moves this object to the end of its parent's ring so it gets the largest sibling index and
    /// the lowest z. As the first child only the parent's child pointer moves on, since the ring
    /// already puts it after the last: A, B, C becomes B, C, A. Otherwise it is unlinked and
    /// reinserted between the last and first child, so moving B gives A, C, B. Siblings are
    /// repositioned even when it was already last.
    /// </summary>
    public void moveTopMost() {
      if (parent != null) {
        AnimObject top = parent.getLastChild();
        if (top != this) {
          if (this == parent.child) {
            parent.child = next;
          } else {
            this.next.prev = this.prev;
            this.prev.next = this.next;
            this.next = parent.child;
            this.next.prev = this;
            this.prev = top;
            top.next = this;
          }
        }
        parent.updateChildPositions();
      }
    }

    private void updateChildPositions() {
      if (child != null) {
        AnimObject bob = child;
        do {
          bob.updateLocalPosition();
          bob = bob.next;
        } while (bob != child);
      }
    }

    /// <summary>
    /// Null and an entry already in the list by Equals are ignored; the same rules hold for both
    /// listener lists.
    /// </summary>
    public void addMutator(Mutator mutator) {
      if (mutator != null && !mutators.Contains(mutator)) {
        mutators.Add(mutator);
      }
    }

    public void removeMutator(Mutator mutator) {
      if (mutator != null) {
        mutators.Remove(mutator);
      }
    }

    public void clearMutators() {
      mutators.Clear();
    }

    public Mutator getMutator(int index) {
      return index >= 0 && index < mutators.Count ? mutators[index] : null;
    }

    public int getMutatorCount() {
      return mutators.Count;
    }

    public void addAnimListener(AnimListener listener) {
      if (listener != null && !animListeners.Contains(listener)) {
        animListeners.Add(listener);
      }
    }

    public void removeAnimListener(AnimListener listener) {
      if (listener != null) {
        animListeners.Remove(listener);
      }
    }

    public void clearAnimListeners() {
      animListeners.Clear();
    }

    /// <summary>
    /// Unlike the input dispatchers, this loops over the live list with the count taken before the
    /// loop, so the list must not shrink while listeners run.
    /// </summary>
    public void processAnimEvent(int id, Mutator mutator) {
      AnimEvent e = new AnimEvent(id, this, mutator);
      int count = animListeners.Count;
      for (int i = 0; i < count; i++) {
        animListeners[i].handleAnimEvent(e);
      }

      Debugger.flood(e.ToString());
    }

    public void addInputListener(InputListener listener) {
      if (listener != null && !inputListeners.Contains(listener)) {
        inputListeners.Add(listener);
      }
    }

    public void removeInputListener(InputListener listener) {
      if (listener != null) {
        inputListeners.Remove(listener);
      }
    }

    public void clearInputListeners() {
      inputListeners.Clear();
    }

    /// <summary>
    /// The listener count is read once, so listeners added during dispatch are not called for this
    /// event. A listener removed during dispatch is still called for this event.
    /// </summary>
    public void processInputEvent(int id) {
      InputEvent e = new InputEvent(id, this);
      InputListener[] listeners = inputListeners.ToArray();
      int count = listeners.Length;
      for (int i = 0; i < count; i++) {
        listeners[i].handleInputEvent(e);
      }

      Debugger.flood(e.ToString());
    }

    public void processInputEvent(int id, string text) {
      InputEvent e = new InputEvent(id, this, text);
      InputListener[] listeners = inputListeners.ToArray();
      int count = listeners.Length;
      for (int i = 0; i < count; i++) {
        listeners[i].handleInputEvent(e);
      }

      Debugger.flood(e.ToString());

      // An ACTION_EVENT plays a sound unless a listener muted it. Focus-traversal texts choose the
      // check or focus sound, matching the FOCUS_TRAVERSE_ constants above, and anything else
      // plays this element's clickSound.
      if (id == InputEvent.ACTION_EVENT && !e.isSoundMuted()) {
        string eventText = e.getText();
        if (eventText != null && eventText.StartsWith("FOCUS_TRAVERSE_")) {
          // FOCUS_TRAVERSE_CHECK takes the check sound, while FORWARD, BACKWARD and ESCAPE take
          // the focus sound. The sound plays only after every listener has seen the event, which
          // is what lets one of them mute it.
          if (eventText.EndsWith("CHECK")) {
            gfx.playSound(CHECK_SOUND, 0);
          } else {
            gfx.playSound(FOCUS_SOUND, 0);
          }
        } else {
          // clickSound starts as CLICK_SOUND and is protected, so an element can swap in its own
          // click sound.
          gfx.playSound(clickSound, 0);
        }
      }
    }


    /// <summary>
    /// Key events get no coordinate change and no sound.
    /// </summary>
    public void processInputEvent(int id, InputKey key) {
      InputEvent e = new InputEvent(id, this, key);
      InputListener[] listeners = inputListeners.ToArray();
      int count = listeners.Length;
      for (int i = 0; i < count; i++) {
        listeners[i].handleInputEvent(e);
      }

      Debugger.flood(e.ToString());
    }

    /// <summary>
    /// Coordinates arrive in screen pixels and are made relative to this element's top-left corner,
    /// except when local is set or the id is GAMEPAD_INPUT.
    /// </summary>
    public void processInputEvent(int id, int button, int x, int y, bool local = false) {
      // For an element whose top-left is at 100,50 on screen, a press at 130,70 reaches listeners
      // as 30,20; getScreenX and getScreenY walk every ancestor on each call.
      if (!local && id != InputEvent.GAMEPAD_INPUT) {
        x -= getScreenX();
        y -= getScreenY();
      }

      InputEvent e = new InputEvent(id, this, button, x, y);
      InputListener[] listeners = inputListeners.ToArray();
      int count = listeners.Length;
      for (int i = 0; i < count; i++) {
        listeners[i].handleInputEvent(e);
      }

      Debugger.flood(e.ToString());
    }

    /// <summary>
    /// Does nothing in the base class; subclasses may override it.
    /// </summary>
    public virtual void update() {
    }

    /// <summary>
    /// Loads asset + "0" up to asset + (count - 1), so count 3 loads the base path with 0, 1 and 2
    /// appended; a missing entry stays null, count 0 gives an empty array, and a negative count
    /// makes the array allocation throw.
    /// </summary>
    protected static Texture2D[] loadTextures(string asset, int count) {
      Texture2D[] textures = new Texture2D[count];
      for (int i = 0; i < count; i++) {
        textures[i] = (Texture2D)Resources.Load(asset + i);
      }
      return textures;
    }
  }
}
