/// <summary>
/// 堆元素的比较与查找接口
/// </summary>
public interface ICompareFind
{
    int CompareTo(object obj);

    bool FindTo(object obj);
}
