/*
 * Reads and writes key=value settings in the [SysSet] section of SysSet.ini in the program folder,
 * without the Windows profile API. Every read or write loads the whole file and locates the key
 * with FindKey. A write then saves the full file again as UTF-8. Both happen under one lock, so
 * calls within this process never interleave.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace MIVOVEX.Common
{
    /// <summary>
    /// 系统设置 INI 文件读写（程序目录下 SysSet.ini 的 [SysSet] 节，纯托管实现）
    /// </summary>
    public static class INIHelper
    {
        /// <summary>
        /// 节名
        /// </summary>
        private const string Section = "SysSet";

        /// <summary>
        /// INI 文件路径（程序所在目录）
        /// </summary>
        private static readonly string IniPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SysSet.ini");

        /// <summary>
        /// Guards the whole read-modify-write cycle; a lock statement coordinates threads within
        /// this process only.
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// 读取设置，未设置或为空时返回空字符串
        /// </summary>
        /// <param name="key">键</param>
        /// <returns>值</returns>
        public static string ReadSysSetIni(string key)
        {
            // Uses an empty string as the default, so an unset key and an empty value both come
            // back as "".
            return ReadSysSetIni(key, string.Empty);
        }

        /// <summary>
        /// 读取设置，未设置或为空时返回默认值
        /// </summary>
        /// <param name="key">键</param>
        /// <param name="defaultValue">默认值</param>
        /// <returns>值</returns>
        public static string ReadSysSetIni(string key, string defaultValue)
        {
            lock (locker)
            {
                List<string> lines = ReadLines();
                int sectionEnd;
                // Reads ignore sectionEnd; only the key's line index matters.
                int index = FindKey(lines, key, out sectionEnd);
                if (index < 0)
                {
                    return defaultValue;
                }
                string line = lines[index];
                // Everything after the first '=' is the value, with surrounding spaces trimmed;
                // for example, a=b=c reads as b=c.
                string value = line.Substring(line.IndexOf('=') + 1).Trim();
                // An empty value counts as unset, so "Port=" returns defaultValue.
                return string.IsNullOrEmpty(value) ? defaultValue : value;
            }
        }

        /// <summary>
        /// 写入设置（键不存在时新增，节不存在时新建）
        /// </summary>
        /// <param name="key">键</param>
        /// <param name="value">值</param>
        public static void WriteSysSetIni(string key, string value)
        {
            lock (locker)
            {
                List<string> lines = ReadLines();
                int sectionEnd;
                int index = FindKey(lines, key, out sectionEnd);
                // A null value is written as an empty entry, which a later read reports as the
                // default.
                string line = key + "=" + (value ?? string.Empty);
                if (index >= 0)
                {
                    lines[index] = line;
                }
                else if (sectionEnd >= 0)
                {
                    // Inserting at sectionEnd puts the key right after the section's last
                    // non-blank line, ahead of any trailing blank lines and the next header.
                    lines.Insert(sectionEnd, line);
                }
                else
                {
                    // With no [SysSet] header in the file, a new section is appended at the end.
                    lines.Add("[" + Section + "]");
                    lines.Add(line);
                }
                // The file is saved again in full each time; lines that were not changed,
                // including other sections, are written back as they were read.
                File.WriteAllLines(IniPath, lines, Encoding.UTF8);
            }
        }

        /// <summary>
        /// 读取文件的所有行，文件不存在时为空
        /// </summary>
        private static List<string> ReadLines()
        {
            // A missing file behaves like an empty one, so reads return defaults and the first
            // write creates the file.
            if (!File.Exists(IniPath))
            {
                return new List<string>();
            }
            return new List<string>(File.ReadAllLines(IniPath, Encoding.UTF8));
        }

        /// <summary>
        /// 在节内查找键所在的行，找不到返回 -1；sectionEnd 为节末尾（新键插入处），节不存在时为 -1
        /// </summary>
        private static int FindKey(List<string> lines, string key, out int sectionEnd)
        {
            // Stays -1 unless a [SysSet] header is found, which WriteSysSetIni uses to decide
            // whether to add a new section.
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string text = lines[i].Trim();
                // A trimmed line wrapped in square brackets is treated as a section header.
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    if (inSection)
                    {
                        // Reaching the next header after [SysSet] means the key is absent;
                        // sectionEnd keeps the position after the section's last non-blank line.
                        return -1;
                    }
                    // The section name is matched ignoring case and the spaces inside the
                    // brackets, so "[ sysset ]" counts.
                    inSection = string.Equals(text.Substring(1, text.Length - 2).Trim(), Section, StringComparison.OrdinalIgnoreCase);
                    if (inSection)
                    {
                        // The first insertion point is directly below the header, which applies
                        // when the section has no entries yet.
                        sectionEnd = i + 1;
                    }
                    continue;
                }
                if (!inSection)
                {
                    continue;
                }
                int pos = text.IndexOf('=');
                // pos > 0 skips lines without '=' and lines starting with it; the key name is
                // compared ignoring case and surrounding spaces.
                if (pos > 0 && string.Equals(text.Substring(0, pos).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    // The first matching line wins; later duplicates of the same key are neither
                    // read nor updated.
                    return i;
                }
                // Blank lines do not move the insertion point, so a new key goes before any
                // trailing blank lines of the section.
                if (text.Length > 0)
                {
                    sectionEnd = i + 1;
                }
            }
            return -1;
        }
    }
}
