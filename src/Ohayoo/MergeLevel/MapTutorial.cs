namespace Ohayoo.MergeLevel
{
    /// <summary>
    /// Tutorials of a level map. The shop has a single scene and no map, so there is nothing to set
    /// up.
    /// </summary>
    public class MapTutorial
    {
        public void Init()
        {
        }
    }
}
