using Jaldalin.XML;
using Jaldalin.Net;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Jaldalin.Gfx.Anims.DnD {

	//================
	// DragAndDropLayer
	//================
	// A DragAndDropLayer is a Layer extension which can be toggled on or off to
	// let its AnimObjects be dragged and dropped into one another.

	public class DragAndDropLayer : LayerAnim, InputListener {
		/// <summary>
		/// Holds the screen-sized collider built in the constructor; destroy() removes it before
		/// the base layer is torn down.
		/// </summary>
		protected MeshCollider meshCollider;
		/// <summary>
		/// Set by drag() and read by drop() and mouse moves, so a drop before any drag has null
		/// data.
		/// </summary>
		protected DragAndDropData data;

		//------------
		// constructor
		//------------
		public DragAndDropLayer(string name, int x, int y,
			AnimObject.Align align = AnimObject.Align.Center
		) :
		base(name, x, y, AnimObject.screenWidth, AnimObject.screenHeight, align)
		{
			// Add MeshCollider
			meshCollider = gameObject.AddComponent<MeshCollider>();
			// Bounds are in pixels; the collider mesh needs world units, so both sides are
			// converted first.
			float umW = AnimObject.gfx.getUnits(bounds.w);
			float umH = AnimObject.gfx.getUnits(bounds.h);
			// The pivot sits at the centre of the rectangle, so the mesh lines up with a layer
			// placed by its centre.
			Modeller modeller = new Modeller(new Vector3(umW / 2, umH / 2, 0f));
			modeller.addRectangle(new Vector3(0,umH,0),
				new Vector3(umW,umH,0), new Vector3(0,0,0), new Vector3(umW,0,0)
			);
			// The collider covers the whole screen so every pointer move reaches this layer while
			// a drag is active.
			meshCollider.sharedMesh = modeller.createMesh(
				"DragAndDropLayer", Axis.Y
			);

			// Add Listener to let the DragAndDropLayer track mouse inputs
			this.addInputListener(this);
			// Focusable must be true, since mouse moves only move the dragged object while
			// focusable is set.
			setFocusable(true);
		}

		//-------------
		// destructors
		//-------------
		public override void destroy() {
			// The collider was added by this class, so it is removed here and not left on the game
			// object.
			Object.Destroy(meshCollider);
			base.destroy();
		}

		//--------
		// methods
		//--------
		public void drag(DragAndDropSource source, AnimObject anim,
			int mdx, int mdy
		) {
			// A null source or object starts nothing, and any earlier drag data is kept.
			if(source != null && anim != null) {
				// Marks the button as held so mouse moves reposition the object before the release
				// arrives.
				mousePressed = true;
				// mdx and mdy are the grab offset, so the object keeps its place under the pointer
				// instead of snapping its corner to it.
				data = new DragAndDropData(source, anim, mdx, mdy);
				setVisible(true);
				// Focus is taken so the release and move events are sent to this layer rather than
				// to the widgets under it.
				AnimObject.gfx.requestFocus(this);
			}
		}

		public void drop(int x, int y) {
			// The layer is hidden first so it is never its own drop target and stops catching
			// input.
			setVisible(false);
			// Exactly one of finishDrag or cancelDrag is called on every drop, whether or not a
			// target is found.
			AnimObject target = getDropTarget(x, y);
			if(target is DragAndDropTarget) {
				// The target is stored before drop() so it and the source callbacks can see where
				// the object landed.
				data.target = (DragAndDropTarget)target;
				bool success = ((DragAndDropTarget)target).drop(data);
				if(success) data.source.finishDrag(data);
				else data.source.cancelDrag(data);
			}
			else data.source.cancelDrag(data);
		}

		// getDropTarget()
		// ---------------
		// Scans the rootlayer to find any possible DragAndDropTarget that has
		// been dropped onto.
		private AnimObject getDropTarget(int x, int y) {
			AnimObject root = AnimObject.gfx.getRoot();
			AnimObject target = null;
			if(root != null) {
				// Tree traversal DFS is used to locate the matching AnimObject
				List<AnimObject> stack = new List<AnimObject>();
				AnimObject anim = root;
				AnimObject parent = anim;
				do {
					int curX = anim.getScreenX();
					int curY = anim.getScreenY();
					int finX = curX + anim.getWidth();
					int finY = curY + anim.getHeight();
					// The right and bottom edges are exclusive, so a point on a shared edge
					// matches only one object.
					if(x >= curX && x < finX && y >= curY && y < finY &&
						anim is DragAndDropTarget
					) {
						// We check that anim is a child of the previously
						// found target. This is because UI follows the
						// painter's algorithm, and thus is always rendered in
						// sequence from the first to last node in a tree.
						if(target == null || anim.getParent() == target) {
							target = anim;
						}
					}

					// Determine where to traverse the tree
					// ------------------------------------
					if(anim.getNext() != parent) {
						// Siblings
						// --------
						// There are still siblings left to search through, so
						// we keep looping horizontally
						if(anim.getChild() != null && anim.isVisible()) {
							// Entries are pushed in pairs with the next sibling below the branch
							// start, so backtracking pops the parent first, then the object.
							stack.Insert(0, anim.getNext());
							stack.Insert(0, parent);
							anim = anim.getChild();
							parent = anim;
						}
						else {
							anim = anim.getNext();
						}
					}
					else {
						// Children
						// --------
						// Search vertically until we reach a leaf
						if(anim.getChild() != null && anim.isVisible()) {
							anim = anim.getChild();
							parent = anim;
						}
						else {
							// Backtracking
							// ------------
							// We could not start a new sub-branch, so we remove
							// the latest branch from the stack and continue our
							// loop from there.
							if(stack.Count <= 0) break;
							parent = stack[0];
							stack.RemoveAt(0);
							anim = stack[0];
							stack.RemoveAt(0);
						}
					}
				} while(anim != null);
			}
			return target;
		}

		public void handleInputEvent(InputEvent e) {
			switch(e.getID()) {
				case InputEvent.MOUSE_RELEASED:
					// Only a LEFT_BUTTON release ends the drag; other buttons leave it going.
					if(e.getButton() == InputEvent.LEFT_BUTTON) drop(e.getX(), e.getY());
					break;
				case InputEvent.MOUSE_MOVED:
					// Move events matter only while a drag is active; data.anim is positioned so
					// the grab offset stays under the pointer.
					if(focusable && mousePressed) data.anim.setPosition(
						e.getX()-data.mdx, e.getY()-data.mdy
					);
					break;
			}
		}
	}
}
