namespace Tetris
{
    /// <summary>
    /// Points at the live object of the mini-game's current copy. The Tetris prefab is instantiated
    /// for each play and destroyed after it, so its parts bind themselves when they wake and unbind
    /// when they are destroyed: no object of an old copy is left behind.
    /// </summary>
    public static class Singleton<T> where T : class
    {
        private static T s_instance;

        /// <summary>
        /// Null while no copy of the game is awake.
        /// </summary>
        public static T Instance
        {
            get { return s_instance; }
        }

        /// <summary>
        /// A newer copy replaces the one bound before it.
        /// </summary>
        public static void Bind(T instance)
        {
            s_instance = instance;
        }

        /// <summary>
        /// Only the bound object unbinds, so an old copy destroyed late does not clear a newer one.
        /// </summary>
        public static void Unbind(T instance)
        {
            if (ReferenceEquals(s_instance, instance))
            {
                s_instance = null;
            }
        }
    }
}
