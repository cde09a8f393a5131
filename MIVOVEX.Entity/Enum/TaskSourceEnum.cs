/*
 * Document source codes with ShowName labels. All (-1) is only the default tasksource filter in
 * list requests, while Unknown (0) is the default source on PrintRecordEntity.
 */
using MIVOVEX.Common;

namespace MIVOVEX.Entity.Enum
{
    /// <summary>
    /// 单据来源 0 未知  1管家婆  2掌上管家婆  3 物联通
    /// </summary>
    public enum TaskSourceEnum
    {
        [ShowName("全部")]
        All = -1,

        [ShowName("未知来源")]
        Unknown = 0,

        [ShowName("管家婆软件")]
        GRASP = 1,

        [ShowName("掌上管家婆")]
        ZSGJP = 2,

        [ShowName("物联通")]
        WLT = 3
    }
}
