namespace Main
{
    /// <summary>
    /// Test hooks for the editor and for test heroes named "[DungeonTester]". Main.Rogue calls
    /// editorTestInit once after loading in the editor and hands unmatched chat lines to
    /// handleDebugCommand; the game screen calls handleTestEvent on F5. The debug command set
    /// itself is not part of this code base, so no line is consumed here and the hooks change
    /// nothing.
    /// </summary>
    public static class Tester
    {
        /// <summary>
        /// Runs once when loading has finished in the editor. There is no test setup to make.
        /// </summary>
        public static void editorTestInit()
        {
        }

        /// <summary>
        /// Returns true when the chat line was a debug command and has been handled, so the
        /// caller must not broadcast it. No command is known, so every line is left to the
        /// caller.
        /// </summary>
        public static bool handleDebugCommand(string message)
        {
            return false;
        }

        /// <summary>
        /// The F5 test event of the game screen. No test is defined for it.
        /// </summary>
        public static void handleTestEvent()
        {
        }
    }
}
