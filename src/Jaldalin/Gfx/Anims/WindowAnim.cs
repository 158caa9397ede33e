/*
 * Draws a resizable window as a nine-slice mesh. The texture is cut into a three-by-three grid:
 * corners keep one third of the texture's pixel size, while edges and centre stretch to fill the
 * bounds. The constructor and setSize clamp the size, set the bounds and rebuild the mesh. The
 * collider holds the mesh only while the window is focusable or clickable. A left press inside a
 * focusable window starts a drag that moves it until the button is released.
 */
using System;
using UnityEngine;

namespace Jaldalin.Gfx.Anims
{
	public class WindowAnim : AnimObject , InputListener
	{
	    /// <summary>
	    /// Mouse position of the last accepted left press; move deltas are measured from it.
	    /// </summary>
	    int mpx;
	    int mpy;
	    protected Texture2D texture;
	    protected MeshFilter meshFilter;
	    protected MeshRenderer meshRenderer;
	    protected MeshCollider meshCollider;

	    public WindowAnim(String name,
		               String file,
		               int x, int y, int w, int h,
		               AnimObject.Align align = Align.Center) :
		base(name)
	    {
	        // A null file falls back to DEFAULT_WINDOW. The size clamps below read this texture,
	        // so it must load.
	        texture = (file != null) ? (Texture2D)Resources.Load(file) : 
				(Texture2D)Resources.Load(DEFAULT_WINDOW);
			// Each corner takes one third of the texture, so anything smaller than two thirds
			// would make opposite corners overlap. For example, with a 96-pixel-wide texture the
			// corners are 32 pixels and the minimum width is 64.
			if (w < 2*texture.width/3) {
				w = 2*texture.width/3;
			}
			if (h < 2*texture.height/3) {
				h = 2*texture.height/3;
			}
			// Bounds must be set before updateMesh, which reads bounds.w and bounds.h.
			setBounds(x, y, w, h, align);

			// Create the MeshFilter, MeshRenderer and MeshCollider components.
			meshFilter = gameObject.AddComponent<MeshFilter>();
			meshRenderer = gameObject.AddComponent<MeshRenderer>();
			meshCollider = gameObject.AddComponent<MeshCollider>();

			// Create the material component with the window texture.
			meshRenderer.material = new Material(DEFAULT_SHADER);
			// Each window owns its own Material, and destroy releases it.
			meshRenderer.material.mainTexture = texture;

			// Setup the mesh object.
			updateMesh();

			// Add the object as an InputListener.
			addInputListener(this);
        }
		
		/// <summary>
		/// The collider's mesh reference is cleared first. The material and the generated mesh are
		/// destroyed explicitly before the components, and the base object is destroyed last.
		/// </summary>
		public override void destroy()
		{
			// Destroy components.
			meshCollider.sharedMesh = null;
			GameObject.Destroy(meshRenderer.material);
			GameObject.Destroy(meshFilter.sharedMesh);
			GameObject.Destroy(meshCollider);
			GameObject.Destroy(meshRenderer);
			GameObject.Destroy(meshFilter);
			base.destroy();
		}

		/**
		 * Sets the input focus capability attribute.
		 * @param focusable the (new) focusable attribute.
		 */
		public override void setFocusable(bool focusable)
		{
			this.focusable = focusable;
			if (focusable) {
				// The collider is cleared only when neither focusable nor clickable is set. Either
				// flag alone keeps the window hit-testable.
				meshCollider.sharedMesh = meshFilter.mesh;
			} else if (!clickable) {
				meshCollider.sharedMesh = null;
			}
		}

		/**
		 * Sets the input clickable capability attribute.
		 * @param clickable the (new) clickable attribute.
		 */
		public override void setClickable(bool clickable)
		{
			this.clickable = clickable;
			if (clickable) {
				// Mirrors setFocusable: the collider is kept while either flag is true.
				meshCollider.sharedMesh = meshFilter.mesh;
			} else if (!focusable) {
				meshCollider.sharedMesh = null;
			}
		}

		/**
		 * Sets the object size to a new value.
		 * @param w new width.
		 * @param h new height.
		 */
		public void setSize(int w, int h)
		{
			// Applies the same two-thirds minimum as the constructor, then rebuilds the mesh for
			// the new size.
			if (w < 2*texture.width/3) {
				w = 2*texture.width/3;
			}
			if (h < 2*texture.height/3) {
				h = 2*texture.height/3;
			}
			setBounds(bounds.x, bounds.y, w, h, bounds.align);
			updateMesh();
		}

