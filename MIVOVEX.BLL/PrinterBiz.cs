/*
 * Drives the shared-printer features: hosts register and share printers, extension machines find
 * and join them, and both sides list print tasks. Every method packs its arguments into a payload,
 * names a "TorPrinter" or "PriTaskQuy" operation with an HTTP verb, and returns SendApi's
 * ApiResult unchanged. Identifiers flow between calls: upid values name host printers in the
 * detail, remark, sharing and task calls, and spid values name extension printers and join
 * requests. The paged task lists wrap a typed filter in PageRequest. No state is kept between
 * calls.
 */
using System.Collections.Generic;
using MIVOVEX.Entity.ResponseParam;
using MIVOVEX.Common.API;
using MIVOVEX.Entity.RequestParam;
using MIVOVEX.Entity.Enum;
using MIVOVEX.Common;

namespace MIVOVEX.BLL
{
    /// <summary>
    /// 打印机任务
    /// </summary>
    public class PrinterBiz
    {
        #region 添加共享主打印机

        /// <summary>
        /// 添加共享主打印机
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public ApiResult<bool> InitHostPrinter(HostPrinterParam param)
        {
            // The HostPrinterParam built by the caller is posted as is, and only a bool comes
            // back.
            return SendApi.HttpRequestFunc<bool>("TorPrinter", "InitHostPrinter", MethodEnum.Post, param);
        }
        #endregion

        #region 引导完成
        /// <summary>
        /// 引导完成
        /// </summary>
        /// <returns></returns>
        public ApiResult<bool> GuideComplete()
        {
            // Post with no payload, so the operation name alone marks the setup guide as finished.
            return SendApi.HttpRequestFunc<bool>("TorPrinter", "GuideComplete", MethodEnum.Post, null);
        }
        #endregion

        #region 获取主打印机列表

        /// <summary>
        /// 获取主打印机列表
        /// </summary>
        /// <param name="cpucode"></param>
        /// <param name="mac"></param>
        /// <returns></returns>
        public ApiResult<List<HostPriRespParam>> QueryHostPrinterList(string cpucode, string mac)
        {
            // The filter pairs the CPU code with a MAC address, both supplied by the caller, and
            // goes out with Get.
            HostQueryParam param = new HostQueryParam();
            param.cpucode = cpucode;
            param.mac = mac;
            return SendApi.HttpRequestFunc<List<HostPriRespParam>>("TorPrinter", "QueryHostPrinterList", MethodEnum.Get, param);
        }

        #endregion

        #region 获取主机打印机详情

        /// <summary>
        /// 获取主机打印机详情
        /// </summary>
        /// <param name="upid"></param>
        /// <returns></returns>
        public ApiResult<HostPriRespParam> QueryHostPrinterInfo(string upid)
        {
            // Putting the upid in an anonymous object sends it under the upid key. HostQuickShared
            // below sends the same id as a bare string instead.
            return SendApi.HttpRequestFunc<HostPriRespParam>("TorPrinter", "QueryHostPrinterInfo", MethodEnum.Get, new { upid = upid });
        }

        #endregion

        #region 编辑主机打印机备注

        /// <summary>
        /// 编辑主机打印机备注
        /// </summary>
        /// <param name="upid"></param>
        /// <param name="remark"></param>
        /// <returns></returns>
        public ApiResult<bool> SetHostPrinterRemark(string upid, string remark)
        {
            // Host and extension remarks share SetRemarkParam, whose id field holds a upid here
            // and a spid in SetExtendPrinterRemark.
            SetRemarkParam para = new SetRemarkParam();
            para.id = upid;
            para.remark = remark;
            return SendApi.HttpRequestFunc<bool>("TorPrinter", "SetHostPrinterRemark", MethodEnum.Put, para);
        }

        #endregion

        #region 快速共享

        /// <summary>
        /// 快速共享
        /// </summary>
        /// <param name="upid"></param>
        /// <returns></returns>
        public ApiResult<HostPriRespParam> HostQuickShared(string upid)
        {
            // Sharing and unsharing return a HostPriRespParam rather than a bool, the same type as
            // QueryHostPrinterInfo.
            return SendApi.HttpRequestFunc<HostPriRespParam>("TorPrinter", "HostQuickShared", MethodEnum.Put, upid);
        }

        #endregion

        #region 快速取消共享
        /// <summary>
        /// 快速取消共享
        /// </summary>
        /// <param name="upid"></param>
        /// <returns></returns>
        public ApiResult<HostPriRespParam> HostCancelShared(string upid)
        {
            return SendApi.HttpRequestFunc<HostPriRespParam>("TorPrinter", "HostCancelShared", MethodEnum.Put, upid);
        }
        #endregion

