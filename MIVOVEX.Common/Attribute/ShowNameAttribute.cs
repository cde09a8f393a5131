using System;

namespace MIVOVEX.Common
{
    /// <summary>
    /// 枚举项的显示名称，由 EnumUtility 读取
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class ShowNameAttribute : Attribute
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="name">显示名称</param>
        public ShowNameAttribute(string name)
        {
            Name = name;
        }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string Name { get; private set; }
    }
}
