/*
 * Runs print jobs on background tasks. Each job's data is downloaded with PriTaskDown and checked,
 * then sent to the native library through PriSysApI, and the result is reported back with
 * PriTaskCallBack. The list overload starts one task per ID and returns at once. _taskCachId,
 * guarded by its own lock, holds IDs that are printed or in progress, so a repeated ID is skipped,
 * and a failed job releases its ID. The ResPriModel overload takes printer, report and copies from
 * its argument and does no deduplication.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using MIVOVEX.SokCall.Logs;
using static MIVOVEX.SokCall.SysPri.PriSysApI;

namespace MIVOVEX.SokCall.SysPri
{
    /// <summary>
    /// Caller-supplied job settings; only the task's template and data are downloaded.
    /// </summary>
    public class ResPriModel
    {
        public string PriName { get; set; }
        public string PriTaskId { get; set; }

        public string PriStyTemp { get; set; }

        public string PriTaskDb { get; set; }

        public string aReportName { get; set; }

        public int Copies { get; set; }


    }

    public class ProketPri
    {
        /// <summary>
        /// IDs of jobs printed or being printed, so a repeated notification does not print twice.
        /// The list is shared across tasks and used under its own lock.
        /// </summary>
        public static List<string> _taskCachId = new List<string>(); // 缓存任务ID

        private static void PriRunAsync(ResPriModel resPriModel)
        {
            Task.Factory.StartNew(() =>
            {
                bool status = false;
                var priMessage = string.Empty;

                try
                {
                    #region 任务执行
                    var pritaskmodel = Services.PriServics.PriTaskDown(resPriModel.PriTaskId);
                    if (pritaskmodel == null) throw new Exception("下载任务数据失败");
                    if (string.IsNullOrWhiteSpace(pritaskmodel.priStyTemp)) throw new Exception("无法获取云样式模板");
                    if (string.IsNullOrWhiteSpace(pritaskmodel.priTaskDb)) throw new Exception("无法获取报表数据模板");

                    // If SendPrint returns false, status stays false and priMessage keeps the
                    // library's own text.
                    if (PriSysApI._BaseCPrint.SendPrint(resPriModel.PriName, resPriModel.aReportName, pritaskmodel.priStyTemp, pritaskmodel.priTaskDb, resPriModel.Copies, ref priMessage))
                    {
                        status = true;
                        priMessage = "Success";
                    }

                    if (AppSetting.TaskWriteLog)
                    {
                        Logger.Info($"【打印任务】:{resPriModel.PriTaskId};{resPriModel.PriName};{resPriModel.aReportName};{resPriModel.Copies};{pritaskmodel.priStyTemp};{pritaskmodel.priTaskDb}");
                    }
                    #endregion
                }
                catch (Exception es)
                {
                    // The trimmed exception message becomes the text reported to the server.
                    priMessage = es.Message.Trim();

                }
                finally
                {
                    Logger.Info($"【打印结果】_{resPriModel.PriTaskId}:{priMessage}");
                    // These two texts end the messages from SysDllInvoke's constructor: "X文件不存在"
                    // becomes "打印管理器文件丢失，X".
                    if (priMessage.Contains("文件不存在"))
                        priMessage = $"打印管理器文件丢失，{priMessage.Replace("文件不存在", "")}";

                    if (priMessage.Contains("加载失败"))
                        priMessage = $"无法加载打印管理器，{priMessage.Replace("加载失败", "")}";

                    try
                    {
                        // The outcome is reported even on failure; an error while reporting is
                        // only logged.
                        var upres = Services.PriServics.PriTaskCallBack(status, priMessage, resPriModel.PriTaskId);
                        Logger.Info($"【任务更新】_{resPriModel.PriTaskId}:{upres}");
                    }
                    catch (Exception es)
                    {
                        Logger.Error($"【任务更新】_{resPriModel.PriTaskId}:{es.Message}");
                    }
                }
            });
        }

        /// <summary>
        /// Prints one job by ID using the printer, report and copies from the downloaded task.
        /// </summary>
        private static void PriRunAsync(string taskid, Action<bool> act)
        {
            Task.Factory.StartNew(() =>
            {
                bool status = false;
                bool claimed = false;
                var priMessage = string.Empty;

                try
                {
                    #region 任务执行
                    // An ID that is printed or being printed is skipped; "-1" marks the job as not
                    // reported back. Otherwise the ID is taken at once, so a duplicate arriving in
                    // parallel is skipped too.
                    lock (_taskCachId)
                    {
                        if (_taskCachId.Contains(taskid))
                        {
                            // claimed stays false here, so the finally block leaves the other
                            // task's entry in place.
                            priMessage = $"-1";
                            // Returning inside try still runs the finally block, which logs and
                            // then skips the callback.
                            return;
                        }
                        _taskCachId.Add(taskid);
                        claimed = true;
                    }

                    var pritaskmodel = Services.PriServics.PriTaskDown(taskid);
                    if (pritaskmodel == null) throw new Exception("下载任务数据失败");

                    // When both names are blank nothing prints and nothing is reported. Since the
                    // ID was claimed and the job failed, the finally block releases it.
                    if (string.IsNullOrWhiteSpace(pritaskmodel.priName) && string.IsNullOrWhiteSpace(pritaskmodel.priRepName))
                    {
                        priMessage = $"-1";
                        return;
                    }

                    if (string.IsNullOrWhiteSpace(pritaskmodel.priStyTemp)) throw new Exception("无法获取云样式模板");
                    if (string.IsNullOrWhiteSpace(pritaskmodel.priTaskDb)) throw new Exception("无法获取报表数据模板");

                    if (PriSysApI._BaseCPrint.SendPrint(pritaskmodel.priName, pritaskmodel.priRepName, pritaskmodel.priStyTemp, pritaskmodel.priTaskDb, pritaskmodel.priCopises, ref priMessage))
                    {
                        status = true;
                        priMessage = "Success";

                        //缓存任务ID
                        lock (_taskCachId)
                        {
                            // Re-adds the ID only if another task cleared the cache in the
                            // meantime.
                            if (!_taskCachId.Contains(taskid))
                            {
                                _taskCachId.Add(taskid);
                            }
                        }
                    }

                    if (AppSetting.TaskWriteLog)
                    {
                        Logger.Info($"【打印任务】:{taskid};{pritaskmodel.priName};{pritaskmodel.priRepName};{pritaskmodel.priCopises};{pritaskmodel.priStyTemp};{pritaskmodel.priTaskDb}");
                    }
                    #endregion
                }
                catch (Exception es)
                {
                    priMessage = es.Message.Trim();
                }
                finally
                {
                    // A job that did not print gives its ID back, so a repeat can print it. Above
                    // 200 entries the whole cache is dropped, so very old IDs could print again.
                    lock (_taskCachId)
                    {
                        if (claimed && !status) _taskCachId.Remove(taskid);
                        if (_taskCachId.Count > 200) _taskCachId.Clear();
                    }
                    Logger.Info($"【打印结果】_{taskid}:{priMessage}");
                    if (priMessage.Contains("文件不存在"))
                        priMessage = $"打印管理器文件丢失，{priMessage.Replace("文件不存在", "")}";

                    if (priMessage.Contains("加载失败"))
                        priMessage = $"无法加载打印管理器，{priMessage.Replace("加载失败", "")}";

                    try
                    {
                        // "-1" marks a skipped job, so neither the server nor act is told.
                        if (priMessage != "-1")
                        {
                            var upres = Services.PriServics.PriTaskCallBack(status, priMessage, taskid);
                            Logger.Info($"【任务更新】_{taskid}:{upres}");
                            // act only ever receives true, because PriTaskCallBack returns true or
                            // throws; when it throws, act is not called.
                            act(upres);
                        }
                    }
                    catch (Exception es)
                    {
                        Logger.Error($"【任务更新异常】_{taskid}:{es.Message}");
                    }

                }
            });
        }



        /// <summary>
        /// 执行打印任务列表
        /// </summary>
        /// <param name="tskidlist"></param>
        public static void PriRunAsync(List<string> tskidlist, Action<bool> act)
        {
            // Starts the jobs without waiting for them. If an ID appears twice, whichever task
            // claims it first prints, and the other is skipped unless the first has already failed
            // and released it.
            foreach (var item in tskidlist)
            {
                PriRunAsync(item, act);
            }
        }


    }
}
