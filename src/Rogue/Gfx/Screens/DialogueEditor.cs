/*
 * Provides an in-game screen that lists dialogue asset files and lets the user edit one as a tree
 * of entries, choices, responses, results and next-entry links. While no dialogue is open, the
 * tree shows a Dialogues cabinet with a Default folder of static assets and a Custom folder of
 * custom assets, and the popup menus offer export, create, rename, copy, delete and verify.
 * Opening a custom document converts its dialogue/choices/choice XML into cabinet/folder/document
 * nodes held in the dialogue field. Edits change those nodes and hand the tree back to TreeAnim,
 * and getDialogue converts the tree back for saving or testing. Every user action arrives through
 * handleInputEvent, which routes menu commands and records an EditorMode before the shared input
 * or select box is shown; handleTextInput or handleSelectInput then applies the value according to
 * that mode.
 */
using System.Collections.Generic;

using UnityEngine;

using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Jaldalin.Utils;
using Jaldalin.XML;

using Rogue.Gfx.Windows;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;

namespace Rogue.Gfx.Screens
{
    public class DialogueEditor : LayerAnim, InputListener
    {
        /// <summary>
        /// Subfolder name passed to every Singletons asset call in this screen, so listing,
        /// reading, exporting, creating and saving all work in the same asset location.
        /// </summary>
        private static string MOD_PATH = "dialogues";
        
        /// <summary>
        /// Records which pending edit the shared input box or select box belongs to. showFileInput
        /// sets it before showing a box, the FOCUS_LOST branch resets it to Undefined, and
        /// handleTextInput and handleSelectInput act only on a defined mode.
        /// </summary>
        private enum EditorMode
        {
            /// <summary>
            /// Export, Create, Rename and Copy act on asset files. The other modes act on nodes of
            /// the open dialogue, and EditResult and EditNext use the select box instead of the
            /// text box.
            /// </summary>
            Undefined, Export, Create, Rename, Copy, AddEntry, EditEntry, RenameEntry,
            EditChoice, EditResponse, EditResult, EditNext
        };
        
        // Attributes
        private List<string> results;
        
        /// <summary>
        /// The open dialogue in the editor's internal cabinet/folder/document form, or null while
        /// the file browser is shown. handleInputEvent tests it to choose which popup menu appears
        /// and what Escape and the return button do.
        /// </summary>
        private XMLTree dialogue;
        /// <summary>
        /// File node and scroll line remembered by loadDialogue, so updateFileTree can re-select
        /// that file and restore the scroll position after the dialogue is closed.
        /// </summary>
        private XMLNode selected;
        private int firstLine;
        
        /// <summary>
        /// Current EditorMode; stays Undefined while no input or select box is open.
        /// </summary>
        private EditorMode mode;
        
        // Anims
        private TreeAnim treeAnim;
        /// <summary>
        /// One text box shared by all text-entry modes. inputLabel, its child, shows the prompt for
        /// the current mode.
        /// </summary>
        private InputAnim inputAnim;
        private TextAnim inputLabel;
        /// <summary>
        /// One list box shared by EditResult and EditNext. handleSelectInput applies its choice
        /// when it is released with the right mouse button.
        /// </summary>
        private SelectAnim selectAnim;

        // Menus
        private MenuAnim defaultCabinetMenu;
        private MenuAnim defaultFolderMenu;
        private MenuAnim defaultDocumentMenu;
        private MenuAnim customFolderMenu;
        private MenuAnim customDocumentMenu;
        private MenuAnim dialogueCabinetMenu;
        private MenuAnim entryFolderMenu;
        private MenuAnim choiceFolderMenu;
        private MenuAnim choiceDocumentMenu0;
        private MenuAnim choiceDocumentMenu1;
        
        // Windows
        private DialogueWindow dialogueWindow;

        // Buttons
        private ButtonAnim returnButton;
        
