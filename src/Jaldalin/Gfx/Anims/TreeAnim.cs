using System;
using UnityEngine;
using Jaldalin.XML;

namespace Jaldalin.Gfx.Anims
{
	/**
	 * The TreeAnim is basically a 3D widget for the displaying of a tree structure.
	 */
	public class TreeAnim : WindowAnim , InputListener
	{
		/**
		 * The number of extra icons in the tree icons file.
		 */
		public const int EXTRA_ICONS = 24;

		/// <summary>
		/// Layout constants in pixels. The constructor sizes the window as
		/// TOP_MARGIN+BOTTOM_MARGIN+lines*ICON_SIZE, so 10 lines gives 12+12+320 = 344.
		/// </summary>
		public static int TOP_MARGIN = 12;
		public static int LEFT_MARGIN = 18;
		public static int TEXT_MARGIN = 8;
		public static int RIGHT_MARGIN = 12;
		public static int BOTTOM_MARGIN = 12;
		public static int BAR_MARGIN = 8;
		public static int BAR_WIDTH = 40;
		public static int ICON_SIZE = 32;
		public static int TEXT_OFFSET = 1;

		MultiRectAnim treeIcons;
		ScrollBarAnim scrollBar;
		ColorAnim[] colors;
		TextAnim[] lines;
		int maxTreeDepth;
		int selectedRow;
		XMLNode trigger;
		XMLTree tree;

		/**
		 * Creates a new TreeAnim with the specified name, file, location,
		 * width, max tree depth, number of displayed lines, and alignment.
		 * @param name name of the tree.
		 * @param file nominally, the file name of the tree bitmap image (can be null).
		 * @param x the x-coordinate of the tree.
		 * @param y the y-coordinate of the tree.
		 * @param w width of the tree.
		 * @param maxTreeDepth the maximum depth of nesting for the tree nodes.
		 * @param lines the number of displayed lines (nodes).
		 * @param align alignment of the tree.
		 */
 	    public TreeAnim(String name,
				 String file,
				 int x, int y, int w, int maxTreeDepth, int lines,
				 AnimObject.Align align) :
			base(name, (file == null) ? AnimObject.DEFAULT_TEXT_AREA : file, x, y, w,
				 TOP_MARGIN+BOTTOM_MARGIN+lines*ICON_SIZE, align)
	    {
			// maxTreeDepth is the number of icon columns per row. Icon indexes are computed as
			// row*maxTreeDepth+column, so a depth deeper than this value spills into the next
			// row's icons.
			this.maxTreeDepth = maxTreeDepth;

			// Create the tree icons.
			treeIcons = new MultiRectAnim("TreeIcons",
					AnimObject.DEFAULT_ICONS,
					LEFT_MARGIN,
				    TOP_MARGIN,
				    getIconRects(maxTreeDepth, lines),
				    8, 4,
					AnimObject.Align.TopLeft);
			// The icon grid is maxTreeDepth columns by lines rows, one ICON_SIZE cell each. It is
			// placed at LEFT_MARGIN, TOP_MARGIN.
			addChild(treeIcons);

			// Create a scroll bar.
			scrollBar = new ScrollBarAnim("ScrollBar", null,
					RIGHT_MARGIN,
					TOP_MARGIN,
					bounds.h-(TOP_MARGIN+BOTTOM_MARGIN),
					ScrollBarAnim.Axis.Vertical,
					AnimObject.Align.TopRight);
			scrollBar.addInputListener(this);
			scrollBar.setViewRange(lines);
			// The scroll bar stays hidden until setTree finds more expanded nodes than the view
			// range.
			scrollBar.setVisible(false);
			addChild(scrollBar);

			// Add the TreeAnim as an InputListener.
			addInputListener(this);
			setFocusable(true);
	    }

		/**
		 * Gets a list of AnimRects for locating the tree icons into
		 * the icons bitmap image.
		 */
		private static System.Collections.Generic.List<AnimRect> getIconRects(int cols, int rows)
		{
			System.Collections.Generic.List<AnimRect> rects = new System.Collections.Generic.List<AnimRect>();
			if (cols > 0 && rows > 0) {
				for (int row = 0; row < rows; row++) {
					for (int col = 0; col < cols; col++) {
						// The y offset (rows-row)*ICON_SIZE makes the first row sit at the largest
						// y. With 3 rows, row 0 is at 96 and row 2 is at 32.
						rects.Add(new AnimRect(col*ICON_SIZE,
							       (rows-row)*ICON_SIZE,
									ICON_SIZE, ICON_SIZE,
									AnimObject.Align.TopLeft));
					}
				}
			} else {
				// Zero or negative columns or rows still yield one cell, so the icon animation
				// always has at least one rect.
				rects.Add(new AnimRect(0,0, ICON_SIZE, ICON_SIZE,
							AnimObject.Align.TopLeft));
			}
			return rects;
		}

