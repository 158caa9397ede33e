/*
 * Widgets and the dungeon editor are tested inside a running Game, as the summary below requires.
 * The range test sends arrow keys to a RangeAnim and counts its change reports with Counter. The
 * editor tests open the editor through openDungeonEditor and edit an asset named uiTest. It is
 * painted and saved, then read back with MapUtils.loadCustomArea. A missing name is expected to
 * raise the map editor error dialog.
 */
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Rogue.Gfx.Screens;
using Rogue.Logic.Dungeons;
using UnityEngine;
using Xunit;

namespace Rogue.Tests
{
    /// <summary>
    /// Widgets and screens need the engine's scene, so each test runs in the program as the host
    /// driver starts it (Game), behind the Steam check, with its own home folder.
    /// </summary>
    public class UiTests
    {
        /// <summary>
        /// The editor is opened by the same GUI event the game raises, then looked up by name among
        /// the children of the area animation's parent; if that child is not a DungeonEditor the
        /// cast throws.
        /// </summary>
        private static DungeonEditor openDungeonEditor(Game game)
        {
            game.player.getRogue().handleGUIEvent(GUIEvent.DungeonEditor);
            return (DungeonEditor)Singletons.areaAnim.getParent().findChild("DungeonEditor");
        }

        private class Counter : InputListener
        {
            public int events;

            public void handleInputEvent(InputEvent e)
            {
                // Only action events without text count, so this tally stands for the range's
                // change reports; other events leave it unchanged.
                if (e.getID() == InputEvent.ACTION_EVENT && e.getText() == null)
                {
                    events++;
                }
            }
        }

        [Fact]
        public void RangeClampsItsValueAndReportsOnlyRealChanges()
        {
            using Game game = new Game();
            RangeAnim range = new RangeAnim("TestRange", null, 0, 0, 150, null, 26, AnimObject.Align.Center);
            range.setEnabled(true);
            Counter counter = new Counter();
            range.addInputListener(counter);

            // Values outside the range are clamped to its nearest end: with 0 to 10, 15 becomes 10
            // and -3 becomes 0.
            range.setRange(0, 10);
            range.setValue(15);
            Assert.Equal(10, range.getValue());
            range.setValue(-3);
            Assert.Equal(0, range.getValue());

            // A new range pulls the value in; a range of one value cannot be adjusted.
            range.setValue(8);
            // Shrinking to 3 to 6 clamps the current 8 down to 6, the new top.
            range.setRange(3, 6);
            Assert.Equal(6, range.getValue());
            Assert.True(range.isAdjustable());

            // At the top a step up changes nothing and reports nothing; a step down does.
            range.processInputEvent(InputEvent.KEY_PRESSED, new InputKey("RightArrow", KeyCode.RightArrow));
            Assert.Equal(6, range.getValue());
            Assert.Equal(0, counter.events);
            range.processInputEvent(InputEvent.KEY_PRESSED, new InputKey("LeftArrow", KeyCode.LeftArrow));
            Assert.Equal(5, range.getValue());
            Assert.Equal(1, counter.events);

            range.setRange(5, 5);
            Assert.False(range.isAdjustable());
        }

        [Fact]
        public void DungeonEditorSavesAPaintedAreaThatLoadCustomAreaReadsBack()
        {
            using Game game = new Game();
            DungeonEditor editor = openDungeonEditor(game);
            // A blank small area is written as a custom dungeon first, so editDungeon has a file
            // to open.
            Assert.True(Singletons.createCustomAsset("uiTest", "dungeons", new Area(MapSize.Small).toXMLTree(), true));

            editor.editDungeon("uiTest");
            editor.setPaintMode(PaintMode.Floor);
            // Floor goes on (5,6) and (6,6) only; (7,6) stays unpainted and is checked to be no
            // floor after loading.
            editor.paintTile(5, 6);
            editor.paintTile(6, 6);
            editor.setPaintMode(PaintMode.Player);
            editor.paintTile(5, 6);
            // Painting the same kind again clears the spot.
            editor.setPaintMode(PaintMode.Boulder);
            editor.paintTile(6, 6);
            // The second boulder on the same spot removes the first, so the loaded area has no
            // tile at (6,6) while its floor stays.
            editor.paintTile(6, 6);
            Assert.True(editor.saveDungeon());

            Area area = MapUtils.loadCustomArea("uiTest", false, false);
            Assert.NotNull(area);
            Assert.True(area.isFloor(5, 6));
            Assert.True(area.isFloor(6, 6));
            Assert.False(area.isFloor(7, 6));
            Assert.Null(area.getTile(6, 6));
            Assert.Equal(5, area.getPlayerSpawn().x);
            Assert.Equal(6, area.getPlayerSpawn().y);
        }

        [Fact]
        public void DungeonEditorRaisesTheMapErrorForAMissingFile()
        {
            using Game game = new Game();
            DungeonEditor editor = openDungeonEditor(game);
            editor.editDungeon("noSuchDungeon");

            Assert.True(DialogAnim.defaultDialog.isVisible());
            Assert.Equal("MAP_EDITOR_ERROR", DialogAnim.defaultDialog.getAction());
            // A failed load leaves no area set.
            Assert.Null(Singletons.area);
        }
    }
}