        #region 获取主打印机下加入的扩展打印机列表

        /// <summary>
        /// 获取主打印机下加入的扩展打印机列表
        /// </summary>
        /// <param name="upid"></param>
        /// <returns></returns>
        public ApiResult<List<PriExtendRespParam>> QueryPriExtendList(string upid)
        {
            // Lists the extension printers under one host printer, using the same upid key as the
            // detail query.
            return SendApi.HttpRequestFunc<List<PriExtendRespParam>>("TorPrinter", "QueryPriExtendList", MethodEnum.Get, new { upid = upid });
        }
        #endregion

        #region 操作入网请求
        /// <summary>
        /// 操作入网请求
        /// </summary>
        /// <param name="spid"></param>
        /// <param name="isPass"></param>
        /// <returns></returns>
        public ApiResult<bool> AuditJionRequest(string spid, bool isPass)
        {
            // isPass carries the decision on the join request named by spid. DeleteJionRequest
            // removes such a request by the same id.
            PriJionAuditParam para = new PriJionAuditParam();
            para.spid = spid;
            para.isPass = isPass;
            return SendApi.HttpRequestFunc<bool>("TorPrinter", "AuditJionRequest", MethodEnum.Put, para);
        }

        #endregion

        #region 删除入网请求
        /// <summary>
        /// 删除入网请求
        /// </summary>
        /// <param name="spid"></param>
        /// <returns></returns>
        public ApiResult<bool> DeleteJionRequest(string spid)
        {
            // Delete also sends its id in an anonymous object, under the spid key.
            return SendApi.HttpRequestFunc<bool>("TorPrinter", "DeleteJionRequest", MethodEnum.Delete, new { spid = spid });
        }
        #endregion

        #region 获取扩展打印机列表
        /// <summary>
        /// 获取扩展打印机列表
        /// </summary>
        /// <returns></returns>
        public ApiResult<List<ExtendPriRespParam>> QueryExtendPriterList()
        {
            // No payload, so nothing here selects the machine whose extension printers are listed.
            return SendApi.HttpRequestFunc<List<ExtendPriRespParam>>("TorPrinter", "QueryExtendPriterList", MethodEnum.Get, null);
        }
        #endregion

        #region 获取扩展机打印机详情
        /// <summary>
        /// 获取扩展机打印机详情
        /// </summary>
        /// <param name="spid"></param>
        /// <returns></returns>
        public ApiResult<ExtendPriRespParam> QueryExtendPriterInfo(string spid)
        {
            // Fetches the details of one extension printer, keyed by spid as in the join calls.
            return SendApi.HttpRequestFunc<ExtendPriRespParam>("TorPrinter", "QueryExtendPriterInfo", MethodEnum.Get, new { spid = spid });
        }
        #endregion

        #region 编辑扩展机打印机备注
        /// <summary>
        /// 编辑扩展机打印机备注
        /// </summary>
        /// <param name="spid"></param>
        /// <param name="remark"></param>
        /// <returns></returns>
        public ApiResult<bool> SetExtendPrinterRemark(string spid, string remark)
        {
            SetRemarkParam para = new SetRemarkParam();
            para.id = spid;
            para.remark = remark;
            return SendApi.HttpRequestFunc<bool>("TorPrinter", "SetExtendPrinterRemark", MethodEnum.Put, para);
        }
        #endregion

        #region 通过云打印机编号查找主机详细
        /// <summary>
        /// 通过云打印机编号查找主机详细
        /// </summary>
        /// <param name="printercode"></param>
        /// <returns></returns>
        public ApiResult<SearchHostPriRespParam> SearchYunPrinterInfo(string printercode)
        {
            // Looks up a host printer by its cloud printer number under the printercode key, and
            // returns a search type rather than HostPriRespParam.
            return SendApi.HttpRequestFunc<SearchHostPriRespParam>("TorPrinter", "SearchYunPrinterInfo", MethodEnum.Get, new { printercode = printercode });
        }
        #endregion

        #region 扩展机联网(加入打印机)
        /// <summary>
        /// 扩展机联网
        /// </summary>
        /// <returns></returns>
        public ApiResult<ExtendJionRespParam> ExtendJionPriterList(ExtendJionPriParam param)
        {
            // Posts the join request built by the caller and returns an ExtendJionRespParam rather
            // than a bool.
            return SendApi.HttpRequestFunc<ExtendJionRespParam>("TorPrinter", "ExtendJionPriterList", MethodEnum.Post, param);
        }
        #endregion

