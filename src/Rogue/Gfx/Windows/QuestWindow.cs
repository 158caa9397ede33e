/*
 * A side panel pages through a list of quest offers. Each page shows a description, an icon, a
 * confirmation check box and an accept button. The accept button is enabled only while the box is
 * checked, and while it is checked the prev/next paging buttons are disabled and dimmed. Accepting
 * charges any gold fee, closes the panel through the escape path, logs the acceptance and starts
 * the quest. Keyboard focus cycles through the check box, paging buttons and accept button, and
 * leaves to the outside targets passed to show.
 */
using System.Collections.Generic;
using UnityEngine;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Rogue.Logic.Dungeons;

namespace Rogue.Gfx.Windows;

public class QuestWindow : WindowAnim, InputListener {
    private List<QuestData> quests;
    /// <summary>
    /// Index into quests of the page being shown. showQuest wraps it at both ends.
    /// </summary>
    private int quest;
    private TextAnim description;
    private ImageAnim questIcon;
    private CheckBoxAnim confirmBox;
    private ButtonAnim acceptButton;
    private ButtonAnim prevButton;
    private ButtonAnim nextButton;
    /// <summary>
    /// Focus targets outside this panel, used when traversal leaves through either end.
    /// </summary>
    private AnimObject focusForward;
    private AnimObject focusBackward;

    public QuestWindow()
      : base("QuestWindow", null, 772, 0, 480, 620, AnimObject.Align.TopLeft) {
        this.setVisible(false);
        this.description = new TextAnim("Description", 24, 20, null, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.TopLeft);
        this.addChild(this.description);
        this.questIcon = new ImageAnim("QuestIcon", "rogue/images/interface/questIcons", 0, 100, 8, 4, AnimObject.Align.Bottom);
        this.questIcon.setScale(0.75f);
        this.addChild(this.questIcon);
        this.confirmBox = new CheckBoxAnim("ConfirmBox", null, 0, 66, 300, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.Bottom, false);
        this.confirmBox.setTintColor(ColorDefines.ORANGE);
        this.confirmBox.addInputListener(this);
        this.confirmBox.setEnabled(true);
        this.addChild(this.confirmBox);
        this.acceptButton = new ButtonAnim("AcceptButton", null, 0, 16, 300, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.Bottom);
        this.acceptButton.addInputListener(this);
        this.acceptButton.setEnabled(false);
        this.addChild(this.acceptButton);
        this.prevButton = new ButtonAnim("PrevButton", "rogue/images/interface/prevButton", 16, 16, 60, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.BottomLeft);
        this.prevButton.addInputListener(this);
        this.prevButton.setEnabled(false);
        this.prevButton.setVisible(false);
        this.addChild(this.prevButton);
        this.nextButton = new ButtonAnim("NextButton", "rogue/images/interface/nextButton", 16, 16, 60, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.BottomRight);
        this.nextButton.addInputListener(this);
        this.nextButton.setEnabled(false);
        this.nextButton.setVisible(false);
        this.addChild(this.nextButton);
    }

    /// <summary>
    /// Forward traversal into the panel always lands on the check box.
    /// </summary>
    public AnimObject getForwardFocusTarget() => this.confirmBox;

    /// <summary>
    /// Backward traversal enters at the last active control: the next button if it is shown and
    /// enabled, else the accept button if enabled, else the check box.
    /// </summary>
    public AnimObject getBackwardFocusTarget() {
        if (this.nextButton.isVisible() && this.nextButton.isEnabled())
            return this.nextButton;
        return this.acceptButton.isEnabled() ? (AnimObject) this.acceptButton : (AnimObject) this.confirmBox;
    }