		private void updateMesh()
		{
			float w = gfx.getUnits(bounds.w);
			float h = gfx.getUnits(bounds.h);
			// d and e are the fixed corner width and height in units. Only the middle strips
			// stretch with w and h.
			float d = gfx.getUnits(texture.width/3);
			float e = gfx.getUnits(texture.height/3);

			// Create a mesh for the window object.
			Modeller m = new Modeller(new Vector3(w/2, h/2, 0));
			// Nine rectangles run top row to bottom row, each mapped to its third of the UVs. For
			// example, with a 300x200 window and a 96x96 texture, the top middle strip spans x
			// from 32 to 268 and samples u from 1/3 to 2/3.
			m.addRectangle(new Vector3(0, h, 0), new Vector3(d, h, 0),
					new Vector3(0, h-e, 0), new Vector3(d, h-e, 0),
					new Vector2(0,1), new Vector2(0.333333f,1),
					new Vector2(0, 0.666666f), new Vector2(0.333333f, 0.666666f));
			m.addRectangle(new Vector3(d, h, 0), new Vector3(w-d, h, 0),
					new Vector3(d, h-e, 0), new Vector3(w-d, h-e, 0),
					new Vector2(0.333333f, 1), new Vector2(0.666666f,1),
					new Vector2(0.333333f, 0.666666f), new Vector2(0.666666f,0.666666f));
			m.addRectangle(new Vector3(w-d, h, 0), new Vector3(w, h, 0),
					new Vector3(w-d, h-e, 0), new Vector3(w, h-e, 0),
					new Vector2(0.666666f,1), new Vector2(1,1),
					new Vector2(0.666666f, 0.666666f), new Vector2(1, 0.666666f));
			m.addRectangle(new Vector3(0, h-e, 0), new Vector3(d, h-e, 0),
					new Vector3(0, e, 0), new Vector3(d, e, 0),
					new Vector2(0,0.666666f), new Vector2(0.333333f,0.666666f),
					new Vector2(0, 0.333333f), new Vector2(0.333333f, 0.333333f));
			m.addRectangle(new Vector3(d, h-e, 0), new Vector3(w-d, h-e, 0),
					new Vector3(d, e, 0), new Vector3(w-d, e, 0),
					new Vector2(0.333333f,0.666666f), new Vector2(0.666666f,0.666666f),
					new Vector2(0.333333f, 0.333333f), new Vector2(0.666666f, 0.333333f));
			m.addRectangle(new Vector3(w-d, h-e, 0), new Vector3(w, h-e, 0),
					new Vector3(w-d, e, 0), new Vector3(w, e, 0),
					new Vector2(0.666666f,0.666666f), new Vector2(1,0.666666f),
					new Vector2(0.666666f, 0.333333f), new Vector2(1, 0.333333f));  
			m.addRectangle(new Vector3(0, e, 0), new Vector3(d, e, 0),
					new Vector3(0, 0, 0), new Vector3(d, 0, 0),
					new Vector2(0,0.333333f), new Vector2(0.333333f,0.333333f),
					new Vector2(0, 0), new Vector2(0.333333f, 0));
			m.addRectangle(new Vector3(d, e, 0), new Vector3(w-d, e, 0),
					new Vector3(d, 0, 0), new Vector3(w-d, 0, 0),
					new Vector2(0.333333f,0.333333f), new Vector2(0.666666f,0.333333f),
					new Vector2(0.333333f, 0), new Vector2(0.666666f,0));
			m.addRectangle(new Vector3(w-d, e, 0), new Vector3(w, e, 0),
					new Vector3(w-d, 0, 0), new Vector3(w, 0, 0),
					new Vector2(0.666666f,0.333333f), new Vector2(1, 0.333333f),
					new Vector2(0.666666f, 0), new Vector2(1, 0));
			// The previous mesh is kept so it can be destroyed after the filter and collider
			// switch to the new one. Otherwise every resize would leave a mesh behind.
			Mesh oldMesh = meshFilter.sharedMesh;
			meshFilter.mesh = m.createMesh("WindowAnim", Axis.Y);
			if (clickable || focusable) {
				meshCollider.sharedMesh = meshFilter.mesh;
			} else {
				meshCollider.sharedMesh = null;
			}
			if (oldMesh != null) {
				GameObject.Destroy(oldMesh);
			}
		}

		public virtual void handleInputEvent(InputEvent e)
	    {
			switch (e.getID()) {
			case InputEvent.MOUSE_PRESSED:
				// Test the button.
				if ((e.getButton() == InputEvent.LEFT_BUTTON) &&
				    focusable && bounds.isInside(e.getX(), e.getY())) {
					// A drag starts only for a left press inside bounds on a focusable window;
					// moveTopMost also brings the window to the front.
					mousePressed = true;
					mpx = e.getX();
					mpy = e.getY();
					moveTopMost();
				}
				break;
			case InputEvent.MOUSE_RELEASED:
				// Test the button.
				if (e.getButton() == InputEvent.LEFT_BUTTON) {
					// Any left release ends the drag, wherever it happens.
					mousePressed = false;
				}
				break;
			case InputEvent.MOUSE_MOVED:
				if (focusable && mousePressed) {
					// The offset is taken from the stored press point and added to the current
					// bounds position.
					int dx = e.getX()-mpx;
					int dy = e.getY()-mpy;
					setPosition(bounds.x+dx, bounds.y+dy);
				}
				break;
			}
		}
	}
}