		/**
		 * Gets whole tree.
		 */
		public XMLTree getTree()
		{
			return tree;
		}

		/**
		 * Gets the XMLNode that caused the event.
		 * (Only set after an event.)
		 */
		public XMLNode getEventNode()
		{
			return trigger;
		}

		/**
		 * Gets the selected node in the tree.
		 */
		public XMLNode getSelectedNode()
		{
			System.Collections.Generic.List<XMLNode> selected = getSelectedNodes();
			// Returns null when nothing or more than one node is selected.
			if (selected.Count == 1) {
				return selected[0];
			}
			return null;
		}

		/**
		 * Gets the selected nodes in the tree in topologically sorted order.
		 * Optionally deselects them as well.
		 */
		public System.Collections.Generic.List<XMLNode> getSelectedNodes(bool deselect = false)
		{
			System.Collections.Generic.List<XMLNode> selected = new System.Collections.Generic.List<XMLNode>();
			if (tree != null) {
				XMLNode node = tree.getRoot();
				XMLNode head = node;
				// The stack holds pairs pushed as (head, next). Head is inserted last so it sits
				// at index 0, and it is popped first.
				System.Collections.Generic.List<XMLNode> backup = new System.Collections.Generic.List<XMLNode>();
				// Traverse the tree.
				while (node != null) {
					// Add selected to the list.
					if (node.getBooleanAttribute("selected")) {
						if (deselect) {
							node.setAttribute("selected", "false");
						}
						selected.Add(node);
					}
					// Setup the next node to visit.
					if (node.getNext() != head) {
						if (node.getChild() != null) {
							// Remember where to resume this level after the child ring is walked.
							backup.Insert(0, node.getNext());
							backup.Insert(0, head);
							node = node.getChild();
							head = node;
						} else {
							node = node.getNext();
						}
					} else if (node.getChild() != null) {
						node = node.getChild();
						head = node;
					} else {
						// No more nodes to process, quit.
						if (backup.Count <= 0) {
							break;
						}
						head = backup[0];
						backup.RemoveAt(0);
						// The restored node is the saved next sibling. If that sibling is the head
						// again, the following pass treats the level as done.
						node = backup[0];
						backup.RemoveAt(0);
					}
				}
			}
			return selected;
		}

		/**
		 * Return the index of the first displayed line.
		 */
		public int getFirstLine()
		{
			return scrollBar.getFirstLine();
		}

		/**
		 * Sets the enabled state. When disabled, the widget is not drawn, updated and
		 * doesn't receive any input events.
		 * @param enabled if true, the object is enabled, otherwise disabled.
		 */
		public override void setEnabled(bool enabled)
		{
			base.setEnabled(enabled);
			scrollBar.setEnabled(enabled);
		}

