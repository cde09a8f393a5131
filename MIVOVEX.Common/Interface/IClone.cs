namespace MIVOVEX.Common
{
    /// <summary>
    /// 可克隆标记接口（实体的深拷贝由 MIVOVEX.Entity.CloneEntity.Clone 完成）
    /// </summary>
    public interface IClone
    {
    }
}
