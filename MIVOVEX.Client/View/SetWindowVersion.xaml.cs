/*
 * Shows a prompt when a newer client version is found. The constructor stores the update info,
 * writes an operation-log entry and hooks Loaded. On load, StartUpGrade queues UI work that puts a
 * VersionConrolF built from the stored info into borderpanel, then labels and shows both buttons.
 * No closes the window. Yes runs the update tool with the same info and on failure logs the error
 * and throws a generic exception.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows.Markup;
using MIVOVEX.Client.Helper.VersionBase;
using MIVOVEX.Client.View.VersionView;
using MIVOVEX.Client.Helper;
using System.Windows;
using System.Windows.Controls;

namespace MIVOVEX.Client.View
{
    public partial class SetWindowVersion : BaseWindow
    {

        /// <summary>
        /// Set once in the constructor; both the version panel and the update tool read it.
        /// </summary>
        SoftUpdateInfo suf;
        public SetWindowVersion(SoftUpdateInfo softUpdateInfo)
        {
            suf = softUpdateInfo;
            InitializeComponent();
            Loaded += (s, e) =>
            {
                StartUpGrade();
                this.NoButton.Click += (el, s1) =>
                {
                    Close();
                };
                this.YesButton.Click += (el, s1) =>
                {
                    try
                    {
                        UpgradeTools.ExecuteUpdateTool(suf);
                    }
                    catch (Exception ex)
                    {
                        if (Convert.ToBoolean(MIVOVEX.Common.AppConfiguration.TaskWriteLog)) MIVOVEX.Common.Logger.Error("调用升级程序异常", ex);
                        else MIVOVEX.Common.Logger.Error("调用升级程序异常", ex);
                        throw new System.Exception("升级程序异常。");
                    }
                    finally
                    {
                        // Runs even when the catch block throws, so the window is closed before
                        // that exception leaves the click handler.
                        Close();
                    }

                };
            };
            MIVOVEX.BLL.OpenBiz.WriteOLog("客户端发现新版本");
        }

        void StartUpGrade()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                borderpanel.Children.Clear();
                borderpanel.Children.Add(new VersionConrolF(suf));
                YesButton.Content = "立刻升级";
                NoButton.Content = "以后再说";
                YesButton.Visibility = System.Windows.Visibility.Visible;
                NoButton.Visibility = System.Windows.Visibility.Visible;
            }));

        }
    }
}