        /// <summary>
        /// Builds every child widget once. The tree and return button start enabled and visible,
        /// while both input boxes, all popup menus and the dialogue window start hidden and are
        /// shown later on demand.
        /// </summary>
        public DialogueEditor() : base("DialogueEditor", 0, 0, screenWidth, screenHeight, Align.TopLeft)
        {
            setClickable(true);
            setVisible(false);

            // Cached list of result strings, used as the options of the select box in EditResult
            // mode and searched with IndexOf to preselect the current value.
            results = DialogueWindow.getResultStrings();
            
            // Create details
            this.treeAnim = new TreeAnim("TreeAnim", null, 0, 0, 960, 4, 16, Align.Center);
            // The screen listens to its own children, so all tree, box, button and menu events
            // reach handleInputEvent.
            treeAnim.addInputListener(this);
            treeAnim.setEnabled(true);
            addChild(treeAnim);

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
            // The label is a child of inputAnim, so it appears and disappears with the input box.
            this.inputAnim.addChild(this.inputLabel);
            
            // Select anim
            this.selectAnim = new SelectAnim("SelectAnim", null, 0, -300, 480, null, 26, Align.Center);
            this.selectAnim.setTintColor(ColorDefines.ORANGE);
            this.selectAnim.addInputListener(this);
            this.selectAnim.setEnabled(true);
            this.selectAnim.setVisible(false);
            addChild(this.selectAnim);
            
            // Select label
            TextAnim selectLabel = new TextAnim("SelectLabel", 0, -30, "Right-click to confirm:", null, 24, Align.Top);
            selectLabel.setTintColor(ColorDefines.ORANGE);
            this.selectAnim.addChild(selectLabel);

            // Return button
            this.returnButton = new ButtonAnim("ReturnButton", null, 0, 340, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
            this.returnButton.addInputListener(this);
            this.returnButton.setText(Localization.getString(StrCat.Buttons, "Return"));
            this.returnButton.setEnabled(true);
            addChild(returnButton);
            
            // Create menus
            List<MenuItem> items = new List<MenuItem>();
            // Each MenuItem pairs a visible label with the action command string that
            // handleInputEvent compares against.
            items.Add(new MenuItem("Refresh", "DefaultCabinetRefresh"));
            this.defaultCabinetMenu = new MenuAnim(items, null, Align.TopLeft);
            this.defaultCabinetMenu.setPosition(0, 0);
            // Each popup menu gets a z offset of 4 and starts hidden. showPopupMenu later moves it
            // to the click point and shows it.
            this.defaultCabinetMenu.setZOffset(4);
            this.defaultCabinetMenu.addInputListener(this);
            this.defaultCabinetMenu.setVisible(false);
            addChild(this.defaultCabinetMenu);
            
            items = new List<MenuItem>();
            items.Add(new MenuItem("Export all", "DefaultFolderExportAll"));
            this.defaultFolderMenu = new MenuAnim(items, null, Align.TopLeft);
            this.defaultFolderMenu.setPosition(0, 0);
            this.defaultFolderMenu.setZOffset(4);
            this.defaultFolderMenu.addInputListener(this);
            this.defaultFolderMenu.setVisible(false);
            addChild(this.defaultFolderMenu);

            items = new List<MenuItem>();
            items.Add(new MenuItem("Export", "DefaultDocumentExport"));
            this.defaultDocumentMenu = new MenuAnim(items, null, Align.TopLeft);
            this.defaultDocumentMenu.setPosition(0, 0);
            this.defaultDocumentMenu.setZOffset(4);
            this.defaultDocumentMenu.addInputListener(this);
            this.defaultDocumentMenu.setVisible(false);
            addChild(this.defaultDocumentMenu);
            
            items = new List<MenuItem>();
            items.Add(new MenuItem("Create new", "CustomFolderCreateNew"));
            this.customFolderMenu = new MenuAnim(items, null, Align.TopLeft);
            this.customFolderMenu.setPosition(0, 0);
            this.customFolderMenu.setZOffset(4);
            this.customFolderMenu.addInputListener(this);
            this.customFolderMenu.setVisible(false);
            addChild(this.customFolderMenu);
            
            items = new List<MenuItem>();
            items.Add(new MenuItem("Edit", "CustomDocumentEdit"));
            // default(MenuItem) values are placed between command items in several menus; they
            // carry no action command.
            items.Add(default(MenuItem));
            items.Add(new MenuItem("Rename", "CustomDocumentRename"));
            items.Add(default(MenuItem));
            items.Add(new MenuItem("Copy as", "CustomDocumentCopyAs"));
            items.Add(default(MenuItem));
            items.Add(new MenuItem("Delete", "CustomDocumentDelete"));
            // Verify is offered only when running inside the Unity editor.
            if (Application.isEditor)
            {
                items.Add(default(MenuItem));
                items.Add(new MenuItem("Verify", "CustomDocumentVerify"));
            }
            this.customDocumentMenu = new MenuAnim(items, null, Align.TopLeft);
            this.customDocumentMenu.setPosition(0, 0);
            this.customDocumentMenu.setZOffset(4);
            this.customDocumentMenu.addInputListener(this);
            this.customDocumentMenu.setVisible(false);
            addChild(this.customDocumentMenu);

            items = new List<MenuItem>();
            items.Add(new MenuItem("Add entry", "DialogueCabinetAddEntry"));
            items.Add(default(MenuItem));
            items.Add(new MenuItem("Collapse", "DialogueCabinetCollapse"));
            items.Add(new MenuItem("Expand", "DialogueCabinetExpand"));
            items.Add(default(MenuItem));
            // The Ctrl+R and Ctrl+S labels match the KEY_PRESSED branch of handleInputEvent, which
            // also accepts Shift when running in the editor.
            items.Add(new MenuItem("Test (Ctrl+R)", "DialogueCabinetTest"));
            items.Add(default(MenuItem));
            items.Add(new MenuItem("Save (Ctrl+S)", "DialogueCabinetSave"));
            this.dialogueCabinetMenu = new MenuAnim(items, null, Align.TopLeft);
            this.dialogueCabinetMenu.setPosition(0, 0);
            this.dialogueCabinetMenu.setZOffset(4);
            this.dialogueCabinetMenu.addInputListener(this);
            this.dialogueCabinetMenu.setVisible(false);
            addChild(this.dialogueCabinetMenu);
            
            items = new List<MenuItem>();
            items.Add(new MenuItem("Edit text", "EntryFolderEditText"));
            items.Add(default(MenuItem));
            items.Add(new MenuItem("Add choice", "EntryFolderAddChoice"));
            items.Add(default(MenuItem));
            items.Add(new MenuItem("Move up", "EntryFolderMoveUp"));
            items.Add(new MenuItem("Move down", "EntryFolderMoveDown"));
            items.Add(default(MenuItem));
            items.Add(new MenuItem("Rename", "EntryFolderRename"));
            items.Add(default(MenuItem));
            items.Add(new MenuItem("Delete", "EntryFolderDelete"));
            items.Add(default(MenuItem));
            items.Add(new MenuItem("Test (Ctrl+R)", "EntryFolderTest"));
            this.entryFolderMenu = new MenuAnim(items, null, Align.TopLeft);
            this.entryFolderMenu.setPosition(0, 0);
            this.entryFolderMenu.setZOffset(4);
            this.entryFolderMenu.addInputListener(this);
            this.entryFolderMenu.setVisible(false);
            addChild(this.entryFolderMenu);
            
            items = new List<MenuItem>();
            items.Add(new MenuItem("Edit text", "ChoiceFolderEditText"));
            items.Add(default(MenuItem));
            items.Add(new MenuItem("Move up", "ChoiceFolderMoveUp"));
            items.Add(new MenuItem("Move down", "ChoiceFolderMoveDown"));
            items.Add(default(MenuItem));
            items.Add(new MenuItem("Delete", "ChoiceFolderDelete"));
            this.choiceFolderMenu = new MenuAnim(items, null, Align.TopLeft);
            this.choiceFolderMenu.setPosition(0, 0);
            this.choiceFolderMenu.setZOffset(4);
            this.choiceFolderMenu.addInputListener(this);
            this.choiceFolderMenu.setVisible(false);
            addChild(this.choiceFolderMenu);
            
            // choiceDocumentMenu0 is used for the first document of a choice (the response text).
            // choiceDocumentMenu1 is used for the result and next documents; the MENU_TRIGGERED
            // branch picks between them by checking whether the node is its parent's first child.
            items = new List<MenuItem>();
            items.Add(new MenuItem("Edit text", "ChoiceDocumentEditText"));
            this.choiceDocumentMenu0 = new MenuAnim(items, null, Align.TopLeft);
            this.choiceDocumentMenu0.setPosition(0, 0);
            this.choiceDocumentMenu0.setZOffset(4);
            this.choiceDocumentMenu0.addInputListener(this);
            this.choiceDocumentMenu0.setVisible(false);
            addChild(this.choiceDocumentMenu0);
            
            items = new List<MenuItem>();
            items.Add(new MenuItem("Edit value", "ChoiceDocumentEditValue"));
            items.Add(default(MenuItem));
            items.Add(new MenuItem("Clear value", "ChoiceDocumentClearValue"));
            this.choiceDocumentMenu1 = new MenuAnim(items, null, Align.TopLeft);
            this.choiceDocumentMenu1.setPosition(0, 0);
            this.choiceDocumentMenu1.setZOffset(4);
            this.choiceDocumentMenu1.addInputListener(this);
            this.choiceDocumentMenu1.setVisible(false);
            addChild(this.choiceDocumentMenu1);
            
            // Create windows
            this.dialogueWindow = new DialogueWindow(0, 40 + (screenHeight - gfx.defaultHeight) / 2, Align.Top);
            this.dialogueWindow.setVisible(false);
            addChild(this.dialogueWindow);
        }
        
        /// <summary>
        /// Showing the screen clears the remembered file and scroll line, rebuilds the file tree
        /// and focuses it. Hiding the screen only calls the base method.
        /// </summary>
        public override void setVisible(bool visible)
        {
            base.setVisible(visible);

            if (visible)
            {
                // Both are cleared before updateFileTree, so it does not try to re-select an
                // earlier file.
                this.selected = null;
                this.firstLine = 0;

                updateFileTree();
                gfx.requestFocus(treeAnim);
            }
        }
        
        private void updateFileTree()
        {
            // The browser tree is rebuilt from scratch on every call: the root cabinet has the
            // Default folder as child 0, filled from static assets, and the Custom folder as child
            // 1, filled from custom assets, with each listing indented by four spaces.
            string xmlString = "<cabinet name=\"Dialogues\" expanded=\"true\" selected=\"false\">\n" +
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
                // Only documents in the Custom folder can be opened, so the remembered file is
                // searched for by name in child 1 alone.
                XMLNode node = treeAnim.getTree().getRoot().getChild(1).findChildByAttribute("name", this.selected.getAttribute("name"));
                if (node != null)
                {
                    node.setAttribute("selected", "true");
                    // The scroll line is restored only when the file still exists, for example not
                    // after it was deleted or renamed.
                    treeAnim.setFirstLine(this.firstLine);
                }
                // The memory is cleared whether or not the file was found, so it applies to a
                // single rebuild.
                this.firstLine = 0;
                this.selected = null;
            }
        }
        
