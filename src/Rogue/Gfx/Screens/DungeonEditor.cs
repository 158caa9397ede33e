using System.Collections.Generic;

using UnityEngine;

using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Jaldalin.Utils;
using Jaldalin.XML;

using Rogue.Gfx.Windows;
using Rogue.Logic;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;

namespace Rogue.Gfx.Screens
{
    /// <summary>
    /// Editor for the dungeon maps that quests load through MapUtils.loadCustomArea. The file
    /// list works like the dialogue editor's: built-in maps can be exported, custom maps under
    /// mods/dungeons can be created, renamed, copied, deleted and opened. An open map is shown
    /// in the area view, where the left button paints with the tool picked in the
    /// TileSelectWindow (right-click menu) and the arrow keys scroll.
    /// </summary>
    public class DungeonEditor : LayerAnim, InputListener
    {
        private static string MOD_PATH = "dungeons";

        private enum EditorMode
        {
            Undefined, Export, Create, Rename, Copy
        };

        // Attributes
        private XMLNode selected;
        private int firstLine;
        private string dungeon;
        private PaintMode paintMode;

        private EditorMode mode;

        // Anims
        private TreeAnim treeAnim;
        private InputAnim inputAnim;
        private TextAnim inputLabel;
        private ScreenAnim mapShadow;

        // Menus
        private MenuAnim defaultCabinetMenu;
        private MenuAnim defaultFolderMenu;
        private MenuAnim defaultDocumentMenu;
        private MenuAnim customFolderMenu;
        private MenuAnim customDocumentMenu;
        private MenuAnim mapMenu;

        // Windows
        private TileSelectWindow tileSelectWindow;

        // Buttons
        private ButtonAnim returnButton;

