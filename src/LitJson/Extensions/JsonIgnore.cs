using System;

namespace LitJson.Extensions
{
    /// <summary>
    /// 序列化忽略。
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class JsonIgnore : Attribute
    {
    }
}
