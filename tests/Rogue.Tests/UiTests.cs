using System;
using System.IO;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Jaldalin.Utils;
using Rogue.Gfx.Screens;
using Rogue.Logic.Dungeons;
using UnityEngine;
using Xunit;

namespace Rogue.Tests
{
    /// <summary>
    /// Widgets and screens need the engine's scene: it is built once, as the host driver builds
    /// the scene "Rogue" (a Sequencer with its cameras and Main.Rogue), with Steam let through by
    /// the test's own call and the home folder in a temporary place, and run until loading ends.
    /// </summary>
    [Collection("BASE_PATH")]
    public class UiTests
    {
        private static Main.Rogue rogue;

        private static Main.Rogue startGame()
        {
            if (rogue == null)
            {
                string home = Path.Combine(Path.GetTempPath(), "rogue-ui-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(home);
                Environment.SetEnvironmentVariable("HOME", home);
                SteamManager.Initialized = true;

                PlayerLoop.loadingScene = true;
                GameObject root = new GameObject("Rogue");
                GameObject cameraObject = new GameObject("Main Camera");
                cameraObject.transform.parent = root.transform;
                Camera mainCamera = cameraObject.AddComponent<Camera>();
                mainCamera.orthographicSize = 5.4f;
                GameObject renderObject = new GameObject("Render Camera");
                renderObject.transform.parent = root.transform;
                Camera renderCamera = renderObject.AddComponent<Camera>();
                renderCamera.orthographicSize = 5.4f;
                renderObject.SetActive(false);
                Sequencer sequencer = root.AddComponent<Sequencer>();
                sequencer.mainCamera = mainCamera;
                sequencer.renderCamera = renderCamera;
                rogue = root.AddComponent<Main.Rogue>();
                rogue.sequencer = sequencer;
                PlayerLoop.awakeScene();

                // One loading step a frame, then the 500 ms wait before the login screen.
                for (int i = 0; i < 120; i++)
                {
                    PlayerLoop.frame(1f / 60f);
                }
                Assert.Null(PlayerLoop.lastException);
            }
            return rogue;
        }

        private static DungeonEditor openDungeonEditor(string baseDir)
        {
            startGame().handleGUIEvent(GUIEvent.DungeonEditor);
            FileManager.BASE_PATH = baseDir;
            return (DungeonEditor)Singletons.areaAnim.getParent().findChild("DungeonEditor");
        }

        private static string tempBase()
        {
            string dir = Path.Combine(Path.GetTempPath(), "rogue-ui-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(dir);
            return dir;
        }

        private class Counter : InputListener
        {
            public int events;

            public void handleInputEvent(InputEvent e)
            {
                if (e.getID() == InputEvent.ACTION_EVENT && e.getText() == null)
                {
                    events++;
                }
            }
        }

        [Fact]
        public void RangeClampsItsValueAndReportsOnlyRealChanges()
        {
            startGame();
            RangeAnim range = new RangeAnim("TestRange", null, 0, 0, 150, null, 26, AnimObject.Align.Center);
            range.setEnabled(true);
            Counter counter = new Counter();
            range.addInputListener(counter);

            range.setRange(0, 10);
            range.setValue(15);
            Assert.Equal(10, range.getValue());
            range.setValue(-3);
            Assert.Equal(0, range.getValue());

            // A new range pulls the value in; a range of one value cannot be adjusted.
            range.setValue(8);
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
            string old = FileManager.BASE_PATH;
            try
            {
                DungeonEditor editor = openDungeonEditor(tempBase());
                Assert.True(Singletons.createCustomAsset("uiTest", "dungeons", new Area(MapSize.Small).toXMLTree()));

                editor.editDungeon("uiTest");
                editor.setPaintMode(PaintMode.Floor);
                editor.paintTile(5, 6);
                editor.paintTile(6, 6);
                editor.setPaintMode(PaintMode.Player);
                editor.paintTile(5, 6);
                // Painting the same kind again clears the spot.
                editor.setPaintMode(PaintMode.Boulder);
                editor.paintTile(6, 6);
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

                editor.closeMapEditor();
            }
            finally
            {
                FileManager.BASE_PATH = old;
            }
        }

        [Fact]
        public void DungeonEditorRaisesTheMapErrorForAMissingFile()
        {
            string old = FileManager.BASE_PATH;
            try
            {
                DungeonEditor editor = openDungeonEditor(tempBase());
                editor.editDungeon("noSuchDungeon");

                Assert.True(DialogAnim.defaultDialog.isVisible());
                Assert.Equal("MAP_EDITOR_ERROR", DialogAnim.defaultDialog.getAction());
                Assert.Null(Singletons.area);

                editor.closeMapEditor();
                DialogAnim.defaultDialog.setVisible(false);
            }
            finally
            {
                FileManager.BASE_PATH = old;
            }
        }
    }
}
