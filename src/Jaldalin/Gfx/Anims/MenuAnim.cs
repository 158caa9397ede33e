/*
 * A popup menu window with one MenuItemAnim per titled entry and a separator image per entry whose
 * title is null, stacked downward from the top margin. Its width comes from the widest title plus
 * paddings and its height from item and separator heights plus margins, each raised to a minimum.
 * An item releasing a click raises ACTION_EVENT with its action. The menu listens to every item,
 * re-raises the action as its own and hides. When focus leaves an item or the menu for anything
 * other than a menu item, the menu hides.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Jaldalin.Gfx.Anims
{
	public class MenuAnim : WindowAnim, InputListener
	{
		public static MenuAnim defaultMenu;
		
		public static int MARGIN = 6;
		
		public static int MIN_WIDTH = 72;
		
		public static int MIN_HEIGHT = 48;
		
		public static int TEXT_OFFSET = 12;
		
		public static int MENU_ITEM_HEIGHT = 36;
		
		public static int SEPARATOR_HEIGHT = 8;
		
		private Font font;

		private int fontSize;

		private Texture2D separator;
		
		public MenuAnim(List<MenuItem> menuItems, String file, AnimObject.Align align = AnimObject.Align.Center): this(menuItems, file, null, 26, align)
		{
		}
		
		/// <summary>
		/// The size is computed by the static helpers, because the base constructor needs it before
		/// the items exist. Each titled entry adds MENU_ITEM_HEIGHT and each separator adds
		/// SEPARATOR_HEIGHT to the running y, matching getHeight.
		/// </summary>
		public MenuAnim(List<MenuItem> menuItems, String file, Font font = null, int fontSize = 26, AnimObject.Align align = AnimObject.Align.Center): base("MenuAnim", DEFAULT_WINDOW, 0, 0, getWidth(menuItems, font, fontSize), getHeight(menuItems), align)
		{
			Texture2D sepTexture = (Texture2D)UnityEngine.Resources.Load(DEFAULT_SEPARATOR);
			separator = Texturer.expandTexture(sepTexture, bounds.w, 0);
			int itemw = bounds.w - 2 * MARGIN;
			int itemy = MARGIN;
			if (menuItems != null) {
				for (int i = 0; i < menuItems.Count; i++) {
					if (menuItems[i].title != null) {
						MenuItemAnim menuItemAnim = new MenuItemAnim("MenuItemAnim", file, MARGIN, itemy, itemw, font, fontSize, AnimObject.Align.TopLeft);
						menuItemAnim.setText(menuItems[i].title);
						menuItemAnim.setAction(menuItems[i].action);
						menuItemAnim.setEnabled(true);
						addChild(menuItemAnim);
						// The menu listens to each item so that item ACTION_EVENTs reach
						// handleInputEvent below.
						menuItemAnim.addInputListener(this);
						itemy += MENU_ITEM_HEIGHT;
					} else {
						addChild(new ImageAnim("ImageAnim", separator, 0, itemy, 1, 1, AnimObject.Align.TopLeft));
						itemy += SEPARATOR_HEIGHT;
					}
				}
			}
			removeInputListener(this);
		}
		
		/// <summary>
		/// Example: a widest title of 100 gives 100 + 24 + 12 = 136. An empty list gives 36, which
		/// is raised to MIN_WIDTH 72.
		/// </summary>
		private static int getWidth(List<MenuItem> menuItems, Font font, int fontSize)
		{
			int width = 0;
			if (menuItems != null) {
				for (int i = 0; i < menuItems.Count; i++) {
					int w = TextAnim.getTextWidth(menuItems[i].title, font ?? DEFAULT_SANS_FONT, fontSize);
					if (w > width) {
						width = w;
					}
				}
			}
			width += 2 * TEXT_OFFSET + 2 * MARGIN;
			if (width < MIN_WIDTH) {
				width = MIN_WIDTH;
			}
			return width;
		}
		
		/// <summary>
		/// Example: two items and one separator give 36 + 36 + 8 + 12 = 92. Anything under 48 is
		/// raised to MIN_HEIGHT.
		/// </summary>
		private static int getHeight(List<MenuItem> menuItems)
		{
			int height = 0;
			if (menuItems != null) {
				for (int i = 0; i < menuItems.Count; i++) {
					if (menuItems[i].title != null) {
						height += MENU_ITEM_HEIGHT;
					} else {
						height += SEPARATOR_HEIGHT;
					}
				}
			}
			height += 2 * MARGIN;
			if (height < MIN_HEIGHT) {
				height = MIN_HEIGHT;
			}
			return height;
		}

		public AnimObject getFocusTarget()
		{
			// Falls back to the menu itself when getChild() returns null.
			return getChild() ?? this;
		}
		
		public override void handleInputEvent(InputEvent e)
		{
			// An action from any other source, such as an item, is forwarded with its text and the
			// menu closes.
			if (e.getID() == InputEvent.ACTION_EVENT && e.getSource() != this) {
				processInputEvent(InputEvent.ACTION_EVENT, e.getText());
				setVisible(false);
				return;
			}
			if (e.getID() == InputEvent.FOCUS_LOST) {
				// Focus moving to another menu item keeps the menu open.
				if (!(gfx.getFocusRequester() is MenuItemAnim)) {
					setVisible(false);
				}
			}
		}
		
		/// <summary>
		/// Image indices 0, 1 and 2 show the idle, focused and pressed states, chosen in update.
		/// </summary>
		private class MenuItemAnim : ImageAnim, InputListener
		{
			private String action;
			
			private TextAnim textAnim;
			
			public MenuItemAnim(String name, String file, int x, int y, int w, AnimObject.Align align): this(name, file, x, y, w, null, 26, align)
			{
			}
			
			public MenuItemAnim(String name, String file, int x, int y, int w, Font font = null, int fontSize = 26, AnimObject.Align align = AnimObject.Align.Center): base(name, loadTexture(file, w), x, y, 1, 3, align)
			{
				textAnim = new TextAnim("TextAnim", TEXT_OFFSET, 0, null, font, fontSize, AnimObject.Align.Left);
				addChild(textAnim);
				addInputListener(this);
				setFocusable(true);
			}
			
			private static Texture2D loadTexture(String file, int w)
			{
				// Same as the field's loader, but with DEFAULT_MENU as the fallback texture.
				Texture2D texture = (file != null) ? (Texture2D)UnityEngine.Resources.Load(file) : (Texture2D)UnityEngine.Resources.Load(DEFAULT_MENU);
				if (w <= 0) {
					return texture;
				}
				return Texturer.expandTexture(texture, w, 0);
			}
			
			public String getAction()
			{
				return action;
			}
			
			public String getText()
			{
				return textAnim.getText();
			}
			
			public void setAction(String action)
			{
				this.action = action;
			}
			
			/// <summary>
			/// The text tint follows the enabled state.
			/// </summary>
			public override void setEnabled(bool enabled)
			{
				base.setEnabled(enabled);
				if (enabled) {
					textAnim.setTintColor(ENABLED_TEXT_COLOR);
				} else {
					textAnim.setTintColor(DISABLED_TEXT_COLOR);
				}
			}
			
			public void setText(String text)
			{
				textAnim.setText(text, 0);
			}
			
			public override void update()
			{
				// Pressed wins over focused, and a disabled item always shows index 0.
				// setImageIndex is called only when the index actually changes.
				if (isEnabled()) {
					if (mousePressed) {
						if (imageIndex != 2) {
							setImageIndex(2, 0);
						}
					} else if (focusGained) {
						if (imageIndex != 1) {
							setImageIndex(1, 0);
						}
					} else if (imageIndex != 0) {
						setImageIndex(0, 0);
					}
				} else if (imageIndex != 0) {
					setImageIndex(0, 0);
				}
			}
			
			public void handleInputEvent(InputEvent e)
			{
				switch (e.getID()) {
					case InputEvent.MOUSE_PRESSED:
						if (e.getButton() != InputEvent.LEFT_BUTTON || !bounds.isInside(e.getX(), e.getY())) {
							break;
						}
						mousePressed = true;
						break;
					case InputEvent.MOUSE_RELEASED:
						if (e.getButton() != InputEvent.LEFT_BUTTON) {
							break;
						}
						// The action fires only if the release happens inside an enabled item, so
						// releasing elsewhere cancels the click.
						if (isEnabled() && bounds.isInside(e.getX(), e.getY())) {
							processInputEvent(InputEvent.ACTION_EVENT, action);
						}
						mousePressed = false;
						break;
					case InputEvent.MOUSE_ENTERED:
						// Hovering moves focus to the item while its menu is visible, so mouse
						// hover and keyboard focus stay on the same item.
						if (!isEnabled() || getParent() == null || !getParent().isVisible()) {
							break;
						}
						gfx.requestFocus(this);
						break;
					case InputEvent.FOCUS_GAINED:
						focusGained = true;
						break;
					case InputEvent.FOCUS_LOST:
						focusGained = false;
						mousePressed = false;
						// Focus passing to another menu item keeps the menu open; anything else
						// hides the parent menu.
						if (!(gfx.getFocusRequester() is MenuItemAnim)) {
							getParent().setVisible(false);
						}
						break;
				}
			}
		}
	}
}
