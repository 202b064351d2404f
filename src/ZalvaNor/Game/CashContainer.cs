namespace ZalvaNor.Game
{
    /// <summary>
    /// 记录创建出来的现金容器
    /// </summary>
    public class CashContainer : SceneObject
    {
    }
}