        #region 任务重做灌入

        /// <summary>
        /// 任务重做灌入
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public ApiResult<bool> RetryExtendPrint(List<string> param)
        {
            // Switches to the PriTaskQuy group, and the list of strings is posted as the whole
            // payload for the redo.
            return SendApi.HttpRequestFunc<bool>("PriTaskQuy", "RetryExtendPrint", MethodEnum.Post, param);
        }
        #endregion

        #region 主打印任务列表

        /// <summary>
        /// 主打印任务列表
        /// </summary>
        /// <param name="pageIndex">当前页号（从 1 开始计数）</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="upid">主打印机编码</param>
        /// <param name="extnickname">扩展机昵称</param>
        /// <param name="printstatus">打印状态（-1 全部，0 未下单，1 已下单，4 已发打印，5 待确认打印，7 打印完成，8 打印失败）</param>
        /// <param name="tasksource">任务来源（-1 全部，1 腾讯文档，2 桌面端，3 Android 手机，4 苹果 iPhone）</param>
        /// <returns></returns>
        public ApiResult<PageResponse<PriTaskPageRespParam>> HostPriTaskList(int pageIndex, int pageSize,
            string upid, string extnickname, int printstatus = (int)PrintState.All, int tasksource = (int)TaskSourceEnum.All)
        {
            // PageIndex counts from 1, as the doc comment says, so page 2 with size 20 asks for
            // items 21 to 40.
            PageRequest<HostPriListParam> reqparam = new PageRequest<HostPriListParam>();
            reqparam.PageIndex = pageIndex;
            reqparam.PageSize = pageSize;
            // A new filter object is assigned before its fields are written, so each call sends
            // only the values set here.
            reqparam.QueryFilter = new HostPriListParam();
            reqparam.QueryFilter.upid = upid;
            reqparam.QueryFilter.extnickname = extnickname;
            // The defaults are the All members of PrintState and TaskSourceEnum cast to int, which
            // the doc comment lists as -1. Omitting them therefore asks for every status and
            // source.
            reqparam.QueryFilter.printstatus = printstatus;
            reqparam.QueryFilter.tasksource = tasksource;
            // Sent by Post rather than Get, so the whole nested PageRequest goes as one payload.
            return SendApi.HttpRequestFunc<PageResponse<PriTaskPageRespParam>>("PriTaskQuy", "HostPriTaskList", MethodEnum.Post, reqparam);
        }

        #endregion

        #region 扩展打印任务列表

        /// <summary>
        /// 扩展打印任务列表
        /// </summary>
        /// <param name="pageIndex">当前页号（从 1 开始计数）</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="upid">扩展打印机编码</param>
        /// <param name="extnickname">扩展机昵称</param>
        /// <param name="printstatus">打印状态（-1 全部，0 未下单，1 已下单，4 已发打印，5 待确认打印，7 打印完成，8 打印失败）</param>
        /// <param name="tasksource">任务来源（-1 全部，1 腾讯文档，2 桌面端，3 Android 手机，4 苹果 iPhone）</param>
        /// <returns></returns>
        public ApiResult<PageResponse<PriTaskPageRespParam>> ExtendPriTaskList(int pageIndex, int pageSize,
            string upid, string extnickname, int printstatus = (int)PrintState.All, int tasksource = (int)TaskSourceEnum.All)
        {
            // Uses the same paging as HostPriTaskList, but with ExtendPriListParam as the filter
            // and the ExtendPriTaskList operation. The upid here names an extension printer.
            PageRequest<ExtendPriListParam> reqparam = new PageRequest<ExtendPriListParam>();
            reqparam.PageIndex = pageIndex;
            reqparam.PageSize = pageSize;
            reqparam.QueryFilter = new ExtendPriListParam();
            reqparam.QueryFilter.upid = upid;
            // Status and source codes follow the same table as the host list, for example 7 for
            // finished and 8 for failed.
            reqparam.QueryFilter.printstatus = printstatus;
            reqparam.QueryFilter.tasksource = tasksource;
            // The result has the same paged PriTaskPageRespParam type as the host list, so both
            // lists can share display code.
            return SendApi.HttpRequestFunc<PageResponse<PriTaskPageRespParam>>("PriTaskQuy", "ExtendPriTaskList", MethodEnum.Post, reqparam);
        }

        #endregion
    }
}