        /// <summary>
        /// Sets the expanded flag on every direct child of the cabinet, that is on each entry
        /// folder; choice folders inside them keep their own flag. The tree is set again so
        /// TreeAnim picks up the changed attributes.
        /// </summary>
        private void expandFileTree(bool expanded)
        {
            if (this.dialogue != null)
            {
                // The loop counts up to countChildren instead of testing node for null, so node is
                // advanced only while children remain.
                XMLNode node = this.dialogue.getRoot().getChild();
                int i = 0;
                while (i < this.dialogue.getRoot().countChildren())
                {
                    node.setAttribute("expanded", expanded ? "true" : "false");
                    i++;
                    node = node.getNext();
                }                    
                treeAnim.setTree(this.dialogue);
            }

            gfx.requestFocus(treeAnim);
        }
        
        /// <summary>
        /// Accepts only ids made of lowercase ASCII letters, digits and underscores, and rejects
        /// "intro", the start entry that every dialogue already has. For example "intro_2" passes,
        /// while "Intro_2" (uppercase letter), "intro 2" (space) and "intro" fail. Null returns
        /// false.
        /// </summary>
        private bool isAcceptableID(string id)
        {
            if (id != null)
            {
                // Each character must fall in '0'..'9', in 'a'..'z', or be '_'; the first
                // character outside all three returns false.
                for (int i = 0; i < id.Length; i++)
                {
                    if (id[i] < '0' || id[i] > '9')
                    {
                        if (id[i] < 'a' || id[i] > 'z')
                        {
                            if (id[i] != '_')
                            {
                                return false;
                            }
                        }
                    }
                }
                return (id.CompareTo("intro") != 0);
            }
            return false;
        }

        /// <summary>
        /// Appends a new entry folder at the end of the cabinet named "[id] Description.", the
        /// format getEntryID and getEntryTitle parse. An unacceptable id or no open dialogue does
        /// nothing; an id already in use plays the CantUse sound instead.
        /// </summary>
        private void addEntry(string id)
        {
            if (isAcceptableID(id) && this.dialogue != null)
            {
                // Entry folders carry their id inside "name", as listEntries reads it.
                if (!listEntries().Contains(id))
                {
                    // Icon 8 marks entry folders, the same value loadDialogue writes for entries
                    // read from a file.
                    XMLNode node = new XMLNode("folder");                    
                    node.addAttribute("name", "[" + id + "] Description.");
                    node.addAttribute("icon", "8");
                    node.addAttribute("expanded", "true");
                    node.addAttribute("selected", "false");
                    this.dialogue.getRoot().addChild(node);
                    
                    treeAnim.setTree(this.dialogue);
                }
                else
                {
                    SoundDefines.playSound(Sound.CantUse, null, null);
                }
            }

            // Focus goes back to the tree on every path, which also closes the input box through
            // the FOCUS_LOST branch.
            gfx.requestFocus(treeAnim);
        }

        /// <summary>
        /// Keeps the entry's id and replaces only its title. entryName is the full current name;
        /// for example "[intro_shop] Description." with title "Welcome." becomes "[intro_shop]
        /// Welcome.". Names without a bracketed id give a null id and change nothing.
        /// </summary>
        private void editEntry(string entryName, string title)
        {
            string id = getEntryID(entryName);

            if (this.dialogue != null && id != null)
            {
                // Replace old entry with new one
                XMLNode node = this.dialogue.getRoot().findChildByAttribute("name", entryName);
                
                if (node != null)
                {
                    node.setAttribute("name", "[" + id + "] " + title);
                }
                
                treeAnim.setTree(dialogue);
            }

            gfx.requestFocus(treeAnim);
        }

        /// <summary>
        /// Keeps the entry's title and replaces only its id, then rewrites every icon-12 document
        /// whose name equals the old id. For example, renaming "[intro_a] Hi." to intro_b gives
        /// "[intro_b] Hi.", and each choice whose next link was "intro_a" now points to "intro_b".
        /// </summary>
        private void renameEntry(string entryName, string newID)
        {
            if (isAcceptableID(newID))
            {
                string oldID = getEntryID(entryName);

                if (this.dialogue != null && oldID != null)
                {
                    // Rename entry
                    XMLNode node = this.dialogue.getRoot().findChildByAttribute("name", entryName);
                    
                    if (node != null)
                    {
                        // getEntryTitle supplies the old title so only the bracketed part changes.
                        node.setAttribute("name", "[" + newID + "] " + getEntryTitle(entryName));
                    }
                    
                    // Update entries in atDeath results
                    List<XMLNode> nodes = this.dialogue.listNodesByAttribute("icon", "12", false);
                    
                    if (nodes != null && nodes.Count > 0)
                    {
                        for (int i = 0; i < nodes.Count; i++)
                        {
                            string name = nodes[i].getAttribute("name");
                            if (name != null && name.CompareTo(oldID) == 0)
                            {
                                nodes[i].setAttribute("name", newID);
                            }
                        }
                    }
                    
                    treeAnim.setTree(dialogue);
                }
            }
            
            gfx.requestFocus(treeAnim);
        }
        
