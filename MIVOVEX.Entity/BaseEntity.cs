/*
 * Gives every entity a common base that implements IClone, and adds a Clone extension that
 * deep-copies any BaseEntity by serializing it to memory and reading it back.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace MIVOVEX.Entity
{
    [Serializable]
    public class BaseEntity : MIVOVEX.Common.IClone
    {

    }

    /// <summary>
    /// 克隆扩展方法
    /// </summary>
    [Serializable]
    public static class CloneEntity
    {
        public static T Clone<T>(this T entity) where T : BaseEntity
        {
            // A null entity returns default(T), which is null for these classes, instead of
            // throwing.
            if (entity == null)
            {
                return default(T);
            }
            using (MemoryStream ms = new MemoryStream())
            {
                // Built from the runtime type, not T, so a derived object cloned through a
                // base-typed variable keeps its own type and fields.
                DataContractSerializer serializer = new DataContractSerializer(entity.GetType());
                serializer.WriteObject(ms, entity);
                // Rewinds to the start before reading; without it ReadObject would begin at the
                // end of the stream.
                ms.Position = 0;
                return (T)serializer.ReadObject(ms);
            }
        }
    }
}