		/**
		 * Sets the tree to be drawn.
		 * @param tree (ownership passed)
		 */
		public void setTree(XMLTree tree)
		{
			// Replacing the tree tears down every line and highlight and rebuilds them.
			// toggleExpanded reuses this to relayout after a fold.
			this.tree = tree;

			// Destroy any existing children.
			if (colors != null) {
				for (int i = 0; i < colors.Length; i++) {
					removeChild(colors[i]);
					colors[i].destroy();
				}
				colors = null;
			}
			if (lines != null) {
				for (int i = 0; i < lines.Length; i++) {
					removeChild(lines[i]);
					lines[i].destroy();
				}
				lines = null;
			}
			// Unlinks the scroll bar from any focus ring it was chained into.
			scrollBar.setNext(scrollBar);
			scrollBar.setPrev(scrollBar);
			scrollBar.setVisible(false);

			// Do we have a tree to add?
			if (tree != null) {
				System.Collections.Generic.List<XMLNode> nodes = tree.getNodeList("expanded");
				if (nodes != null) {
					colors = new ColorAnim[nodes.Count];
					lines = new TextAnim[nodes.Count];
					for (int i = 0; i < nodes.Count; i++) {
						colors[i] = new ColorAnim("ColorAnim", AnimObject.SELECTED_TEXT_COLOR,
									AnimObject.Align.TopLeft);
						colors[i].setVisible(false);
						addChild(colors[i]);
						// Text is indented one icon past the node's depth so it clears the
						// connector and node icons.
						lines[i] = new TextAnim("TextAnim", LEFT_MARGIN+(nodes[i].getDepth()+1)*ICON_SIZE+TEXT_MARGIN, 0,
								nodes[i].getAttribute("name"),
								AnimObject.DEFAULT_SANS_FONT, 26,  AnimObject.Align.TopLeft);
						addChild(lines[i]);
						// The highlight is slightly wider and 5 pixels shorter than its text.
						colors[i].setSize(lines[i].getWidth()+TEXT_MARGIN, lines[i].getHeight()-5);
						colors[i].setPosition(LEFT_MARGIN+(nodes[i].getDepth()+1)*ICON_SIZE+5, 0);
					}
					if (lines.Length > scrollBar.getViewRange()) {
						scrollBar.setVisible(true);
						scrollBar.setLineCount(lines.Length);
						// Re-applying the current first line lets the scroll bar clamp it against
						// the new line count.
						scrollBar.setFirstLine(scrollBar.getFirstLine());
					} else {
						scrollBar.setFirstLine(0);
					}
					updateAnimations();
				}
			}

			// This event is raised after every rebuild, including one that clears the tree.
			processInputEvent(InputEvent.TREE_MODIFIED);
		}

		/**
		 * Sets the first displayed line.
		 */
		public void setFirstLine(int firstLine)
		{
			scrollBar.setFirstLine(firstLine);
			updateAnimations();
		}

		/**
		 * Updates the animations based on the tree.
		 */
		private void updateAnimations()
		{
			if (tree != null) {
				System.Collections.Generic.List<XMLNode> nodes = tree.getNodeList("expanded");
				if (nodes != null) {
					// Update the tree icons.
					treeIcons.setImageIndexes(0, false);
					int first = scrollBar.getFirstLine();
					int last = first+scrollBar.getViewRange();
					int index = first;
					int row = 0;
					while ((index < last) && (index < nodes.Count)) {
						int depth = nodes[index].getDepth();
						// Root is not displayed.
						String name = nodes[index].getName();
						// A node without a name is the root and gets no icons.
						if (name != null) {
							// Check the row is last in its sublevel.
							for (int i = 0; i < depth-1; i++) {
								XMLNode node = getParentAtDepth(nodes[index], i+1);
								if ((node != null) && (node.getBooleanAttribute("expanded"))) {
									if (getNextSibling(node) != null) {
										treeIcons.setImageIndex(row*maxTreeDepth+i, 1, false);
									}
								}
							}
							// The node's own connector goes in column depth-1, and its type icon
							// goes in column depth.
							int col = row*maxTreeDepth+depth-1;
							if (name.CompareTo("cabinet") == 0) {
								treeIcons.setImageIndex(row*maxTreeDepth, 8, false);
							} else if (name.CompareTo("folder") == 0) {
								if (nodes[index].getBooleanAttribute("expanded")) {
									// A node whose next is the parent's first child is the last
									// sibling, so it gets the end-connector variant.
									if (nodes[index].getNext() != nodes[index].getParent().getChild()) {
										treeIcons.setImageIndex(col++, 5, false);
									} else {
										treeIcons.setImageIndex(col++, 7, false);
									}
									treeIcons.setImageIndex(col, 10, false);
								} else {
									if (nodes[index].getNext() != nodes[index].getParent().getChild()) {
										treeIcons.setImageIndex(col++, 4, false);
									} else {
										treeIcons.setImageIndex(col++, 6, false);
									}
									treeIcons.setImageIndex(col, 9, false);
								}
							} else if (name.CompareTo("document") == 0) {
								if (nodes[index].getNext() != nodes[index].getParent().getChild()) {
									treeIcons.setImageIndex(col++, 2, false);
								} else {
									treeIcons.setImageIndex(col++, 3, false);
								}
								treeIcons.setImageIndex(col, 11, false);
							}
							int icon = nodes[index].getIntAttribute("icon");
							if ((icon >= 0) && (icon < TreeAnim.EXTRA_ICONS)) {
								// The icon attribute overrides the type icon with image 8+icon, so
								// it must be between 0 and EXTRA_ICONS-1.
								treeIcons.setImageIndex(col, 8+icon, false);
							}
						}
						index++;
						row++;
					}
					treeIcons.updateUVCoords();
				}

				// Update the lines.
				if (lines != null) {
					if (scrollBar.isVisible()) {
						int first = scrollBar.getFirstLine();
						int last = scrollBar.getLastLine();
						for (int i = 0; ((i < first) && (i < lines.Length)); i++) {
							colors[i].setVisible(false);
							lines[i].setVisible(false);
						}
						for (int i = first; ((i <= last) && (i < lines.Length)); i++) {
							// Row y is relative to the first visible line. Row 2 below first gives
							// 2*32+1 = 65.
							int y = (i > first) ? (i-first)*ICON_SIZE+TEXT_OFFSET : TEXT_OFFSET;
							if ((nodes[i] != null) && nodes[i].getBooleanAttribute("selected")) {
								// The highlight is drawn 3 pixels below the text here, but
								// updateSelections uses 4.
								colors[i].setY(TOP_MARGIN+y+3);
								colors[i].setVisible(true);
							} else {
								colors[i].setVisible(false);
							}
							lines[i].setY(TOP_MARGIN+y);
							lines[i].setVisible(true);
						}
						for (int i = last+1; i < lines.Length; i++) {
							colors[i].setVisible(false);
							lines[i].setVisible(false);
						}
					} else {
						scrollBar.setFirstLine(0);
						for (int i = 0; i < lines.Length; i++) {
							int y = (i > 0) ? i*ICON_SIZE+TEXT_OFFSET : TEXT_OFFSET;
							if ((nodes[i] != null) && nodes[i].getBooleanAttribute("selected")) {
								colors[i].setY(TOP_MARGIN+y+3);
								colors[i].setVisible(true);
							} else {
								colors[i].setVisible(false);
							}
							lines[i].setY(TOP_MARGIN+y);
							lines[i].setVisible(true);
						}
					}
				}
			}
		}

