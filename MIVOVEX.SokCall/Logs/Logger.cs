/*
 * Writes application log messages through log4net, configured once in the static constructor from
 * a log4net.config file in the process's current directory. Two named loggers are fetched after
 * configuration: Info calls go to one, while Error, Fatal and Warn all go to the other. Each
 * overload without an exception passes null. Each write is skipped when its logger is null or its
 * level is disabled in the configuration.
 */
using log4net;
using System;
using System.IO;

namespace MIVOVEX.SokCall.Logs
{
    public static class Logger
    {
        static Logger()
        {
            //设置日志配置文件目录
            var _logConfigPath = Path.Combine(Environment.CurrentDirectory, "log4net.config");
            Initialize(_logConfigPath);
        }
        private static ILog errorWriter = null;
        private static ILog infoWriter = null;
        private static void Initialize(string configpath)
        {
            var fileInfo = new FileInfo(configpath);
            log4net.Config.XmlConfigurator.Configure(fileInfo);
            errorWriter = LogManager.GetLogger("errorAppender");
            infoWriter = LogManager.GetLogger("infoAppender");
        }
        public static void Error(string msg, Exception ex)
        {
            if (errorWriter != null && errorWriter.IsErrorEnabled)
            {
                errorWriter.Error(msg,ex);
            }
        }
        public static void Error(string msg)
        {
            Logger.Error(msg, null);
        }


        public static void Info(string msg, Exception ex)
        {
            if (infoWriter != null && infoWriter.IsInfoEnabled)
            {
                infoWriter.Info(msg, ex);
            }
        }
        public static void Info(string msg)
        {
            Logger.Info(msg, null);
        }
        public static void Fatal(string msg, Exception ex)
        {
            if (errorWriter != null && errorWriter.IsFatalEnabled)
            {
                errorWriter.Fatal(msg, ex);
            }
        }
        public static void Fatal(string msg)
        {
            Logger.Fatal(msg, null);
        }
        public static void Warn(string msg, Exception ex)
        {
            if (errorWriter != null && errorWriter.IsWarnEnabled)
            {
                errorWriter.Warn(msg, ex);
            }
        }
        public static void Warn(string msg)
        {
            Logger.Warn(msg, null);
        }
    }
}
