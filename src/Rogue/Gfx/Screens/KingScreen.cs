/*
 * Shows the closing screen after a win: paintings slide in, a story text fades in, then a verdict
 * and two buttons appear. The constructor builds the children and their mutators while the screen
 * is hidden. setVisible(true) resets them and restarts the paintings mover and the summary
 * blender, whose first step waits as long as the whole paintings sequence. When the blender ends,
 * handleAnimEvent either shows the verdict at once or starts the verdict dialogue. A SET_VERDICT
 * action from that dialogue also shows the verdict. Both paths end in showButtons, whose buttons
 * send Logout or DeleteHero to the client.
 */
using System;

using Jaldalin;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Jaldalin.Utils;

using Rogue.Logic.Creatures;
using Rogue.Gfx.Windows;

using UnityEngine;
using Color=UnityEngine.Color;


namespace Rogue.Gfx.Screens {



/** * This the laste screen of the game, which is shown when the game is won. */
public class KingScreen : LayerAnim, AnimListener, InputListener {


/// <summary>
/// X offset where the paintings come to rest after sliding sideways; the last mutations pass it by
/// 8, fall back 4 short, pass it by 2, then settle on it.
/// </summary>
private const int PAINTING_X = 500;

private ImageAnim paintings;
private Mutator paintingsMover;
private TextAreaAnim summaryArea;
private Mutator summaryBlender;
private ButtonAnim logoutButton;
private Mutator logoutMover;
private ButtonAnim newGameButton;
private Mutator newGameMover;
/// <summary>
/// Kept hidden until the summary blender finishes, so the verdict never covers the fading story
/// text.
/// </summary>
private DialogueWindow dialogueWindow;


/** * Creates a new king screen. */
public KingScreen()
  : base("KingScreen", 0, 0, AnimObject.screenWidth, AnimObject.screenHeight,
         Align.TopLeft) {
  
  // Runs before any child field is assigned; the hidden branch of the override only stops music,
  // so no null field is touched.
  setVisible(false);
  
  // create paintings
  paintings = new ImageAnim("Paintings", "rogue/images/interface/paintings",
                            0, 0, 2, 1, Align.Center);
  paintings.addAnimListener(this);
  paintings.setVisible(false);
  addChild(paintings);
  
  // assign mutators to the paintings
  paintingsMover = new Mutator(paintings);
  // Mutation lengths add up to 17600: a hold above the screen, a slow drop to y 4, a short bounce
  // to -2, 1 and 0, a long hold, then a sideways slide with its own bounce.
  paintingsMover.addMutation(new Mutation(2000, new Position(0, -AnimObject.screenHeight),
                                          new Position(0, -AnimObject.screenHeight)));
  paintingsMover.addMutation(new Mutation(8000, new Position(0, -AnimObject.screenHeight),
                                          new Position(0,  4)));
  paintingsMover.addMutation(new Mutation( 100, new Position(0, 4), new Position(0, -2)));
  paintingsMover.addMutation(new Mutation(  50, new Position(0, -2), new Position(0, 1)));
  paintingsMover.addMutation(new Mutation(  50, new Position(0, 1), new Position(0, 0)));
  paintingsMover.addMutation(new Mutation(6000, new Position(0, 0), new Position(0, 0)));
  paintingsMover.addMutation(new Mutation(1200, new Position( 0, 0), new Position(PAINTING_X+8, 0)));
  paintingsMover.addMutation(new Mutation( 100, new Position(PAINTING_X+8, 0),
                                                new Position(PAINTING_X-4, 0)));
  paintingsMover.addMutation(new Mutation(  50, new Position(PAINTING_X-4, 0),
                                                new Position(PAINTING_X+2, 0)));
  paintingsMover.addMutation(new Mutation(  50, new Position(PAINTING_X+2, 0),
                                                new Position(PAINTING_X, 0)));
  
  // create a text window for the summary
  summaryArea = new TextAreaAnim("SummaryArea", null, -400, -136, 800, 20, FontDefines.DEFAULT_FONT,
                                 26, Align.Center);
  summaryArea.setTintColor(ColorDefines.ORANGE);
  summaryArea.addInputListener(this);
  summaryArea.addAnimListener(this);
  addChild(summaryArea);
  
  // create mutator for the summary area
  summaryBlender = new Mutator(summaryArea);
  // A flat step as long as the whole paintings sequence, so the story text starts fading only
  // after the paintings have settled. With the later steps the blender runs 17600 + 25000 = 42600.
  summaryBlender.addMutation(new Mutation(paintingsMover.getLength(),0,0));
  summaryBlender.addMutation(new Mutation(8000, 0.0f, 0.2f));
  summaryBlender.addMutation(new Mutation(6000, 0.2f, 0.4f));
  summaryBlender.addMutation(new Mutation(4000, 0.4f, 0.6f));
  summaryBlender.addMutation(new Mutation(2000, 0.6f, 1.0f));
  summaryBlender.addMutation(new Mutation(5000, 1.0f, 1.0f));
  
  // create dialogue window
  dialogueWindow = new DialogueWindow(-400,
                                  100 + (AnimObject.screenHeight - AnimObject.gfx.defaultHeight) / 2,
                                  Align.Bottom);
  // The y offset keeps the window centred on screens of other heights: with a screen height of 800
  // and a default height of 600 it is 100 + 200 / 2 = 200.
  dialogueWindow.addInputListener(this);
  dialogueWindow.setVisible(false);
  addChild(dialogueWindow);
  
  // create buttons
  logoutButton = new ButtonAnim("LogoutButton", null, 10, 12, 300, FontDefines.DEFAULT_FONT, 26, Align.BottomLeft);
  logoutButton.addInputListener(this);
  logoutButton.setText(Localization.getString(StrCat.Buttons, "Logout"));
  addChild(logoutButton);
  logoutMover = new Mutator(logoutButton);
  // Slides the button from a y offset of minus its own height to 12, its resting position;
  // setVisible puts it at that start point so the slide begins there.
  logoutMover.addMutation(new Mutation(400, new Position(10, -logoutButton.getHeight()),
                                      new Position(10, 12)));
  newGameButton = new ButtonAnim("NewGameButton", null, 10, 12, 300, FontDefines.DEFAULT_FONT,
                                 26, Align.BottomRight);
  newGameButton.addInputListener(this);
  newGameButton.setText(Localization.getString(StrCat.Buttons, "Start a new game"));
  addChild(newGameButton);
  newGameMover = new Mutator(newGameButton);
  newGameMover.addMutation(new Mutation(400, new Position(10, -newGameButton.getHeight()),
                                       new Position(10, 12)));
}



/** * Enables or disables all child objects on this screen. */
public override void setEnabled(bool enabled) {
  // Disabled screens are drawn at half opacity so they look inactive, and full opacity returns
  // when they are enabled again.
  setEnabled(enabled, true);
  setOpacity(enabled ? 1.0f : 0.5f, true);
}



/** * Makes this screen visible or invisible. */
public override void setVisible(bool visible) {
  base.setVisible(visible);
  
  if(visible) {
    
    // enable this screen
    setEnabled(true);
    
    // reset paintings
    paintings.setImageIndex(Singletons.player.isFemale() ? 1 : 0, 0, 0);
    // Stopping first makes start replay from the first mutation even if an earlier showing left it
    // mid-way. The position set next matches that first mutation, so no frame shows the paintings
    // at an old place. The image index was set to 1 for a female player and 0 otherwise.
    paintingsMover.stop();
    paintingsMover.start();
    paintings.setPosition(0, -AnimObject.screenHeight);
    paintings.setVisible(true);
    
    // reset summary blender
    summaryBlender.stop();
    summaryBlender.start();
    
    // reset summary area
    summaryArea.setOpacity(0.0f);
    summaryArea.setVisible(true);
    // Returns null when the player or the king singleton is missing.
    summaryArea.setText(createStoryString());
    
    // reset dialogue
    dialogueWindow.hide();
    // Both calls are needed so a verdict or dialogue left from an earlier showing is not seen
    // again.
    dialogueWindow.setVisible(false);
    
    // reset buttons
    logoutButton.setPosition(10, -logoutButton.getHeight());
    logoutButton.setVisible(false);
    newGameButton.setPosition(10, -newGameButton.getHeight());
    newGameButton.setVisible(false);
    
    // play hero screen music
    SoundDefines.playMusic(Music.HeroScreen);
    
    // change background
    Singletons.client.setBackground(Background.LoginScreen);
    
  } else {
    
    // stop music
    SoundDefines.stopMusic();
    
  }
}



/** * Shows the buttons on this screen. */
private void showButtons() {
  // Swaps the story for the final summary. Enabling again undoes the disable from an earlier
  // button press.
  summaryArea.setText(createSummaryString());
  
  // update logout button
  logoutButton.setEnabled(true);
  logoutButton.setVisible(true);
  logoutMover.start();
  
  // update new game button
  newGameButton.setEnabled(true);
  newGameButton.setVisible(true);
  newGameMover.start();
    
  // Focus goes to the new game button so the keyboard can use it at once.
  gfx.requestFocus(newGameButton);
}



/** * Handles the events of this screen. */
public void handleAnimEvent(AnimEvent e) {
  
  // check whether the fade out is effect animation
  if(e.getID() == AnimEvent.ANIM_ENDED &&
     e.getMutator() == summaryBlender) {
    
    // check whether the player has reached completion
    if(Singletons.player.isCompleted(Player.GameEvent.VERDICT)) {
      // The verdict was already decided, so it is shown directly without repeating the dialogue.
      dialogueWindow.showVerdict();
      showButtons();
    } else {
      // The dialogue's choices come back through handleInputEvent as action texts, where
      // SET_VERDICT ends it.
      Singletons.player.setDialogue(new Dialogue("mainQuestVerdict"));
      dialogueWindow.showDialogue(Singletons.player);
    }
    
  }
  
}



/** * Handles the input events of all AnimObjects on this screen. */
public void handleInputEvent(InputEvent e) {
  
  // check if the user selected a dialogue option
  if(e.getID() == InputEvent.ACTION_EVENT) {
    // A non-null text carries a focus move or a dialogue choice; a null text means a button was
    // pressed.
    string id = e.getText();
    if(id != null) {
      if(id.CompareTo(AnimObject.FOCUS_TRAVERSE_FORWARD) == 0) {
        // Tab order cycles logout, new game, summary area, and back to whichever button is
        // visible, logout first.
        if(e.getSource() == logoutButton) gfx.requestFocus(newGameButton);
        else if(e.getSource() == newGameButton) gfx.requestFocus(summaryArea);
        else if(e.getSource() == summaryArea) {
          if(logoutButton.isVisible()) gfx.requestFocus(logoutButton);
          else if(newGameButton.isVisible()) gfx.requestFocus(newGameButton);
        }
      } else if(id.CompareTo(AnimObject.FOCUS_TRAVERSE_BACKWARD) == 0) {
        // Reverse cycle; from the summary area new game is tried before logout.
        if(e.getSource() == logoutButton) gfx.requestFocus(summaryArea);
        else if(e.getSource() == newGameButton) gfx.requestFocus(logoutButton);
        else if(e.getSource() == summaryArea) {
          if(newGameButton.isVisible()) gfx.requestFocus(newGameButton);
          else if(logoutButton.isVisible()) gfx.requestFocus(logoutButton);
        }
      } else if(id.CompareTo("SET_CRUEL") == 0) {
        // The three choices are only logged here; only SET_VERDICT changes the screen.
        Debugger.debug("Cruel choice");
      } else if(id.CompareTo("SET_FAIR") == 0) {
        Debugger.debug("Fair choice");
      } else if(id.CompareTo("SET_GENTLE") == 0) {
        Debugger.debug("Gentle choice");
      } else if(id.CompareTo("SET_VERDICT") == 0) {
        dialogueWindow.showVerdict();
        showButtons();
      }
    } else {
      // Each button disables itself before dispatching, so a second press cannot send the same
      // event again.
      if(e.getSource() == logoutButton) {
        logoutButton.setEnabled(false);
        Singletons.client.handleGUIEvent(GUIEvent.Logout);
      } else if(e.getSource() == newGameButton) {
        newGameButton.setEnabled(false);
        Singletons.client.handleGUIEvent(GUIEvent.DeleteHero);
      }
    }
    // Action events stop here so they never reach the key and focus checks below.
    return;
  }
  
  // check if we need to scroll
  if(e.getID() == InputEvent.KEY_PRESSED ||
     e.getID() == InputEvent.KEY_HELD_DOWN) {
    // Scroll keys pressed while a button has focus are passed to the summary area, but only when
    // its scroll bar is showing.
    if(AnimObject.gfx.getFocusOwner() is ButtonAnim && ScrollBarAnim.isScrollKey(e.getKey().keyCode)) {
      if(summaryArea.isScrollBarVisible()) {
        summaryArea.handleInputEvent(e);
        return;
      }
    }
  }
  
  // switch the focus back to the current focus owner if possible.
  //   (A hacky fix for not being able to type "w" while walking with
  //   the left mouse button pressed)
  if(e.getID() == InputEvent.FOCUS_LOST) {
    // The focus request is cancelled only when no object is asking for focus.
    if(AnimObject.gfx.getFocusRequester() == null) {
      AnimObject.gfx.cancelFocusRequest();
    }
  }
  
}



/** * Creates the story string as shown on the king screen. */
private string createStoryString() {
  // Titles follow each character's gender; the story takes the king title, the hero title and the
  // king's name.
  if(Singletons.player != null && Singletons.king != null) {
    string kingTitle = (Singletons.king.isFemale()) ? "Queen" : "King";
    string heroTitle = (Singletons.player.isFemale()) ? "Queen" : "King";
    return Localization.getString(StrCat.DeathScreen,
                                     Localization.KING_SCREEN_STORY,
                                     kingTitle, heroTitle,
                                     Singletons.king.getLocalizedName());
  }
  return null;
}



/** * Creates the text string as shown on the king screen. */
private string createSummaryString() {
  
  if(Singletons.player != null && Singletons.king != null) {
    string heroTitle = (Singletons.player.isFemale()) ? "Queen" : "King";
    // Counts gold held plus gold spent, for example 300 held and 1200 spent give 1500.
    int goldCoins  = Singletons.player.getCombinedGoldCoins()
                   + Statistics.get(Statistic.GOLD_SPENT);
    int turnsToKey = Statistics.get(Statistic.TURNS_PLAYED);
    string summary = Localization.getString(StrCat.DeathScreen,
                                     Localization.KING_SCREEN_SUMMARY,
                                     heroTitle + " " + Singletons.player.getName(),
                                     Singletons.player.getVerdictTitle(),
                                     Localization.getPronounString(Pronoun.He),
                                     goldCoins,
                                     turnsToKey,
                                     Localization.getPronounString(Pronoun.his));
    // Returns null when either singleton is missing, as does the story string.
    return DeathScreen.createSummaryString(summary);
  }
  return null;
}



}



}