		/**
		 * Update the selections.
		 */
		private void updateSelections()
		{
			// This assumes setTree has already built lines and colors for the current tree, in the
			// same order as the expanded list.
			System.Collections.Generic.List<XMLNode> nodes = tree.getNodeList("expanded");

			// Update the lines.
			if (scrollBar.isVisible()) {
				int first = scrollBar.getFirstLine();
				int last = scrollBar.getLastLine();
				for (int i = 0; ((i < first) && (i < lines.Length)); i++) {
					colors[i].setVisible(false);
				}
				for (int i = first; ((i <= last) && (i < lines.Length)); i++) {
					int y = (i > first) ? (i-first)*ICON_SIZE+TEXT_OFFSET : TEXT_OFFSET;
					if ((nodes[i] != null) && nodes[i].getBooleanAttribute("selected")) {
						colors[i].setY(TOP_MARGIN+y+4);
						colors[i].setVisible(true);
					} else {
						colors[i].setVisible(false);
					}
				}
				for (int i = last+1; i < lines.Length; i++) {
					colors[i].setVisible(false);
				}
			} else {
				for (int i = 0; i < lines.Length; i++) {
					int y = (i > 0) ? i*ICON_SIZE+TEXT_OFFSET : TEXT_OFFSET;
					if ((nodes[i] != null) && nodes[i].getBooleanAttribute("selected")) {
						colors[i].setY(TOP_MARGIN+y+4);
						colors[i].setVisible(true);
					} else {
						colors[i].setVisible(false);
					}
				}
			}
		}

