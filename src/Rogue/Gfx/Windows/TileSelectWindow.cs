/*
 * Provides a pop-up palette of 24 tiles in eight columns and three rows, which scales in and out
 * and turns a left click on a tile into a paint mode passed to the parent DungeonEditor. show and
 * hide retarget the single scaler mutator, and handleAnimEvent hides the window once it has shrunk
 * to zero. setPaintMode keeps the selection frame over the chosen cell.
 */
using System.Collections.Generic;
using Jaldalin;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Rogue.Gfx.Screens;
using UnityEngine;

namespace Rogue.Gfx.Windows
{
	public class TileSelectWindow : ImageAnim, AnimListener, InputListener
	{
		
		/// <summary>
		/// The tileset image index for each grid cell, in row-major order, so cell = row * 8 +
		/// column.
		/// </summary>
		private static int[] IMAGES = {
			  10,  11, 207, 255, 160,   2,  62,  63,
			   3,   7,   8,  43,   9,  26,  66,  98,
			   4,   5,   6,  40,  41,  42,  64, 107
		};
		
		public TileSelectWindow() :
			base("TileSelectWindow",
				"rogue/images/interface/tileSelectWindow",
				0, 0,
				AnimObject.Align.TopLeft)
		{
			setClickable(true);
			setVisible(false);
			setZOffset(1.2f);
			// Starts collapsed, and show grows it from this scale.
			setScale(0);

			titleText = new TextAnim("TitleText", 24, 10, "Select tile:",
				FontDefines.DEFAULT_FONT, 32, AnimObject.Align.TopLeft);
			titleText.setTintColor(ColorDefines.ORANGE);
			addChild(titleText);

			List<AnimRect> rects = new List<AnimRect>();
			for (int y = 0; y < 3; ++y) {
				for (int x = 0; x < 8; ++x) {
					// Cells in a row are 66 apart, and each row's y is 198 - row * 66. Cells are
					// added row by row, so the list index matches IMAGES.
					rects.Add(new AnimRect(x * 66, 198 - y * 66,
						64, 64, AnimObject.Align.Center));
				}
			}
			tiles = new MultiRectAnim("Tiles",
				"rogue/images/interface/defaultTileset",
				27, 58, rects, 16, 16, AnimObject.Align.TopLeft);
			for (int a = 0; a < 24; ++a) {
				tiles.setImageIndex(a, IMAGES[a], false);
			}
			tiles.updateUVCoords();
			addChild(tiles);
			
			selection = new ImageAnim("Selection",
				"rogue/images/interface/tileSelection",
				25, 56, AnimObject.Align.TopLeft);
			selection.setVisible(false);
			addChild(selection);
			
			scaler = new Mutator(this);

			addInputListener(this);
			addAnimListener(this);
		}
		
		public bool isShown()
		{
			return shown;
		}
		
		public PaintMode getPaintMode()
		{
			return paintMode;
		}
		
		public override void setOpacity(float opacity) {
			base.setOpacity(opacity);
			List<AnimObject> children = listChildren(true);
			for (int a = 0; a < children.Count; ++a) {
				children[a].setOpacity(opacity);
			}
		}
		
		/// <summary>
		/// The parent must be a DungeonEditor, or the cast throws. Values 0..23 put the frame over
		/// their cell; for example, 10 is column 2, row 1, at (157, 122). Any other value hides the
		/// frame.
		/// </summary>
		public void setPaintMode(PaintMode paintMode)
		{
			this.paintMode = paintMode;
			
			((DungeonEditor)getParent()).setPaintMode(paintMode);
			
			if ((int)paintMode >= 0 && (int)paintMode <= 23) {
				selection.setPosition(
					25 + ((int)paintMode) % 8 * 66,
					56 + ((int)paintMode) / 8 * 66);
				selection.setVisible(true);
			} else {
				selection.setVisible(false);
			}
		}
		
		/// <summary>
		/// Centres the window on (x, y) and grows it to full scale over 150 units, starting from
		/// wherever a running hide left it.
		/// </summary>
		public void show(int x, int y)
		{
			setPosition(x - getWidth()/2, y - getHeight()/2);
			
			shown = true;
			if (getScaleX() < 1) {
				scaler.stop();
				scaler.clearMutations();
				scaler.addMutation(new Mutation(
					150,
					new Scale(getScaleX(), getScaleY()),
					new Scale(1, 1)));
				scaler.start();
			}
			setVisible(true);
			
			SoundDefines.playSound(Sound.ShowWindow, null, null);
		}
		
		/// <summary>
		/// The window stays visible while it shrinks, and handleAnimEvent hides it when the scale
		/// reaches 0.
		/// </summary>
		public void hide()
		{
			if (shown) {
				shown = false;
				scaler.stop();
				scaler.clearMutations();
				scaler.addMutation(new Mutation(
					150,
					new Scale(getScaleX(), getScaleY()),
					new Scale(0, 0)));
				scaler.start();
				
				setVisible(true);
				
				SoundDefines.playSound(Sound.HideWindow, null, null);
			}
		}
		
		public void handleAnimEvent(AnimEvent e)
		{
			if (
				e.getID() == AnimEvent.ANIM_ENDED &&
				getScaleX() == 0
			) {
				setVisible(false);
			}
		}
		
		/// <summary>
		/// The grid area is 528 by 198, which is 8 by 3 cells of 66. For example, a press at (100,
		/// 130) gives column 74/66 = 1 and row 73/66 = 1, so paint mode 9. Points in the 2-pixel
		/// gaps count as the cell to the left or above.
		/// </summary>
		public void handleInputEvent(InputEvent e)
		{
			int x = e.getX();
			int y = e.getY();
			if (
				x >= 26 && x < 554 &&
				y >= 57 && y < 255 &&
				e.getID() == InputEvent.MOUSE_PRESSED &&
				e.getButton() == InputEvent.LEFT_BUTTON
			) {
				int i = (x - 26)/66;
				int j = (y - 57)/66;
				setPaintMode((PaintMode)(j * 8 + i));
			}
		}
		
		private TextAnim titleText;
		private MultiRectAnim tiles;
		private ImageAnim selection;
		
		private Mutator scaler;
		private bool shown;
		private PaintMode paintMode;
	}
}
