using System.Collections.Generic;

namespace Ohayoo.Merge.Tutorial.Data
{
    /// <summary>
    /// Objects shown live above the mask (through the dynamic camera), or moved there when move is
    /// set (item[0] only).
    /// </summary>
    public class OTutorialDynamic
    {
        public bool move;

        public float delay;

        /// <summary>
        /// GameObject.Find paths.
        /// </summary>
        public List<string> item = new List<string>();
    }
}