		/**
		 * Handles input events.
		 * @param e the input event.
		 */
 	    public void handleInputEvent(InputEvent e)
 	    {
 			switch (e.getID()) {
 			case InputEvent.KEY_PRESSED:
				if (isEnabled()) {
					KeyCode key = e.getKey().keyCode;
					// Scroll keys go to the scroll bar only while it is shown.
					if (ScrollBarAnim.isScrollKey(key)) {
						if (scrollBar.isVisible()) {
			 				scrollBar.handleInputEvent(e);
			 			}
					} else if (key == KeyCode.Escape) {
		 				processInputEvent(InputEvent.ACTION_EVENT, AnimObject.FOCUS_TRAVERSE_ESCAPE);
					} else if (key == KeyCode.Tab) {
		 				if (AnimObject.gfx.shiftPressed()) {
			 				processInputEvent(InputEvent.ACTION_EVENT,
							      AnimObject.FOCUS_TRAVERSE_BACKWARD);
		 				} else {
			 				processInputEvent(InputEvent.ACTION_EVENT,
							      AnimObject.FOCUS_TRAVERSE_FORWARD);
		 				}
					} else if (AnimObject.gfx.getGamepadType() == GamepadType.Custom) {
						if (key == Gamepad.getKeyCode(Gamepad.B)) {
			 				processInputEvent(InputEvent.ACTION_EVENT,
								  AnimObject.FOCUS_TRAVERSE_ESCAPE);
						} else if (key == Gamepad.getKeyCode(Gamepad.LEFT_BUMPER)) {
			 				processInputEvent(InputEvent.ACTION_EVENT,
								  AnimObject.FOCUS_TRAVERSE_BACKWARD);
						} else if (key == Gamepad.getKeyCode(Gamepad.RIGHT_BUMPER)) {
			 				processInputEvent(InputEvent.ACTION_EVENT,
								  AnimObject.FOCUS_TRAVERSE_FORWARD);
						}
					}
				}
				break;
 			case InputEvent.MOUSE_PRESSED:
				if (e.getSource() == this) {
					int mx = e.getX();
				    int my = e.getY();
				    // These are integer cell coordinates. A click left of LEFT_MARGIN gives a
				    // negative or zero column depending on truncation toward zero.
				    int col = (mx-LEFT_MARGIN)/ICON_SIZE;
				    int row = (my-TOP_MARGIN)/ICON_SIZE;
				    // A click below the last visible row counts as no row.
				    if (row >= scrollBar.getViewRange()) {
						row = -1;
					}
				    if ((col >= 0) && (row >= 0) && (mx < getWidth())) {
					    int line = scrollBar.getFirstLine()+row;
						System.Collections.Generic.List<XMLNode> nodes = tree.getNodeList("expanded");
						if ((nodes != null) && (line < nodes.Count)) {
							trigger = nodes[line];
							if (e.getButton() == InputEvent.LEFT_BUTTON) {
								// Check the row is a folder an toggle if so.
								if (col == nodes[line].getDepth()-1) {
							    	toggleExpanded(nodes[line], true);
								} else if (col >= nodes[line].getDepth()) {
									// Toggle a node. Check if the user is doing a multiple
									// selection.
									if (AnimObject.gfx.ctrlPressed()) {
								    	toggleSelected(nodes[line], true);
								    	selectedRow = line;
									} else if (AnimObject.gfx.shiftPressed()) {
										// A shift range starts from the last row clicked without
										// shift, or from 0 if no row has been clicked.
										setAttributes("selected", false);
										toggleSelectionRange(selectedRow, line);
								    } else {
								    	setAttributes("selected", false);				
								    	toggleSelected(nodes[line], true);
								    	selectedRow = line;
								    }
								}
								// A double click also raises an action after the selection change.
								// Its position is converted to screen coordinates.
								if (AnimObject.gfx.clickCount() == 2) {
									processInputEvent(InputEvent.TREE_ACCESSED, 0, mx+getScreenX(),
											my+getScreenY(), true);
								}
							} else if (e.getButton() == InputEvent.RIGHT_BUTTON) {
								// Always select if not selected on a right click.
								// Needed for right drag-and-drop.
								if (!nodes[line].getBooleanAttribute("selected")) {
						    	    setAttributes("selected", false);				
						    	    toggleSelected(nodes[line], true);
						    	    selectedRow = line;
								}
								processInputEvent(InputEvent.MENU_TRIGGERED, 0, mx+getScreenX(),
										my+getScreenY(), true);
							}
						}
					}
				}
				// Wheel events are forwarded whatever the event source.
				if ((e.getButton() == InputEvent.WHEEL_UP) ||
					 (e.getButton() == InputEvent.WHEEL_DOWN)) {
					if (scrollBar.isVisible()) {
						scrollBar.handleInputEvent(e);
					}
				}
				break;
 			case InputEvent.GAMEPAD_INPUT:
				if ((e.getButton() == InputEvent.LEFT_STICK) ||
					 (e.getButton() == InputEvent.RIGHT_STICK)) {
					if (scrollBar.isVisible()) {
						scrollBar.handleInputEvent(e);
					}
				}
				break;
			case InputEvent.ARROW_PRESSED:
			case InputEvent.ARROW_HELD_DOWN:
				if (scrollBar.isVisible()) {
					scrollBar.handleInputEvent(e);
				}
				break;
			case InputEvent.BAR_SCROLLED:
				if (e.getSource() == scrollBar) {
					updateAnimations();
				}
				break;
			}
	    }