        /// <summary>
        /// Deletes the selected entry folder and clears every next link that named it, leaving
        /// those documents with an empty name so getDialogue writes next="". The intro entry cannot
        /// be removed; trying plays CantUse and returns early.
        /// </summary>
        private void removeEntry()
        {
            if (this.dialogue != null)
            {
                XMLNode node = treeAnim.getSelectedNode();
                
                if (node != null)
                {
                    string entryID = getEntryID(node.getAttribute("name"));
                    
                    if (entryID.CompareTo("intro") == 0)
                    {
                        SoundDefines.playSound(Sound.CantUse, null, null);
                        
                        gfx.requestFocus(treeAnim);
                        
                        return;
                    }
                    
                    // The node is removed from its own parent, the cabinet when the entry folder
                    // menu was used.
                    node.getParent().removeChild(node);
                    
                    // Update entries in atDeath results
                    List<XMLNode> nodes = this.dialogue.listNodesByAttribute("icon", "12", false);
                    
                    if (nodes != null && nodes.Count > 0)
                    {
                        for (int i = 0; i < nodes.Count; i++)
                        {
                            string name = nodes[i].getAttribute("name");
                            if (name != null && name.CompareTo(entryID) == 0)
                            {
                                nodes[i].setAttribute("name", "");
                            }
                        }
                    }
                    
                    treeAnim.setTree(dialogue);
                }
            }
            
            gfx.requestFocus(treeAnim);
        }
        
        /// <summary>
        /// Builds the option list for EditNext: index 0 is always "(Clear)", followed by each entry
        /// id in tree order. addEntry also uses it to detect duplicate ids. For example, a dialogue
        /// with entries intro and intro_shop gives ["(Clear)", "intro", "intro_shop"].
        /// </summary>
        private List<string> listEntries()
        {
            List<string> entries = new List<string>();
            
            entries.Add("(Clear)");
            
            if (this.dialogue != null)
            {
                XMLNode node = this.dialogue.getRoot().getChild();
                int i = 0;
                while (i < this.dialogue.getRoot().countChildren())
                {
                    // getEntryID strips the "[id] title" name down to its id.
                    entries.Add(getEntryID(node.getAttribute("name")));
                    i++;
                    node = node.getNext();
                }
            }
            
            return entries;
        }
        
        /// <summary>
        /// Adds a choice to the selected entry folder, allowing at most three choices per entry; a
        /// fourth attempt plays CantUse. Each choice gets exactly three documents in a fixed order,
        /// response at index 0, result at 1 and next at 2, and getDialogue and the
        /// ChoiceDocumentEditValue handler rely on these positions.
        /// </summary>
        private void addChoice()
        {
            if (this.dialogue != null)
            {
                XMLNode node = treeAnim.getSelectedNode();
                
                if (node != null && node.countChildren() < 3)
                {
                    // Icons 9, 10, 11 and 12 mark choice folders, response, result and next
                    // documents, matching what loadDialogue builds from a file.
                    XMLNode choice = new XMLNode("folder");
                    choice.addAttribute("name", "Dialogue.");
                    choice.addAttribute("icon", "9");
                    choice.addAttribute("expanded", "true");
                    choice.addAttribute("selected", "false");
                    
                    XMLNode response = new XMLNode("document");
                    response.addAttribute("name", "Response.");
                    response.addAttribute("icon", "10");
                    response.addAttribute("selected", "false");
                    choice.addChild(response);

                    XMLNode result = new XMLNode("document");
                    // An empty name means the result or next link is unset. getDialogue writes it
                    // as an empty attribute.
                    result.addAttribute("name", "");
                    result.addAttribute("icon", "11");
                    result.addAttribute("selected", "false");
                    choice.addChild(result);
                    
                    XMLNode next = new XMLNode("document");
                    next.addAttribute("name", "");
                    next.addAttribute("icon", "12");
                    next.addAttribute("selected", "false");
                    choice.addChild(next);

                    node.addChild(choice);
                    
                    treeAnim.setTree(dialogue);
                }
                else
                {
                    SoundDefines.playSound(Sound.CantUse, null, null);
                }
            }
            
            gfx.requestFocus(treeAnim);
        }
        
        /// <summary>
        /// Removes the selected node from its parent. It is reached from the choice folder menu, so
        /// it deletes a whole choice together with its three documents.
        /// </summary>
        private void removeChoice()
        {
            if (this.dialogue != null)
            {
                XMLNode node = treeAnim.getSelectedNode();
                
                if (node != null && node.getParent() != null)
                {
                    node.getParent().removeChild(node);
                    
                    treeAnim.setTree(dialogue);
                }
            }
            
            gfx.requestFocus(treeAnim);
        }
        
        /// <summary>
        /// Replaces a node's display name and refreshes the tree. It is used for choice text and
        /// response text, which have no id prefix to keep.
        /// </summary>
        private void editName(XMLNode node, string name)
        {
            if (this.dialogue != null && node != null && name != null)
            {
                node.setAttribute("name", name);
                
                treeAnim.setTree(dialogue);
            }
            
            gfx.requestFocus(treeAnim);
        }
        
        /// <summary>
        /// Opens the custom document the tree event refers to. Only document nodes whose parent is
        /// named Custom are accepted. The file is read, its root is renamed to the file name, and
        /// its entries are rewritten as nested folders and documents in the internal tree form; a
        /// file that cannot be read leaves the editor unchanged.
        /// </summary>
        private void loadDialogue()
        {
            // getEventNode is used rather than the selection, so both the Edit menu item and a
            // direct tree access act on the node that raised the event.
            XMLNode node = treeAnim.getEventNode();
            
            if (node != null && node.getName() != null && node.getName().CompareTo("document") == 0 && node.getParent().getAttribute("name").CompareTo("Custom") == 0)
            {
                XMLTree loaded = Singletons.readModableData(node.getAttribute("name"), MOD_PATH);
                
                if (loaded != null)
                {
                    // Update cabinet name
                    loaded.getRoot().setOrAddAttribute("name", node.getAttribute("name"));

                    // Convert to internal format
                    string xmlString = "<cabinet name=\"" + loaded.getRoot().getAttribute("name") + "\" expanded=\"true\" selected=\"false\">\n";
                    // Each choices element becomes an entry folder named "[id] title". Its choice
                    // children become choice folders that hold three documents for response,
                    // result and next, in that order.
                    XMLNode entry = loaded.getRoot().getChild();
                    int nEntries = loaded.getRoot().countChildren();
                    for (int i = 0; i < nEntries; i++)
                    {
                        XMLNode choice = entry.getChild();
                        int nChoices = entry.countChildren();
                        if (nChoices > 0)
                        {
                            // Titles and responses are free text placed inside quoted attributes,
                            // so they pass through addEntities before being put into the XML
                            // string. Result and next values are inserted as they are.
                            xmlString += "  <folder name=\"[" + entry.getAttribute("id") + "] " + XMLTree.addEntities(entry.getAttribute("title")) + "\" icon=\"8\" expanded=\"true\" selected=\"false\">\n";
                            for (int j = 0; j < nChoices; j++)
                            {
                                // A choice missing result or next gets an empty value, the same
                                // unset state that addChoice creates.
                                string result = choice.getAttribute("result") ?? "";
                                string next = choice.getAttribute("next") ?? "";
                                
                                xmlString += "    <folder name=\"" + XMLTree.addEntities(choice.getAttribute("title")) + "\" icon=\"9\" expanded=\"true\" selected=\"false\">\n" +
                                                  "      <document name=\"" + XMLTree.addEntities(choice.getAttribute("response")) + "\" icon=\"10\" selected=\"false\"/>\n" +
                                                  "      <document name=\"" + result + "\" icon=\"11\" selected=\"false\"/>\n" +
                                                  "      <document name=\"" + next + "\" icon=\"12\" selected=\"false\"/>\n" +
                                                  "    </folder>\n";
                                
                                choice = choice.getNext();
                            }
                            xmlString += "  </folder>\n";
                        }
                        else
                        {
                            // An entry without choices becomes an empty, self-closed folder.
                            xmlString += "  <folder name=\"[" + entry.getAttribute("id") + "] " + XMLTree.addEntities(entry.getAttribute("title")) + "\" icon=\"8\" expanded=\"true\" selected=\"false\"/>\n";
                        }                        
                        entry = entry.getNext();
                    }
                    xmlString += "</cabinet>\n";
                    
                    // The file node and scroll line are remembered before the tree is replaced, so
                    // closing the dialogue can return to the same place in the browser.
                    this.selected = node;
                    this.firstLine = treeAnim.getFirstLine();
                    this.dialogue = new XMLTree(xmlString);
                    treeAnim.setTree(this.dialogue);
                    // The new dialogue tree starts scrolled to the top.
                    treeAnim.setFirstLine(0);
                    
                    // Create temporary player and area
                    Singletons.player = new Player("[DialogueTester]", new List<Heritage>(), Player.HeroType.NormalRogue);
                    Singletons.area = MapUtils.createArea(MapType.CellMap, MapSize.Small, 2, true);
                }
            }
        }
        
