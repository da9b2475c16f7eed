namespace Core.Classes.Platform
{
    //the static caches a game fills while it loads start empty for each new game
    public static class CacheObjects
    {
        /// <summary>
        /// Called by every GameBase constructor, because these static dictionaries outlive a game
        /// instance.
        /// </summary>
        public static void init()
        {
            GameRoot.textures.Clear();
            GameRoot.textures_info.Clear();
            GameRoot.fonts.Clear();
            GameRoot.packs_info.Clear();
        }
    }
}
