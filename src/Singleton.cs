/// <summary>
/// Builds one T with new() on the first read of instance and calls Init. Release only drops the
/// reference, without Dispose, so the next read builds and inits a fresh T.
/// </summary>
public abstract class Singleton<T> where T : class, new()
{
    private static T m_instance;

    public abstract void Dispose();

    public static T instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new T();
                if (m_instance != null)
                    (m_instance as Singleton<T>).Init();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// 手动释放 注意一个是单例 第二是静态
    /// </summary>
    public static void Release()
    {
        if (m_instance != null)
        {
            m_instance = null;
        }
    }

    public virtual void Init()
    {

    }
}