        public DungeonEditor() : base("DungeonEditor", 0, 0, screenWidth, screenHeight, Align.TopLeft)
        {
            setClickable(true);
            setVisible(false);

            paintMode = PaintMode.Floor;

            // Create details
            this.treeAnim = new TreeAnim("TreeAnim", null, 0, 0, 960, 4, 16, Align.Center);
            treeAnim.addInputListener(this);
            treeAnim.setEnabled(true);
            addChild(treeAnim);

            // Map input: the shadow lies over the area view and takes its clicks and keys while a
            // map is open.
            this.mapShadow = new ScreenAnim("MapShadow", "rogue/images/interface/screenShadow");
            this.mapShadow.addInputListener(this);
            this.mapShadow.setFocusable(true);
            this.mapShadow.setVisible(false);
            addChild(this.mapShadow);

            // Input anim
            this.inputAnim = new InputAnim("InputAnim", null, 0, -300, 640, null, 26, Align.Center);
            this.inputAnim.setClipboardEnabled(true);
            this.inputAnim.addInputListener(this);
            this.inputAnim.setEnabled(true);
            this.inputAnim.setVisible(false);
            addChild(this.inputAnim);

            // Input label
            this.inputLabel = new TextAnim("InputLabel", 0, -30, null, null, 24, Align.Top);
            this.inputLabel.setTintColor(ColorDefines.ORANGE);
            this.inputAnim.addChild(this.inputLabel);

            // Return button
            this.returnButton = new ButtonAnim("ReturnButton", null, 0, 340, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
            this.returnButton.addInputListener(this);
            this.returnButton.setText(Localization.getString(StrCat.Buttons, "Return"));
            this.returnButton.setEnabled(true);
            addChild(returnButton);

            // Create menus
            List<MenuItem> items = new List<MenuItem>();
            items.Add(new MenuItem("Refresh", "DefaultCabinetRefresh"));
            this.defaultCabinetMenu = createMenu(items);

            items = new List<MenuItem>();
            items.Add(new MenuItem("Export all", "DefaultFolderExportAll"));
            this.defaultFolderMenu = createMenu(items);

            items = new List<MenuItem>();
            items.Add(new MenuItem("Export", "DefaultDocumentExport"));
            this.defaultDocumentMenu = createMenu(items);

            items = new List<MenuItem>();
            items.Add(new MenuItem("Create new", "CustomFolderCreateNew"));
            this.customFolderMenu = createMenu(items);

            items = new List<MenuItem>();
            items.Add(new MenuItem("Edit", "CustomDocumentEdit"));
            items.Add(default(MenuItem));
            items.Add(new MenuItem("Rename", "CustomDocumentRename"));
            items.Add(default(MenuItem));
            items.Add(new MenuItem("Copy as", "CustomDocumentCopyAs"));
            items.Add(default(MenuItem));
            items.Add(new MenuItem("Delete", "CustomDocumentDelete"));
            if (Application.isEditor)
            {
                items.Add(default(MenuItem));
                items.Add(new MenuItem("Verify", "CustomDocumentVerify"));
            }
            this.customDocumentMenu = createMenu(items);

            items = new List<MenuItem>();
            items.Add(new MenuItem("Select tile", "MapSelectTile"));
            items.Add(default(MenuItem));
            items.Add(new MenuItem("Test (Ctrl+R)", "MapTest"));
            items.Add(default(MenuItem));
            items.Add(new MenuItem("Save (Ctrl+S)", "MapSave"));
            this.mapMenu = createMenu(items);

            // Create windows; the tile window reports the picked tool back through getParent().
            this.tileSelectWindow = new TileSelectWindow();
            addChild(this.tileSelectWindow);
        }

        private MenuAnim createMenu(List<MenuItem> items)
        {
            MenuAnim menuAnim = new MenuAnim(items, null, Align.TopLeft);
            menuAnim.setPosition(0, 0);
            menuAnim.setZOffset(4);
            menuAnim.addInputListener(this);
            menuAnim.setVisible(false);
            addChild(menuAnim);
            return menuAnim;
        }

        /// <summary>
        /// Called by the TileSelectWindow when a tile is picked; the window closes once a tool is
        /// chosen.
        /// </summary>
        public void setPaintMode(PaintMode paintMode)
        {
            this.paintMode = paintMode;

            this.tileSelectWindow.hide();
        }

        public override void setVisible(bool visible)
        {
            base.setVisible(visible);

            if (visible)
            {
                this.selected = null;
                this.firstLine = 0;

                updateFileTree();
                gfx.requestFocus(treeAnim);
            }
        }

        private void updateFileTree()
        {
            string xmlString = "<cabinet name=\"Dungeons\" expanded=\"true\" selected=\"false\">\n" +
                               "  <folder name=\"Default\" expanded=\"false\" selected=\"false\">\n" +
                               Singletons.listStaticAssets(MOD_PATH, "    ") +
                               "  </folder>\n" +
                               "  <folder name=\"Custom\" expanded=\"true\" selected=\"false\">\n" +
                               Singletons.listCustomAssets(MOD_PATH, "    ") +
                               "  </folder>\n" +
                               "</cabinet>\n";

            treeAnim.setTree(new XMLTree(xmlString));

            // Select previously selected
            if (this.selected != null)
            {
                XMLNode node = treeAnim.getTree().getRoot().getChild(1).findChildByAttribute("name", this.selected.getAttribute("name"));
                if (node != null)
                {
                    node.setAttribute("selected", "true");
                    treeAnim.setFirstLine(this.firstLine);
                }
                this.firstLine = 0;
                this.selected = null;
            }
        }

        /// <summary>
        /// Opens the map chosen from the "Custom" folder. Only documents directly under it
        /// qualify, so built-in maps are exported before they are edited.
        /// </summary>
        private void loadDungeon()
        {
            XMLNode node = treeAnim.getEventNode();

            if (node != null && node.getName() != null && node.getName().CompareTo("document") == 0 && node.getParent().getAttribute("name").CompareTo("Custom") == 0)
            {
                // Remembers the file and how far the list was scrolled for when the map closes.
                this.selected = node;
                this.firstLine = treeAnim.getFirstLine();

                editDungeon(node.getAttribute("name"));
            }
        }

        /// <summary>
        /// Opens the named custom map in the map editor.
        /// </summary>
        public void editDungeon(string name)
        {
            this.dungeon = name;

            openMapEditor();
        }

        /// <summary>
        /// Reads the open map from its file and shows it for painting, with every tile known and
        /// the editor placeholders (spawns, random features) kept. A temporary hero named
        /// "[DungeonTester]" lets the area view draw. A map that cannot be read raises the
        /// MAP_EDITOR_ERROR dialog, whose handler closes the editor.
        /// </summary>
        public void openMapEditor()
        {
            if (this.dungeon != null)
            {
                Area area = MapUtils.loadCustomArea(this.dungeon, true, true);

                if (area != null)
                {
                    Singletons.player = new Player("[DungeonTester]", new List<Heritage>(), Player.HeroType.NormalRogue);
                    Singletons.area = area;

                    treeAnim.setVisible(false);
                    this.mapShadow.setVisible(true);

                    Singletons.areaAnim.setEditable(true);
                    Singletons.areaAnim.setCenterPosition(area.getWidth() / 2, area.getHeight() / 2);
                    Singletons.areaAnim.repaint();
                    Singletons.areaAnim.setVisible(true);

                    // A tutorial left open when a test play ends keeps the focus on its close
                    // button, so it is put away before the map takes the focus.
                    Singletons.dialogueWindow.hide();
                    gfx.requestFocus(this.mapShadow);
                }
                else
                {
                    DialogAnim.defaultDialog.setText(Localization.getString(StrCat.ErrorStrings, "The dungeon could not be loaded."));
                    DialogAnim.defaultDialog.setAction("MAP_EDITOR_ERROR");
                    DialogAnim.defaultDialog.setVisible(true);
                }
            }
        }

        /// <summary>
        /// Hides the area view and returns to the file list. Unsaved changes are dropped.
        /// </summary>
        public void closeMapEditor()
        {
            this.tileSelectWindow.hide();
            this.mapMenu.setVisible(false);
            this.mapShadow.setVisible(false);

            if (Singletons.areaAnim.isEditable())
            {
                Singletons.areaAnim.setVisible(false);
                Singletons.areaAnim.setEditable(false);
            }

            Singletons.area = null;
            Singletons.player = null;
            this.dungeon = null;

            treeAnim.setVisible(true);
            updateFileTree();
            gfx.requestFocus(treeAnim);
        }

        /// <summary>
        /// Writes the open map back to its file, signed like every modable file.
        /// </summary>
        public bool saveDungeon()
        {
            if (this.dungeon != null && Singletons.area != null)
            {
                if (Singletons.createCustomAsset(this.dungeon, MOD_PATH, Singletons.area.toXMLTree(), true))
                {
                    Debugger.debug(this.dungeon + " saved.");
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Saves the map, then plays it as a quest would load it, with the placeholders resolved,
        /// using the test hero "[DungeonTester]". The hero starts at the player spawn, else at the
        /// up entrance; a map with neither cannot be tested. Death, victory and leaving return to
        /// openMapEditor through Main.Rogue.
        /// </summary>
        private void testDungeon()
        {
            if (saveDungeon())
            {
                Area area = MapUtils.loadCustomArea(this.dungeon, false, false);

                if (area != null)
                {
                    Location location = area.getPlayerSpawn() != null ? area.getPlayerSpawn() : area.getEntranceUp();

                    if (location != null)
                    {
                        string name = this.dungeon;

                        closeMapEditor();
                        setVisible(false);

                        this.dungeon = name;

                        Singletons.player = new Player("[DungeonTester]", new List<Heritage>(), Player.HeroType.NormalRogue);
                        Singletons.setArea(area, location, false);

                        Singletons.gameScreen.enterGame();
                        Singletons.gameScreen.setVisible(true);

                        return;
                    }
                }
            }

            SoundDefines.playSound(Sound.CantUse, null, null);
        }

        /// <summary>
        /// Paints the tile at (x, y) with the current tool and redraws the area. Floor, lava and
        /// water toggle the ground; the other tools put their tile there, or take it away when a
        /// tile of the same kind is already there. The player start and random features are placed
        /// as Extra placeholders, resolved when the map is loaded for play; spawn markers are the
        /// decals that Area.getSpawnLocation finds. The selection tools have no effect on single
        /// tiles.
        /// </summary>
        public void paintTile(int x, int y)
        {
            Area area = Singletons.area;

            if (area == null || x < 0 || y < 0 || x >= area.getWidth() || y >= area.getHeight())
            {
                return;
            }

            Tile tile = null;

            switch (paintMode)
            {
                case PaintMode.Floor:
                    area.setFloor(x, y, !area.isFloor(x, y));
                    break;
                case PaintMode.Overlay:
                    area.setOverlay(x, y, !area.isOverlay(x, y));
                    break;
                case PaintMode.Lava:
                    area.setChasmType(ChasmType.Lava);
                    area.setChasm(x, y, !area.isChasm(x, y));
                    break;
                case PaintMode.Water:
                    area.setChasmType(ChasmType.Water);
                    area.setChasm(x, y, !area.isChasm(x, y));
                    break;
                case PaintMode.Hidden:
                    area.setHidden(x, y, !area.isHidden(x, y));
                    break;
                case PaintMode.Bridge:
                    // A bridge crosses the chasm it stands in: one running north-south next to
                    // it makes a bridge that goes east-west.
                    tile = new Bridge(area.isChasm(x, y - 1) || area.isChasm(x, y + 1) ? Bridge.HORIZONTAL : Bridge.VERTICAL);
                    break;
                case PaintMode.Creature: tile = new Extra(Extra.RANDOM_CREATURE); break;
                case PaintMode.Door:     tile = new Extra(Extra.RANDOM_DOOR); break;
                case PaintMode.Storage:  tile = new Extra(Extra.RANDOM_STORAGE); break;
                case PaintMode.Trainer:  tile = new Extra(Extra.RANDOM_TRAINER); break;
                case PaintMode.Trap:     tile = new Extra(Extra.RANDOM_TRAP); break;
                case PaintMode.ExitUp:   tile = new Extra(Extra.RANDOM_EXIT_UP); break;
                case PaintMode.ExitDn:   tile = new Extra(Extra.RANDOM_EXIT_DN); break;
                case PaintMode.Gate:     tile = new Extra(Extra.RANDOM_GATE); break;
                case PaintMode.Player:   tile = new Extra(Extra.PLAYER_SPAWN); break;
                case PaintMode.Shroom:   tile = new Shroom(); break;
                case PaintMode.Blood:    tile = new Blood(); break;
                case PaintMode.Boulder:  tile = new Boulder(); break;
                case PaintMode.Lever:    tile = new Lever(); break;
                case PaintMode.Grave:    tile = new Grave(); break;
                case PaintMode.Torch:    tile = new Torch(Direction.South); break;
                case PaintMode.Crusher:  tile = new Trigger(Trigger.CRUSH_TRIGGER); break;
                case PaintMode.Closer:   tile = new Trigger(Trigger.GATE_TRIGGER); break;
                case PaintMode.Alarmer:  tile = new Trigger(Trigger.ALARM_TRIGGER); break;
                case PaintMode.Sign:     tile = new Sign(); break;
                case PaintMode.Pillar:   tile = new Pillar(Direction.South); break;
                case PaintMode.Decal:    tile = new Decal(Decal.SYMBOL_NW); break;
                case PaintMode.Spawn:
                    // Spawn markers First, Second and Third: a marker already there is taken
                    // away, otherwise the first one not yet on the map is placed.
                    Tile marker = area.getDecalTile(x, y);
                    if (marker != null && marker.getSubType() >= Decal.SPAWN_1 && marker.getSubType() <= Decal.SPAWN_3)
                    {
                        tile = new Decal(marker.getSubType());
                    }
                    for (int i = 0; i < 3 && tile == null; i++)
                    {
                        if (area.getSpawnLocation((SpawnType)i) == null)
                        {
                            tile = new Decal(Decal.SPAWN_1 + i);
                        }
                    }
                    if (tile == null)
                    {
                        return;
                    }
                    break;
                default:
                    return;
            }

            if (tile != null)
            {
                // Decals lie under the other tiles and are asked for apart.
                Tile old = (tile is Decal) ? area.getDecalTile(x, y) : area.getTile(x, y);
                area.removeAllTiles(x, y);

                // Painting the same kind of tile again clears the spot.
                if (old == null || old.GetType() != tile.GetType() || old.getSubType() != tile.getSubType())
                {
                    area.addTile(tile, x, y);
                }
            }

            area.rebuild();
            Singletons.areaAnim.repaint();
        }

        /// <summary>
        /// Exports built-in maps to the custom folder, either all of them or only the selected
        /// ones. Names containing "/" live in subfolders and are skipped.
        /// </summary>
        private void exportAll(bool selected = false)
        {
            XMLNode node = treeAnim.getTree().findNodeByAttribute("name", "Default");

            if (node != null)
            {
                XMLNode child = node.getChild();
                int i = 0;
                while (i < node.countChildren())
                {
                    if (!selected || child.getBooleanAttribute("selected"))
                    {
                        string name = child.getAttribute("name");
                        if (name.IndexOf("/") == -1)
                        {
                            Singletons.exportModableData(name, MOD_PATH);
                        }
                    }

                    i++;
                    child = child.getNext();
                }

                updateFileTree();
            }

            gfx.requestFocus(treeAnim);
        }

        /// <summary>
        /// Opens the text box for the chosen mode, prefilled from the selected node. The mode is
        /// stored so the later confirm event knows what the typed name means.
        /// </summary>
        private void showFileInput(EditorMode mode)
        {
            if (mode != EditorMode.Undefined)
            {
                XMLNode node = treeAnim.getSelectedNode();

                if (node != null)
                {
                    this.mode = mode;

                    if (mode == EditorMode.Export)
                    {
                        this.inputLabel.setText("Export dungeon as:");
                        string name = node.getAttribute("name");
                        if (name.IndexOf("/") >= 0)
                        {
                            name = name.Substring(name.IndexOf("/") + 1);
                        }
                        this.inputAnim.setText(name);
                    }
                    else if (mode == EditorMode.Create)
                    {
                        this.inputLabel.setText("Create new dungeon:");
                        this.inputAnim.setText("dungeonCustom");
                    }
                    else if (mode == EditorMode.Rename)
                    {
                        this.inputLabel.setText("Rename dungeon as:");
                        this.inputAnim.setText(node.getAttribute("name"));
                    }
                    else if (mode == EditorMode.Copy)
                    {
                        this.inputLabel.setText("Copy dungeon as:");
                        this.inputAnim.setText(node.getAttribute("name"));
                    }
                    this.inputAnim.setLimited(true);

                    if (inputAnim.getText() != null)
                    {
                        inputAnim.setCaretIndex(inputAnim.getText().Length);
                    }
                    inputAnim.setVisible(true);

                    gfx.requestFocus(inputAnim);
                }
            }
        }

        /// <summary>
        /// Applies the confirmed name according to the stored mode. A new map starts as solid wall
        /// of the largest size, to be carved out with the floor tool.
        /// </summary>
        private void handleTextInput()
        {
            if (this.mode != EditorMode.Undefined)
            {
                XMLNode node = treeAnim.getSelectedNode();

                if (node != null && node.getAttribute("name") != null)
                {
                    string oldName = node.getAttribute("name");
                    string newName = this.inputAnim.getText();

                    if (oldName != null && oldName.Length > 0 && newName != null && newName.Length > 0)
                    {
                        if (this.mode == EditorMode.Export)
                        {
                            if (Singletons.exportModableData(oldName, newName, MOD_PATH))
                            {
                                updateFileTree();
                            }
                        }
                        else if (this.mode == EditorMode.Create)
                        {
                            if (Singletons.createCustomAsset(newName, MOD_PATH, new Area(MapSize.Large).toXMLTree(), false))
                            {
                                updateFileTree();
                            }
                        }
                        else if (this.mode == EditorMode.Rename)
                        {
                            if (Singletons.renameCustomAsset(oldName, newName, MOD_PATH))
                            {
                                updateFileTree();
                            }
                        }
                        else if (this.mode == EditorMode.Copy)
                        {
                            if (Singletons.copyCustomAsset(oldName, newName, MOD_PATH))
                            {
                                updateFileTree();
                            }
                        }
                    }
                }
            }

            this.mode = EditorMode.Undefined;
            this.inputAnim.setVisible(false);

            gfx.requestFocus(treeAnim);
        }

        /// <summary>
        /// The menu is placed 4 pixels up and left of the pointer so the click point falls inside
        /// it.
        /// </summary>
        private void showPopupMenu(MenuAnim menuAnim, int x, int y)
        {
            menuAnim.setPosition(x - 4, y - 4);
            menuAnim.setVisible(true);

            gfx.requestFocus(menuAnim.getFocusTarget());
        }

        /// <summary>
        /// Turns a pointer position on the screen into the map tile under it: the view's centre
        /// tile plus the offset rounded to whole 64-pixel tiles, as the game screen's cursor does.
        /// </summary>
        private Location getTileAt(int x, int y)
        {
            Location center = Singletons.areaAnim.getCenterPosition();
            int mdx = x - screenWidth / 2;
            int mdy = y - screenHeight / 2;
            return new Location(center.x + mdx / 64 + mdx % 64 / 32, center.y + mdy / 64 + mdy % 64 / 32);
        }

        private void handleMapInput(InputEvent e)
        {
            if (e.getID() == InputEvent.MOUSE_PRESSED)
            {
                if (this.tileSelectWindow.isShown())
                {
                    this.tileSelectWindow.hide();
                }
                else if (e.getButton() == InputEvent.LEFT_BUTTON)
                {
                    Location location = getTileAt(e.getX(), e.getY());
                    paintTile(location.x, location.y);
                }
                else if (e.getButton() == InputEvent.RIGHT_BUTTON)
                {
                    showPopupMenu(this.mapMenu, e.getX(), e.getY());
                }
            }
            else if (e.getID() == InputEvent.KEY_PRESSED || e.getID() == InputEvent.KEY_HELD_DOWN)
            {
                KeyCode keyCode = e.getKey().keyCode;

                if (gfx.ctrlPressed() || (Application.isEditor && gfx.shiftPressed()))
                {
                    if (keyCode == KeyCode.R)
                    {
                        testDungeon();
                    }
                    else if (keyCode == KeyCode.S)
                    {
                        saveDungeon();
                    }
                }
                else if (keyCode == KeyCode.LeftArrow)
                {
                    Singletons.areaAnim.move(-1, 0);
                }
                else if (keyCode == KeyCode.RightArrow)
                {
                    Singletons.areaAnim.move(1, 0);
                }
                else if (keyCode == KeyCode.UpArrow)
                {
                    Singletons.areaAnim.move(0, -1);
                }
                else if (keyCode == KeyCode.DownArrow)
                {
                    Singletons.areaAnim.move(0, 1);
                }
                else if (keyCode == KeyCode.Escape)
                {
                    closeMapEditor();
                }
                else if (keyCode == KeyCode.Tab)
                {
                    gfx.requestFocus(this.returnButton);
                }
            }
        }

        public void handleInputEvent(InputEvent e)
        {
            if (e.getSource() == this.mapShadow && e.getID() != InputEvent.FOCUS_LOST)
            {
                handleMapInput(e);
            }
            else if (e.getID() == InputEvent.ACTION_EVENT)
            {
                string actionCommand = e.getText();

                if (actionCommand == null)
                {
                    // Text input or return button
                    if (e.getSource() == this.inputAnim)
                    {
                        handleTextInput();
                    }
                    else if (e.getSource() == returnButton)
                    {
                        // With a map open, Return closes it and goes back to the file list; only
                        // from the file list does it leave the screen.
                        if (this.dungeon != null)
                        {
                            closeMapEditor();
                        }
                        else
                        {
                            Singletons.client.handleGUIEvent(GUIEvent.Return);
                        }
                    }
                }
                else if (actionCommand.CompareTo(FOCUS_TRAVERSE_FORWARD) == 0 || actionCommand.CompareTo(FOCUS_TRAVERSE_BACKWARD) == 0)
                {
                    if (e.getSource() == this.returnButton)
                    {
                        gfx.requestFocus(this.dungeon != null ? (AnimObject)this.mapShadow : this.treeAnim);
                    }
                    else
                    {
                        gfx.requestFocus(this.returnButton);
                    }
                }
                else if (actionCommand.CompareTo(FOCUS_TRAVERSE_ESCAPE) == 0)
                {
                    // Escape steps back one level: close the text box first, then the open map,
                    // then the screen.
                    if (this.inputAnim.isVisible())
                    {
                        this.mode = EditorMode.Undefined;
                        this.inputAnim.setText(null);
                        this.inputAnim.setVisible(false);

                        gfx.requestFocus(treeAnim);
                    }
                    else if (this.dungeon != null)
                    {
                        closeMapEditor();
                    }
                    else
                    {
                        Singletons.client.handleGUIEvent(GUIEvent.Return);
                    }
                }
                else if (actionCommand.CompareTo("DefaultCabinetRefresh") == 0)
                {
                    this.selected = null;
                    this.firstLine = 0;

                    updateFileTree();
                }
                else if (actionCommand.CompareTo("DefaultFolderExportAll") == 0)
                {
                    exportAll();
                }
                else if (actionCommand.CompareTo("DefaultDocumentExport") == 0)
                {
                    // Several selected built-in maps are exported under their own names; a single
                    // one asks for a new name.
                    if (treeAnim.getSelectedNodes(false).Count > 1)
                    {
                        exportAll(true);
                    }
                    else
                    {
                        showFileInput(EditorMode.Export);
                    }
                }
                else if (actionCommand.CompareTo("CustomFolderCreateNew") == 0)
                {
                    showFileInput(EditorMode.Create);
                }
                else if (actionCommand.CompareTo("CustomDocumentEdit") == 0)
                {
                    loadDungeon();
                }
                else if (actionCommand.CompareTo("CustomDocumentRename") == 0)
                {
                    showFileInput(EditorMode.Rename);
                }
                else if (actionCommand.CompareTo("CustomDocumentCopyAs") == 0)
                {
                    showFileInput(EditorMode.Copy);
                }
                else if (actionCommand.CompareTo("CustomDocumentDelete") == 0)
                {
                    XMLNode node = treeAnim.getSelectedNode();

                    if (node != null && node.getAttribute("name") != null)
                    {
                        if (Singletons.deleteCustomAsset(node.getAttribute("name"), MOD_PATH))
                        {
                            this.selected = null;
                            this.firstLine = 0;
                            updateFileTree();
                        }
                    }

                    gfx.requestFocus(treeAnim);
                }
                else if (actionCommand.CompareTo("CustomDocumentVerify") == 0)
                {
                    XMLNode node = treeAnim.getSelectedNode();

                    if (node != null && node.getAttribute("name") != null)
                    {
                        if (Singletons.verifyCustomAsset(node.getAttribute("name"), MOD_PATH))
                        {
                            Debugger.debug("File " + node.getAttribute("name") + " verified.");
                        }
                    }

                    gfx.requestFocus(treeAnim);
                }
                else if (actionCommand.CompareTo("MapSelectTile") == 0)
                {
                    this.tileSelectWindow.show(this.mapMenu.getX(), this.mapMenu.getY());
                    gfx.requestFocus(this.mapShadow);
                }
                else if (actionCommand.CompareTo("MapTest") == 0)
                {
                    testDungeon();
                }
                else if (actionCommand.CompareTo("MapSave") == 0)
                {
                    saveDungeon();
                    gfx.requestFocus(this.mapShadow);
                }
            }
            else if (e.getID() == InputEvent.TREE_ACCESSED)
            {
                // A double click opens the map under the pointer, unless one is open already.
                if (this.dungeon == null)
                {
                    loadDungeon();
                }
            }
            else if (e.getID() == InputEvent.MENU_TRIGGERED)
            {
                XMLNode node = treeAnim.getEventNode();

                if (node != null && node.getName() != null && this.dungeon == null)
                {
                    if (node.getName().CompareTo("cabinet") == 0)
                    {
                        showPopupMenu(this.defaultCabinetMenu, e.getX(), e.getY());
                    }
                    else if (node.getName().CompareTo("folder") == 0)
                    {
                        if (node.getAttribute("name").CompareTo("Default") == 0)
                        {
                            showPopupMenu(this.defaultFolderMenu, e.getX(), e.getY());
                        }
                        else if (node.getAttribute("name").CompareTo("Custom") == 0)
                        {
                            showPopupMenu(this.customFolderMenu, e.getX(), e.getY());
                        }
                    }
                    else if (node.getName().CompareTo("document") == 0)
                    {
                        if (node.getParent().getAttribute("name").CompareTo("Default") == 0)
                        {
                            showPopupMenu(this.defaultDocumentMenu, e.getX(), e.getY());
                        }
                        else if (node.getParent().getAttribute("name").CompareTo("Custom") == 0)
                        {
                            if (treeAnim.getSelectedNodes(false).Count == 1)
                            {
                                showPopupMenu(this.customDocumentMenu, e.getX(), e.getY());
                            }
                        }
                    }
                }
            }
            else if (e.getID() == InputEvent.FOCUS_LOST)
            {
                if (e.getSource() == this.inputAnim)
                {
                    // Clearing the mode makes any late confirm event do nothing.
                    this.mode = EditorMode.Undefined;
                    this.inputAnim.setVisible(false);
                }
                else
                {
                    if (gfx.getFocusRequester() == null)
                    {
                        gfx.cancelFocusRequest();
                    }
                }
            }
        }
    }
}
