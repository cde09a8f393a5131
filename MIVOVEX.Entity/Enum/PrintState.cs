/*
 * Print outcome codes. All (-1) is the default printstatus filter in the list request types, which
 * keeps it apart from Fail (0).
 */
using System.ComponentModel;

namespace MIVOVEX.Entity.Enum
{
    public enum PrintState
    {
        [Description(" 全部")]
        All = -1,
        [Description(" 失败")]
        Fail = 0,

        [Description(" 成功")]
        Success = 1,

        [Description(" 打印中")]
        InPrint = 2
    }
}
