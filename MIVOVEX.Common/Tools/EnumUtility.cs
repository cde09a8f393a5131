/*
 * Maps enum members to display names by reflection. Each public static field is read as an int and
 * named by its ShowNameAttribute, or by the field name when it has none. Both public methods share
 * the private field-level lookup, so they always agree.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MIVOVEX.Common
{
    /// <summary>
    /// 枚举工具（显示名称取自 [ShowName]，没有时取枚举项名称）
    /// </summary>
    public static class EnumUtility
    {
        /// <summary>
        /// 枚举转字典：值 → 显示名称
        /// </summary>
        /// <param name="enumType">枚举类型</param>
        /// <returns>字典</returns>
        public static Dictionary<int, string> ToDictionary(Type enumType)
        {
            var dic = new Dictionary<int, string>();
            foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                // Add throws ArgumentException when two members share a value, e.g. A = 1 and B =
                // 1.
                dic.Add(Convert.ToInt32(field.GetValue(null)), GetShowName(field));
            }
            return dic;
        }

        /// <summary>
        /// 取枚举值的显示名称，值未定义时返回空字符串
        /// </summary>
        /// <param name="enumType">枚举类型</param>
        /// <param name="value">枚举值</param>
        /// <returns>显示名称</returns>
        public static string GetShowName(Type enumType, int value)
        {
            foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                // The first matching field returned by GetFields wins, so an aliased value gets
                // that member's name.
                if (Convert.ToInt32(field.GetValue(null)) == value)
                {
                    return GetShowName(field);
                }
            }
            return string.Empty;
        }

        private static string GetShowName(FieldInfo field)
        {
            var attr = (ShowNameAttribute)Attribute.GetCustomAttribute(field, typeof(ShowNameAttribute));
            return attr != null ? attr.Name : field.Name;
        }
    }
}
