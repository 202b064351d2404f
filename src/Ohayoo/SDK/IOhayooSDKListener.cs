namespace Ohayoo.SDK
{
    /// <summary>
    /// One SDK module of OhayooSdkUtils: told when the SDK is ready and when the wrapper goes away.
    /// </summary>
    public interface IOhayooSDKListener
    {
        void OnInit();

        void OnDestroy();
    }
}
