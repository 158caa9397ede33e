namespace Jaldalin.Gfx
{
    /* 
     * struct for simple but convenient MenuItem class
     */
    public struct MenuItem
    {
        public string title;
        public string action;


        /* constructor */
        public MenuItem(string title = null, string action = null)
        {
            this.title = title;
            this.action = action;
        }
    }
}