    public void show(List<QuestData> quests, AnimObject focusForward, AnimObject focusBackward, bool wideParent) {
        // A null or empty list leaves the panel as it was. Otherwise it resets to the first quest,
        // unchecks the box and disables accept.
        if (quests == null || quests.Count <= 0)
            return;
        this.quests = quests;
        this.quest = 0;
        this.focusForward = focusForward;
        this.focusBackward = focusBackward;
        // The panel's x is 852 beside a wide parent and 772 otherwise.
        this.setX(wideParent ? 852 : 772);
        this.description.setText(quests[this.quest].desc, this.getWidth() - 56);
        this.questIcon.setImageIndex((int) quests[this.quest].icon, 0, 0);
        this.confirmBox.setText(quests[this.quest].checkDesc, 8);
        this.acceptButton.setText(quests[this.quest].acceptDesc);
        this.setVisible(true);
        this.confirmBox.setChecked(false);
        this.acceptButton.setEnabled(false);
        // Paging buttons appear only with two or more quests. With a single quest they are hidden,
        // disabled and dimmed to 0.2.
        if (quests.Count > 1) {
            this.prevButton.setEnabled(true);
            this.prevButton.setVisible(true);
            this.prevButton.setOpacity(1f);
            this.nextButton.setEnabled(true);
            this.nextButton.setVisible(true);
            this.nextButton.setOpacity(1f);
        }
        else {
            this.prevButton.setEnabled(false);
            this.prevButton.setVisible(false);
            this.prevButton.setOpacity(0.2f);
            this.nextButton.setEnabled(false);
            this.nextButton.setVisible(false);
            this.nextButton.setOpacity(0.2f);
        }
    }

    private void showQuest(int quest) {
        // Out-of-range indices wrap around. With 3 quests, -1 becomes 2 and 3 becomes 0.
        if (quest < 0)
            quest = this.quests.Count - 1;
        if (quest >= this.quests.Count)
            quest = 0;
        this.quest = quest;
        this.description.setText(this.quests[this.quest].desc, this.getWidth() - 56);
        this.questIcon.setImageIndex((int) this.quests[this.quest].icon, 0, 0);
        this.confirmBox.setText(this.quests[this.quest].checkDesc, 8);
        this.acceptButton.setText(this.quests[this.quest].acceptDesc);
    }