        /// <summary>
        /// Converts the shown tree back to dialogue XML, the reverse of loadDialogue: each entry
        /// folder becomes a choices element and each choice folder becomes a choice element whose
        /// response, result and next come from its children at indexes 0, 1 and 2. The root always
        /// names intro as its start entry. Returns null while no dialogue is open.
        /// </summary>
        private XMLTree getDialogue()
        {
            if (this.dialogue != null)
            {
                string xmlString = "<dialogue name=\"" + treeAnim.getTree().getRoot().getAttribute("name") + "\" entry=\"intro\">\n";
                XMLNode entry = treeAnim.getTree().getRoot().getChild();
                int nEntries = treeAnim.getTree().getRoot().countChildren();
                for (int i = 0; i < nEntries; i++)
                {
                    if (entry.getChild() != null)
                    {
                        // The folder name "[id] title" is split back into the id and title
                        // attributes; only the title goes through addEntities.
                        xmlString += "  <choices id=\"" + getEntryID(entry.getAttribute("name")) + "\" title=\"" + XMLTree.addEntities(getEntryTitle(entry.getAttribute("name"))) + "\">\n";
                        XMLNode choice = entry.getChild();
                        int nChoices = entry.countChildren();
                        for (int j = 0; j < nChoices; j++)
                        {
                            xmlString += "    <choice title=\"" + XMLTree.addEntities(choice.getAttribute("name")) + "\" response=\"" + XMLTree.addEntities(choice.getChild(0).getAttribute("name")) + "\" result=\"" + choice.getChild(1).getAttribute("name") + "\" next=\"" + choice.getChild(2).getAttribute("name") + "\"/>\n";
                            choice = choice.getNext();
                        }
                        xmlString += "  </choices>\n";
                    }
                    else
                    {
                        // Entries without choices are written as empty choices elements.
                        xmlString += "  <choices id=\"" + getEntryID(entry.getAttribute("name")) + "\" title=\"" + XMLTree.addEntities(getEntryTitle(entry.getAttribute("name"))) + "\"/>\n";
                    }
                    entry = entry.getNext();
                }
                xmlString += "</dialogue>\n";
                
                return new XMLTree(xmlString);
            }
            
            return null;
        }
        
        /// <summary>
        /// Builds a game Dialogue from the current editor tree, sets the entry to start from,
        /// attaches it to Singletons.player and shows it in the dialogue window. It runs only while
        /// a dialogue is open, so the player is the one loadDialogue created.
        /// </summary>
        private void testDialogue(string entry)
        {
            Rogue.Logic.Creatures.Dialogue dialogue = new Rogue.Logic.Creatures.Dialogue(getDialogue());
            dialogue.setEntry(entry);
            
            Singletons.player.setDialogue(dialogue);
            
            this.dialogueWindow.showDialogue(Singletons.player);
        }
        
        /// <summary>
        /// Writes the converted dialogue under the root's name, which loadDialogue set to the file
        /// name. A debug message is logged only when createCustomAsset reports success; nothing
        /// changes in the tree.
        /// </summary>
        private void saveDialogue()
        {
            if (this.dialogue != null)
            {
                string name = this.dialogue.getRoot().getAttribute("name");
                
                if (Singletons.createCustomAsset(name, MOD_PATH, getDialogue(), true))
                {
                    Debugger.debug(name + " saved.");
                }
            }
        }
        
        /// <summary>
        /// Moves the selected node one place among its siblings: dy below 0 moves it up, dy above 0
        /// moves it down. It serves both entry folders and choice folders. For example, with
        /// children A, B, C, moving A down removes it (B, C) and inserts it at index 1 (B, A, C).
        /// Moving past either end plays CantUse.
        /// </summary>
        private void moveNode(int dy)
        {
            if (this.dialogue != null)
            {
                XMLNode node = treeAnim.getSelectedNode();
                
                if (node != null && node.getParent() != null)
                {
                    int nodeIndex = node.getParent().indexOf(node);
                    
                    if (dy < 0 && nodeIndex > 0)
                    {
                        node.getParent().removeChild(node);
                        node.getParent().addChild(node, nodeIndex - 1);
                        
                        treeAnim.setTree(dialogue);
                    }
                    else if (dy > 0 && nodeIndex < node.getParent().countChildren() - 1)
                    {
                        node.getParent().removeChild(node);
                        node.getParent().addChild(node, nodeIndex + 1);

                        treeAnim.setTree(dialogue);
                    }
                    else
                    {
                        SoundDefines.playSound(Sound.CantUse, null, null);
                    }
                }
            }
            
            gfx.requestFocus(treeAnim);
        }

        /// <summary>
        /// Returns the text between a leading '[' and the first ']'. For example "[intro_a] Hello."
        /// has ']' at index 8, so Substring(1, 7) gives "intro_a". Names that do not start with '['
        /// or contain no ']' return null.
        /// </summary>
        private string getEntryID(string entryName)
        {
            if (entryName != null && entryName[0] == '[' && entryName.IndexOf(']') > 0)
            {
                return entryName.Substring(1, entryName.IndexOf(']') - 1);
            }
            return null;
        }

