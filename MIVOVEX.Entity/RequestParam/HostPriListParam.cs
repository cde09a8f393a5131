/*
 * Same filter shape as ExtendPriListParam, plus extnickname. printstatus and tasksource default to
 * -1 (All), since a default of 0 would mean Fail and Unknown.
 */
using MIVOVEX.Entity.Enum;
using System;

namespace MIVOVEX.Entity.RequestParam
{
    [Serializable]
    public class HostPriListParam
    {
        public string upid { get; set; }

        public string extnickname{ get; set; }

        public int printstatus { get; set; } = (int)PrintState.All;

        /// <summary>
        /// 单据来源
        /// </summary>
        public int tasksource { get; set; } = (int)TaskSourceEnum.All;
    }
}
