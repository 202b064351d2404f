namespace Ohayoo.RDCenter.uGUI
{
    /// <summary>
    /// Values a window's opener hands to its view, under a string key of the window.
    /// </summary>
    public class UIUserData
    {
        public int userID;
        public long userLong;
        public string userString;
        public int userNumber;
        public float userFloat;
        public object userObject;
        public UnityEngine.Object userUnityObj;

        internal void CopyFrom(UIUserData other)
        {
            userID = other.userID;
            userLong = other.userLong;
            userString = other.userString;
            userNumber = other.userNumber;
            userFloat = other.userFloat;
            userObject = other.userObject;
            userUnityObj = other.userUnityObj;
        }
    }
}
