/*
 * Shows a title screen with a loading bar whose indicator grows as loading steps report their
 * index. Each call to updateLoadIndicator takes the sum of the table entries up to that index and
 * divides it by the sum of all entries. The result goes to the indicator material's _Cutoff value.
 * The same call compares the time since the last call with that step's entry and logs gaps over
 * 20.
 */
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Jaldalin.Utils;
using System;
using UnityEngine;

namespace Rogue.Gfx.Screens
{
public class LoadingScreen : LayerAnim,InputListener
{
    /// <summary>
    /// Expected length of each loading step, compared with elapsed Sequencer time; entry 0 is never
    /// read.
    /// </summary>
    private static int[] LOAD_TIMES = { 
        0, 19, 19, 333, 21, 23, 16, 333, 333, 333, 333, 265, 333, 241, 333, 333, // 0-15
        252, 333, 88, 88, 105, 333}; // 16-21
    private ImageAnim indicator;
    /// <summary>
    /// -1 marks that no call has happened yet, so the first call only records the time.
    /// </summary>
    private long lastUpdateTime = -1;

    public LoadingScreen(String version)
        : base("LoadingScreen", 0, 0, AnimObject
        .screenWidth, AnimObject.screenHeight, AnimObject.Align
        .TopLeft)
    {
        // Safe before the children exist, since the hidden branch only calls the base method.
        setVisible(false);

        // create rogue image
        ImageAnim rogueImage = new ImageAnim("GameTitle",
            ImageDefines.getGameTitle(), 0, 40, 1, 1, AnimObject.Align.Top);
        addChild(rogueImage);

        // create version string
        TextAnim versionLabel = new TextAnim("VersionLabel", 0, 40 + 80,
            version, FontDefines.DEFAULT_FONT, 20, AnimObject.Align.Top);
        versionLabel.setTintColor(ColorDefines.ORANGE);
        addChild(versionLabel);

        // create rogue label
        TextAnim rogueLabel = new TextAnim("LoadingLabel", 0, 115,
            Localization.getString(StrCat.Labels,
            Localization.LOADING_SCREEN_DESC), FontDefines.DEFAULT_FONT,
            20, AnimObject.Align.Bottom);
        addChild(rogueLabel);

        // create loading bar
        ImageAnim loadingBar = new ImageAnim("LoadingBar",
            "rogue/images/interface/loadingBar", 0, 40,
            AnimObject.Align.Bottom);
        addChild(loadingBar);

        // create indicator
        indicator = new ImageAnim("LoadIndicator",
            "rogue/images/interface/loadIndicator", 0, 14, AnimObject.Align.Top);
        indicator.setShader((Shader)Resources.Load("rogue/shaders/HealthShader"));
        // As a child of the bar, the indicator is placed relative to the bar, 14 below its top.
        loadingBar.addChild(indicator);
    }
    public override void setVisible(bool visible)
    {
        base.setVisible(visible);
        if (visible)
        {
            // change background
            Singletons.client.setBackground(Background.LoginScreen);
        }
    }
    public void updateLoadIndicator(int index)
    {
        if (lastUpdateTime == -1)
        {
            lastUpdateTime = Sequencer.getCurrentTime();
        }
        else if (index > 0 && index < LOAD_TIMES.Length)
        {

			long currentTime = Sequencer.getCurrentTime();
			// For example, entry 4 is 21; if 50 passed, deltaTime is -29 and the gap is logged.
			int deltaTime = LOAD_TIMES[index] - (int)(currentTime - lastUpdateTime);
			if (Math.Abs(deltaTime) > 20)
			{
			    Debugger.debug("Load time differs more than 20ms (delta time = "
                     + deltaTime + ", index = " + index + ", load time = "
                     + (currentTime - lastUpdateTime) + ").");
			}
            // Not updated for index 0 or out-of-range indexes, so the next gap spans those calls.
            lastUpdateTime = currentTime;
        }
        int maxLoadTime = getMaxLoadTime();
        int loadTime = getLoadTime(index);
        // For example, index 3 gives 19 + 19 + 333 = 371 of 4467, about 0.083; the last index
        // gives 1.0, and index 0 or any out-of-range index gives 0.
        float indicatorValue = (loadTime < maxLoadTime)
            ? (float) loadTime / (float) maxLoadTime : 1.0f;

        indicator.getMaterial().SetFloat("_Cutoff", indicatorValue);
    }
    private int getMaxLoadTime()
    {
        // Sum of entries 1 to 21, which is 4467.
        return getLoadTime(LOAD_TIMES.Length - 1);
    }
    private int getLoadTime(int index)
    {
        if (index > 0 && index < LOAD_TIMES.Length)
        {
            int loadTime = 0;
            // Starts at 1, so index 0 adds nothing.
            for (int i = 1; i <= index; i++)
            {
                loadTime += LOAD_TIMES[i];
            }
            return loadTime;
        }
        return 0;
    }
    public void handleInputEvent(InputEvent e)
    {

    }
}
}
