using Ohayoo.RDCenter.uGUI;

namespace ZalvaNor.Game
{
    /// <summary>
    /// User data of RackPanel; userID is the selected item.
    /// </summary>
    public class RackPageData : UIUserData
    {
    }

    /// <summary>
    /// User data of RackItemPanel; userID is the item shown.
    /// </summary>
    public class RackItemPageData : UIUserData
    {
    }
}