    public override void handleInputEvent(InputEvent e) {
        // An action event that carries text is a focus command. One without text is a button
        // press.
        if (e.getID() == InputEvent.ACTION_EVENT) {
            string text = e.getText();
            if (text != null) {
                if (text.CompareTo(AnimObject.FOCUS_TRAVERSE_FORWARD) == 0) {
                    if (e.getSource() == this.confirmBox) {
                        // Forward from the check box goes to prev if paging is enabled, else to
                        // accept if it is enabled, else out of the panel.
                        if (this.prevButton.isEnabled())
                            AnimObject.gfx.requestFocus(this.prevButton);
                        else if (this.acceptButton.isEnabled())
                            AnimObject.gfx.requestFocus(this.acceptButton);
                        else
                            AnimObject.gfx.requestFocus(this.focusForward);
                    }
                    else if (e.getSource() == this.acceptButton) {
                        AnimObject.gfx.requestFocus(this.focusForward);
                    }
                    else {
                        // Forward from prev goes to next. Forward from next, like forward from
                        // accept, leaves the panel.
                        if (e.getSource() == this.prevButton) {
                            AnimObject.gfx.requestFocus(this.nextButton);
                            return;
                        }
                        if (e.getSource() != this.nextButton)
                            return;
                        AnimObject.gfx.requestFocus(this.focusForward);
                    }
                }
                else if (text.CompareTo(AnimObject.FOCUS_TRAVERSE_BACKWARD) == 0) {
                    // Backward from the check box leaves the panel. Backward from accept or prev
                    // returns to the check box, and backward from next goes to prev.
                    if (e.getSource() == this.confirmBox) {
                        AnimObject.gfx.requestFocus(this.focusBackward);
                    }
                    else if (e.getSource() == this.acceptButton) {
                        AnimObject.gfx.requestFocus(this.confirmBox);
                    }
                    else if (e.getSource() == this.prevButton) {
                        AnimObject.gfx.requestFocus(this.confirmBox);
                    }
                    else {
                        if (e.getSource() != this.nextButton)
                            return;
                        AnimObject.gfx.requestFocus(this.prevButton);
                    }
                }
                else if (text.CompareTo(AnimObject.FOCUS_TRAVERSE_ESCAPE) == 0) {
                    ((InputListener) this.getParent()).handleInputEvent(e);
                    // The escape command is first handled by the parent, cast to InputListener,
                    // and then focus returns to the game screen.
                    AnimObject.gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
                }
                else {
                    // Only the CHECK command from the check box is handled here. It enables accept
                    // to match the box. When paging buttons are shown, they are disabled and
                    // dimmed to 0.2 while the box is checked, and restored to 1 otherwise.
                    if (text.CompareTo(AnimObject.FOCUS_TRAVERSE_CHECK) != 0 || e.getSource() != this.confirmBox)
                        return;
                    this.acceptButton.setEnabled(this.confirmBox.isChecked());
                    if (!this.prevButton.isVisible())
                        return;
                    float pagingOpacity = this.confirmBox.isChecked() ? 0.2f : 1f;
                    this.prevButton.setEnabled(!this.confirmBox.isChecked());
                    this.prevButton.setOpacity(pagingOpacity);
                    this.nextButton.setEnabled(!this.confirmBox.isChecked());
                    this.nextButton.setOpacity(pagingOpacity);
                }
            }
            else {
                if (e.getSource() == this.acceptButton) {
                    // A positive acceptCost must be paid in gold. If the coins can't be removed,
                    // the player is told, a sound plays and the quest does not start.
                    if (this.quests[this.quest].acceptCost > 0) {
                        if (Singletons.player.getItemArray().removeGoldCoins(this.quests[this.quest].acceptCost)) {
                            Statistics.inc(Statistic.GOLD_SPENT, this.quests[this.quest].acceptCost);
                            ((TownWindow) this.getParent()).updateStatusTexts();
                            SoundDefines.playSound(Sound.UseCoins, null, null);
                        }
                        else {
                            Singletons.combatLog.println(Localization.getString(StrCat.GUILogs, Localization.CANT_AFFORD_FEE), false);
                            SoundDefines.playSound(Sound.CantUse, null, null);
                            return;
                        }
                    }
                    // Closing goes through the escape branch before the acceptance is logged and
                    // the quest starts.
                    this.handleInputEvent(new InputEvent(InputEvent.ACTION_EVENT, e.getSource(), AnimObject.FOCUS_TRAVERSE_ESCAPE));
                    Singletons.combatLog.println(this.quests[this.quest].acceptLog, false);
                    Singletons.startQuest(this.quests[this.quest]);
                }
                else if (e.getSource() == this.prevButton) {
                    this.showQuest(this.quest - 1);
                }
                else {
                    if (e.getSource() != this.nextButton)
                        return;
                    this.showQuest(this.quest + 1);
                }
            }
        }
        else {
            // Key presses and repeats are handled only when a player exists. North and south act
            // as backward and forward traversal, while east and west page only when the matching
            // button is enabled.
            if (e.getID() == InputEvent.KEY_PRESSED || e.getID() == InputEvent.KEY_HELD_DOWN) {
                if (Singletons.player == null)
                    return;
                switch (KeyConfig.getKey(e.getKey().keyCode)) {
                    case KeyConfig.Key.Move_N:
                        this.handleInputEvent(new InputEvent(InputEvent.ACTION_EVENT, e.getSource(), AnimObject.FOCUS_TRAVERSE_BACKWARD));
                        return;
                    case KeyConfig.Key.Move_E:
                        if (!this.nextButton.isEnabled())
                            return;
                        this.showQuest(this.quest + 1);
                        return;
                    case KeyConfig.Key.Move_S:
                        this.handleInputEvent(new InputEvent(InputEvent.ACTION_EVENT, e.getSource(), AnimObject.FOCUS_TRAVERSE_FORWARD));
                        return;
                    case KeyConfig.Key.Move_W:
                        if (!this.prevButton.isEnabled())
                            return;
                        this.showQuest(this.quest - 1);
                        return;
                    default:
                        return;
                }
            }
            else if (e.getID() == InputEvent.MOUSE_PRESSED && e.getButton() == InputEvent.LEFT_BUTTON) {
                // A left press returns without closing when its x is below a threshold that
                // depends on the source: 475 for prev, 85 for next, 400 otherwise. A press at or
                // past the threshold closes the current town window and refocuses the town window.
                if (e.getX() < (e.getSource() == this.prevButton ? 475 : (e.getSource() == this.nextButton ? 85 : 400)))
                    return;
                Singletons.townWindow.hideCurrentWindow();
                AnimObject.gfx.requestFocus(Singletons.townWindow.getFocusTarget());
            }
            else {
                if (e.getID() != InputEvent.FOCUS_LOST)
                    return;
                // On focus loss, a pending focus request is cancelled when there is no requester
                // or when the requester is the game screen's target. Any other requester keeps its
                // request.
                if (AnimObject.gfx.getFocusRequester() == null)
                    AnimObject.gfx.cancelFocusRequest();
                else {
                    if (AnimObject.gfx.getFocusRequester() != Singletons.gameScreen.getFocusTarget(true))
                        return;
                    AnimObject.gfx.cancelFocusRequest();
                }
            }
        }
    }
}