        /// <summary>
        /// Returns the text after the first ']' and the space that follows it. For "[intro_a]
        /// Hello.", ']' is at index 8, so the title starts at index 10 and is "Hello.". It returns
        /// null under the same conditions as getEntryID.
        /// </summary>
        private string getEntryTitle(string entryName)
        {
            if (entryName != null && entryName[0] == '[' && entryName.IndexOf(']') > 0)
            {
                return entryName.Substring(entryName.IndexOf(']') + 2);
            }
            return null;
        }

        /// <summary>
        /// Exports the Default folder's static dialogues into custom assets under their own names.
        /// With selected true, only nodes marked selected are exported, which is the multi-select
        /// path of the Export menu item. Names containing "/" are skipped, and the tree is rebuilt
        /// afterwards so new custom files appear.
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
        /// Prepares and shows the shared input box for a mode, or the select box for EditResult and
        /// EditNext. It needs a selected node and does nothing for Undefined. The mode is stored
        /// before the box opens so handleTextInput or handleSelectInput know how to apply the
        /// answer.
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
                        this.inputLabel.setText("Export dialogue as:");
                        string name = node.getAttribute("name");
                        // Only the text after the first "/" is offered as the export name; for
                        // example "npc/guard" is offered as "guard".
                        if (name.IndexOf("/") >= 0)
                        {
                            name = name.Substring(name.IndexOf("/") + 1);
                        }
                        this.inputAnim.setText(name);
                        this.inputAnim.setLimited(true);
                    }
                    else if (mode == EditorMode.Create)
                    {
                        this.inputLabel.setText("Create new dialogue:");
                        // Create is opened from the Custom folder menu; the name typed here
                        // becomes the new file name.
                        this.inputAnim.setText("npcCustom");
                        this.inputAnim.setLimited(true);
                    }
                    else if (mode == EditorMode.Rename)
                    {
                        this.inputLabel.setText("Rename dialogue as:");
                        this.inputAnim.setText(node.getAttribute("name"));
                        this.inputAnim.setLimited(true);
                    }
                    else if (mode == EditorMode.Copy)
                    {
                        this.inputLabel.setText("Copy dialogue as:");
                        this.inputAnim.setText(node.getAttribute("name"));
                        this.inputAnim.setLimited(true);
                    }
                    else if (mode == EditorMode.AddEntry)
                    {
                        this.inputLabel.setText("Add entry:");
                        this.inputAnim.setText("intro_");
                        this.inputAnim.setLimited(false);
                    }
                    else if (mode == EditorMode.EditEntry)
                    {
                        this.inputLabel.setText("Edit text:");
                        this.inputAnim.setText(getEntryTitle(node.getAttribute("name")));
                        this.inputAnim.setLimited(false);
                    }
                    else if (mode == EditorMode.RenameEntry)
                    {
                        string entry = getEntryID(node.getAttribute("name"));
                        // The intro entry cannot be renamed, matching the rule in isAcceptableID
                        // and removeEntry.
                        if (entry.CompareTo("intro") == 0)
                        {
                            SoundDefines.playSound(Sound.CantUse, null, null);
                            
                            gfx.requestFocus(treeAnim);
                            
                            return;
                        }
                        this.inputLabel.setText("Rename:");
                        this.inputAnim.setText(entry);
                        this.inputAnim.setLimited(false);
                    }
                    else if (mode == EditorMode.EditChoice)
                    {
                        this.inputLabel.setText("Edit text:");
                        this.inputAnim.setText(node.getAttribute("name"));
                        this.inputAnim.setLimited(false);
                    }
                    else if (mode == EditorMode.EditResponse)
                    {
                        this.inputLabel.setText("Edit text:");
                        this.inputAnim.setText(node.getAttribute("name"));
                        this.inputAnim.setLimited(false);
                    }
                    else if (mode == EditorMode.EditResult)
                    {
                        // Preselects the current result in the select box: an empty value selects
                        // index 0, and a value found in results selects its index. A value missing
                        // from results gives IndexOf -1, and the box is then not shown at all.
                        string entry = node.getAttribute("name");
                        
                        if (entry != null)
                        {
                            int index = 0;
                            if (entry.Length > 0)
                            {
                                index = results.IndexOf(entry);
                            }
                            if (index >= 0)
                            {
                                selectAnim.setData(results, index);
                                selectAnim.setVisible(true);
                            
                                gfx.requestFocus(selectAnim);
                            }
                        }
                        
                        // The select-box modes return here, so the caret and input box code below
                        // runs only for text modes.
                        return;
                    }
                    else if (mode == EditorMode.EditNext)
                    {
                        // Preselects the current next link in the list from listEntries. An empty
                        // value or an id no longer in the dialogue falls back to index 0,
                        // "(Clear)".
                        string entry = node.getAttribute("name");
                        
                        if (entry != null)
                        {
                            List<string> entries = listEntries();
                            int index = 0;
                            if (entry.Length > 0)
                            {
                                index = entries.IndexOf(entry);
                                if (index < 0)
                                {
                                    index = 0;
                                }
                            }
                            selectAnim.setData(entries, index);
                            selectAnim.setVisible(true);

                            gfx.requestFocus(selectAnim);
                        }
                        
                        return;
                    }    