		/**
		 * Set the attributes of all tree nodes.
		 */
		private void setAttributes(String attr, bool value)
		{
			if (tree != null) {
				XMLNode node = tree.getRoot();
				XMLNode head = node;
				System.Collections.Generic.List<XMLNode> backup = new System.Collections.Generic.List<XMLNode>();
				// Traverse the tree.
				while (node != null) {
					// Check if exists and set.
					if (node.getAttribute(attr) != null) {
						node.setAttribute(attr, value ? "true" : "false");
					}
					// Setup the next node to visit.
					if (node.getNext() != head) {
						if (node.getChild() != null) {
							backup.Insert(0, node.getNext());
							backup.Insert(0, head);
							node = node.getChild();
							head = node;
						} else {
							node = node.getNext();
						}
					} else if (node.getChild() != null) {
						node = node.getChild();
						head = node;
					} else {
						// No more nodes to process, quit.
						if (backup.Count <= 0) {
							break;
						}
						head = backup[0];
						backup.RemoveAt(0);
						node = backup[0];
						backup.RemoveAt(0);
					}
				}
			}
		}

		/**
		 * Toggles the expanded attribute of a node.
		 */
		private void toggleExpanded(XMLNode node, bool update = false)
		{
			if ((node != null) && (node.getName().CompareTo("folder") == 0)) {
				if (node.getBooleanAttribute("expanded")) {
			  		node.setAttribute("expanded", "false");
				} else {
			   		node.setAttribute("expanded", "true");
				}
				// Update the animations.
				if (update) {
			  		setTree(tree);
				}
			}
		}

		/**
		 * Toggles the selected attribute of a node.
		 */
		private void toggleSelected(XMLNode node, bool update = false)
		{
			if (node != null) {
				if (node.getBooleanAttribute("selected")) {
			  		node.setAttribute("selected", "false");
				} else {
			   		node.setAttribute("selected", "true");
				}
				// Update the animations.
				if (update) {
			  		updateSelections();
				}
			}
		}

		/**
		 * Toggles the selected attribute of a range of nodes.
		 */
		private void toggleSelectionRange(int previous, int current)
		{
			// Update any intermediate rows in the tree.
			if (tree != null) {
				XMLNode node = tree.getRoot();
				XMLNode head = node;
				System.Collections.Generic.List<XMLNode> backup = new System.Collections.Generic.List<XMLNode>();
				int index = 0;
				// The index counts only visible nodes, root included, and descends into expanded
				// folders only. This keeps it matching the expanded list indexes.
				while (node != null) {
					// Both ends are inclusive. Equal previous and current toggle nothing.
					if (((previous < current) && ((index >= previous) && (index <= current))) ||
						 ((current < previous) && ((index >= current) && (index <= previous)))) {
						// Toggling rather than setting is paired with the caller clearing all
						// selections first.
						toggleSelected(node);
					}
					index++;
					// Setup the next node to visit.
					if (node.getNext() != head) {
						if ((node.getChild() != null) &&
						    node.getBooleanAttribute("expanded")) {
							backup.Insert(0, node.getNext());
							backup.Insert(0, head);
							node = node.getChild();
							head = node;
						} else {
							node = node.getNext();
						}
					} else if ((node.getChild() != null) &&
						       node.getBooleanAttribute("expanded")) {
						node = node.getChild();
						head = node;
					} else {
						// No more nodes to process, quit.
						if (backup.Count <= 0) {
							break;
						}
						head = backup[0];
						backup.RemoveAt(0);
						node = backup[0];
						backup.RemoveAt(0);
					}
				}
				updateSelections();
			}
		}

		/**
		 * Gets the parent of node at a specified depth.
		 */
		private XMLNode getParentAtDepth(XMLNode node, int depth)
		{
			if ((node != null) &&
			     (depth >= 0) && (depth < node.getDepth())) {
				XMLNode parent = node;
				// Walks up node.getDepth()-depth parents. Depth must be below the node's own
				// depth, otherwise null is returned.
				for (int i = node.getDepth(); i > depth; i--) {
					parent = parent.getParent();
				}
				return parent;
			}
			return null;
		}

		/**
		 * Gets the next sibling of a node.
		 */
		private XMLNode getNextSibling(XMLNode node)
		{
			if (node != null) {
				if (node.getParent() != null) {
			    	// A node whose next is the parent's first child has wrapped around, so it has
			    	// no next sibling.
			    	if (node.getNext() != node.getParent().getChild()) {
			     		return node.getNext();
			    	}
					return null;
				} else if (node.getNext() != node) {
			    	return node.getNext();
				}
			}
			return null;
		}
  	}
}