                    // The caret is placed after the prefilled text, so typing appends to it.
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
        /// Applies the typed text for the current mode to the selected node. Nothing is done unless
        /// both the node's current name and the typed text are non-empty. For file modes the tree
        /// is rebuilt only when the Singletons call reports success. Focus always returns to the
        /// tree, and the FOCUS_LOST branch then hides the box and resets the mode.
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
                            // The two-name overload exports the selected static dialogue under the
                            // name the user typed.
                            if (Singletons.exportModableData(oldName, newName, MOD_PATH))
                            {
                                updateFileTree();
                            }
                        }
                        else if (this.mode == EditorMode.Create)
                        {
                            // A new file holds a single intro entry with no choices. Its root name
                            // is replaced by the file name when loadDialogue opens it.
                            string xmlString = "<dialogue name=\"undefined\" entry=\"intro\">\n" +
                                                    "  <choices id=\"intro\" title=\"Description.\"/>\n" +
                                                    "</dialogue>\n";

                            if (Singletons.createCustomAsset(newName, MOD_PATH, new XMLTree(xmlString), false))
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
                        else if (this.mode == EditorMode.AddEntry)
                        {
                            addEntry(newName);
                        }
                        else if (this.mode == EditorMode.EditEntry)
                        {
                            // oldName is the full "[id] title" name; editEntry keeps the id and
                            // replaces only the title.
                            editEntry(oldName, newName);
                        }
                        else if (this.mode == EditorMode.RenameEntry)
                        {
                            renameEntry(oldName, newName);
                        }
                        else if (this.mode == EditorMode.EditChoice)
                        {
                            editName(node, newName);
                        }
                        else if (this.mode == EditorMode.EditResponse)
                        {
                            editName(node, newName);
                        }
                    }
                }
            }
            
            gfx.requestFocus(treeAnim);
        }

        /// <summary>
        /// Writes the chosen option into the selected result or next document. Index 0 writes an
        /// empty value, which clears the link for "(Clear)" in the EditNext list and also for the
        /// first result string in the EditResult list; any other index writes the selected text.
        /// </summary>
        private void handleSelectInput()
        {
            if (this.mode == EditorMode.EditResult || this.mode == EditorMode.EditNext)
            {
                if (this.dialogue != null)
                {
                    XMLNode choice = treeAnim.getSelectedNode();
                    
                    if (choice != null)
                    {
                        if (this.selectAnim.getIndex() > 0)
                        {
                            choice.setAttribute("name", this.selectAnim.getSelection());
                        }
                        else
                        {
                            choice.setAttribute("name", "");
                        }
                        
                        treeAnim.setTree(this.dialogue);
                    }
                }
            }
            
            gfx.requestFocus(treeAnim);
        }
        
        /// <summary>
        /// Empties the selected document's name, the unset state for a result or next link.
        /// </summary>
        private void clearValue()
        {
            if (this.dialogue != null)
            {
                XMLNode node = treeAnim.getSelectedNode();
                
                if (node != null)
                {
                    node.setAttribute("name", "");
                    treeAnim.setTree(this.dialogue);
                }
            }
            
            gfx.requestFocus(treeAnim);
        }

        /// <summary>
        /// Opens a popup menu 4 pixels up and left of the event point, for example a click at (200,
        /// 150) places its corner at (196, 146), and moves focus into the menu.
        /// </summary>
        private void showPopupMenu(MenuAnim menuAnim, int x, int y)
        {
            menuAnim.setPosition(x - 4, y - 4);
            menuAnim.setVisible(true);

            gfx.requestFocus(menuAnim.getFocusTarget());
        }

        /// <summary>
        /// Central dispatcher for every event from the screen's children, branching first on the
        /// event kind and then on the action command, source or tree node. Menu command strings
        /// here must match those given to the MenuItems in the constructor.
        /// </summary>
        public void handleInputEvent(InputEvent e)
        {
            if (e.getID() == InputEvent.ACTION_EVENT)
            {
                string actionCommand = e.getText();

                // An action without command text comes from the input box being confirmed or from
                // the return button.
                if (actionCommand == null)
                {
                    // Text input or return button
                    if (e.getSource() == this.inputAnim)
                    {
                        handleTextInput();
                    }
                    // Return to title screen
                    else if (e.getSource() == returnButton)
                    {
                        // With a dialogue open, Return only closes it and goes back to the file
                        // browser; the in-memory edits are dropped because only saveDialogue
                        // writes them. With no dialogue open, it leaves the screen.
                        if (this.dialogue != null)
                        {
                            this.dialogue = null;
                            updateFileTree();

                            gfx.requestFocus(treeAnim);
                        }
                        else
                        {
                            Singletons.client.handleGUIEvent(GUIEvent.Return);
                        }
                    }
                }
                else if (actionCommand.CompareTo(FOCUS_TRAVERSE_FORWARD) == 0)
                {
                    // The tree and the return button are the only two focus stops, so forward and
                    // backward traversal both switch between them.
                    if (e.getSource() == this.treeAnim)
                    {
                        gfx.requestFocus(this.returnButton);
                    }
                    else if (e.getSource() == this.returnButton)
                    {
                        gfx.requestFocus(this.treeAnim);
                    }
                }
                else if (actionCommand.CompareTo(FOCUS_TRAVERSE_BACKWARD) == 0)
                {
                    if (e.getSource() == this.treeAnim)
                    {
                        gfx.requestFocus(this.returnButton);
                    }
                    else if (e.getSource() == this.returnButton)
                    {
                        gfx.requestFocus(this.treeAnim);
                    }
                }
                else if (actionCommand.CompareTo(FOCUS_TRAVERSE_ESCAPE) == 0)
                {
                    // Escape closes the innermost level first: the input box if it is showing,
                    // then the open dialogue, and only then the screen itself.
                    if (this.inputAnim.isVisible())
                    {
                        this.inputAnim.setText(null);
                        this.inputAnim.setVisible(false);

                        gfx.requestFocus(treeAnim);
                    }
                    else if (this.dialogue != null)
                    {
                        this.dialogue = null;
                        updateFileTree();

                        gfx.requestFocus(treeAnim);
                    }
                    else
                    {
                        Singletons.client.handleGUIEvent(GUIEvent.Return);
                    }
                }
                else if (actionCommand.CompareTo("DefaultCabinetRefresh") == 0)
                {
                    // Refresh drops the remembered file so the rebuilt tree has nothing
                    // re-selected.
                    this.selected = null;
                    this.firstLine = 0;
                    
                    updateFileTree();
                }
                else if (actionCommand.CompareTo("DefaultFolderExportAll") == 0)
                {
                    exportAll();
                }
                else if (actionCommand.CompareTo("CustomFolderCreateNew") == 0)
                {
                    showFileInput(EditorMode.Create);
                }
                else if (actionCommand.CompareTo("DefaultDocumentExport") == 0)
                {
                    // With more than one node selected, the selected static dialogues are exported
                    // under their own names; with a single node, the user is asked for a name
                    // first.
                    if (treeAnim.getSelectedNodes(false).Count > 1)
                    {
                        exportAll(true);
                    }
                    else
                    {
                        showFileInput(EditorMode.Export);
                    }
                }
                else if (actionCommand.CompareTo("CustomDocumentEdit") == 0)
                {
                    loadDialogue();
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

                    if (node != null)
                    {
                        if (node.getAttribute("name") != null)
                        {
                            // Selection memory is cleared after a successful delete so
                            // updateFileTree does not look for the removed file.
                            if (Singletons.deleteCustomAsset(node.getAttribute("name"), MOD_PATH))
                            {
                                this.selected = null;
                                this.firstLine = 0;
                                updateFileTree();
                            }
                        }
                    }
                    
                    gfx.requestFocus(treeAnim);
                }
                else if (actionCommand.CompareTo("CustomDocumentVerify") == 0)
                {
                    XMLNode node = treeAnim.getSelectedNode();

                    if (node != null)
                    {
                        if (node.getAttribute("name") != null)
                        {
                            if (Singletons.verifyCustomAsset(node.getAttribute("name"), MOD_PATH))
                            {
                                Debugger.debug("File " + node.getAttribute("name") + " verified.");
                            }
                        }
                    }
                    
                    gfx.requestFocus(treeAnim);
                }
                else if (actionCommand.CompareTo("DialogueCabinetAddEntry") == 0)
                {
                    showFileInput(EditorMode.AddEntry);
                }
                else if (actionCommand.CompareTo("DialogueCabinetCollapse") == 0)
                {
                    expandFileTree(false);
                }
                else if (actionCommand.CompareTo("DialogueCabinetExpand") == 0)
                {
                    expandFileTree(true);
                }
                else if (actionCommand.CompareTo("DialogueCabinetSave") == 0)
                {
                    saveDialogue();
                }
                else if (actionCommand.CompareTo("DialogueCabinetTest") == 0)
                {
                    // The cabinet menu always starts the test from the intro entry.
                    testDialogue("intro");
                }
                else if (actionCommand.CompareTo("EntryFolderEditText") == 0)
                {
                    showFileInput(EditorMode.EditEntry);
                }
                else if (actionCommand.CompareTo("EntryFolderAddChoice") == 0)
                {
                    addChoice();
                }
                else if (actionCommand.CompareTo("EntryFolderMoveUp") == 0)
                {
                    moveNode(-1);
                }
                else if (actionCommand.CompareTo("EntryFolderMoveDown") == 0)
                {
                    moveNode(1);
                }
                else if (actionCommand.CompareTo("EntryFolderRename") == 0)
                {
                    showFileInput(EditorMode.RenameEntry);
                }
                else if (actionCommand.CompareTo("EntryFolderDelete") == 0)
                {
                    removeEntry();
                }
                else if (actionCommand.CompareTo("EntryFolderTest") == 0)
                {
                    XMLNode node = treeAnim.getSelectedNode();
                    
                    // Depth 1 is an entry folder, so the test starts at that entry's id.
                    if (node != null && node.getDepth() == 1)
                    {
                        testDialogue(getEntryID(node.getAttribute("name")));
                    }
                }
                else if (actionCommand.CompareTo("ChoiceFolderEditText") == 0)
                {
                    showFileInput(EditorMode.EditChoice);
                }
                else if (actionCommand.CompareTo("ChoiceFolderMoveUp") == 0)
                {
                    moveNode(-1);
                }
                else if (actionCommand.CompareTo("ChoiceFolderMoveDown") == 0)
                {
                    moveNode(1);
                }
                else if (actionCommand.CompareTo("ChoiceFolderDelete") == 0)
                {
                    removeChoice();
                }
                else if (actionCommand.CompareTo("ChoiceDocumentEditText") == 0)
                {
                    showFileInput(EditorMode.EditResponse);
                }
                else if (actionCommand.CompareTo("ChoiceDocumentEditValue") == 0)
                {
                    XMLNode node = treeAnim.getSelectedNode();
                    
                    if (node != null && node.getParent() != null)
                    {
                        // The document's position inside its choice decides what is edited: index
                        // 1 is the result and index 2 the next link, the order addChoice and
                        // loadDialogue create. The response at index 0 uses a different menu.
                        if (node.getParent().indexOf(node) == 1)
                        {
                            showFileInput(EditorMode.EditResult);
                        }
                        else if (node.getParent().indexOf(node) == 2)
                        {
                            showFileInput(EditorMode.EditNext);
                        }
                    }
                }
                else if (actionCommand.CompareTo("ChoiceDocumentClearValue") == 0)
                {
                    clearValue();
                }
            }
            else if (e.getID() == InputEvent.KEY_PRESSED)
            {
                // Shortcuts work only while a dialogue is open and Ctrl is held, or Shift when
                // running in the Unity editor.
                if (this.dialogue != null && (gfx.ctrlPressed() || (Application.isEditor && gfx.shiftPressed())))
                {
	                KeyCode keyCode = e.getKey().keyCode;
	                
	                if (keyCode == KeyCode.R)
	                {
                        XMLNode node = treeAnim.getSelectedNode();
                        
                        if (node != null)
                        {
                            // Depth 0 is the cabinet and tests from intro; depth 1 tests from the
                            // selected entry. Deeper nodes do nothing.
                            if (node.getDepth() == 0)
                            {
                                testDialogue("intro");
                            }
                            else if (node.getDepth() == 1)
                            {
                                testDialogue(getEntryID(node.getAttribute("name")));
                            }
                        }
	                }
	                else if (keyCode == KeyCode.S)
	                {
                        saveDialogue();
                    }
                }
            }
            else if (e.getID() == InputEvent.MOUSE_RELEASED)
            {
                // Selection confirmed
                if (e.getSource() == this.selectAnim && e.getButton() == InputEvent.RIGHT_BUTTON)
                {
                    handleSelectInput();
                }
            }
            else if (e.getID() == InputEvent.TREE_ACCESSED)
            {
                // Accessing a tree node opens it only in browser mode; loadDialogue itself ignores
                // anything that is not a custom document.
                if (this.dialogue == null)
                {
                    loadDialogue();
                }
            }
            else if (e.getID() == InputEvent.MENU_TRIGGERED)
            {
                XMLNode node = treeAnim.getEventNode();
                
                // The popup menu is chosen by node kind (cabinet, folder or document) and by
                // whether a dialogue is open. Editing menus for folders and documents appear only
                // when exactly one node is selected.
                if (node != null && node.getName() != null)
                {
                    // Show default/custom cabinet menu
                    if (node.getName().CompareTo("cabinet") == 0)
                    {
                        if (this.dialogue != null)
                        {
                            showPopupMenu(this.dialogueCabinetMenu, e.getX(), e.getY());
                        }
                        else
                        {
                            showPopupMenu(this.defaultCabinetMenu, e.getX(), e.getY());
                        }
                    }
                    // Show default/custom dialogue menu
                    else if (node.getName().CompareTo("folder") == 0)
                    {
                        if (this.dialogue != null)
                        {
                            if (treeAnim.getSelectedNodes(false).Count == 1)
                            {
                                // Inside a dialogue, folders at depth 1 are entries and deeper
                                // folders are choices.
                                if (node.getDepth() == 1)
                                {
                                    showPopupMenu(this.entryFolderMenu, e.getX(), e.getY());
                                }
                                else
                                {
                                    showPopupMenu(this.choiceFolderMenu, e.getX(), e.getY());
                                }
                            }
                        }
                        else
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
                    }
                    else if (node.getName().CompareTo("document") == 0)
                    {
                        if (this.dialogue != null)
                        {
                            if (treeAnim.getSelectedNodes(false).Count == 1)
                            {
                                // The first child of a choice folder is its response document.
                                if (node.getParent().getChild() == node)
                                {
                                    showPopupMenu(this.choiceDocumentMenu0, e.getX(), e.getY());
                                }
                                else
                                {
                                    showPopupMenu(this.choiceDocumentMenu1, e.getX(), e.getY());
                                }
                            }
                        }
                        else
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
            }
            else if (e.getID() == InputEvent.FOCUS_LOST)
            {
                // Input has closed
                if (e.getSource() == this.inputAnim)
                {
                    // Closing either box by moving focus away always resets the mode, so a later
                    // confirm cannot apply a stale edit.
                    this.mode = EditorMode.Undefined;
                    this.inputAnim.setVisible(false);
                }
                else if (e.getSource() == this.selectAnim)
                {
                    this.mode = EditorMode.Undefined;
                    this.selectAnim.setVisible(false);
                }
                else
                {
                    // For other sources, a pending focus request is cancelled only when gfx
                    // reports no focus requester.
                    if (gfx.getFocusRequester() == null)
                    {
                        gfx.cancelFocusRequest();
                    }
                }
            }
        }
    }
}
