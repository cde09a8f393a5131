/*
 * Loads a native DLL by full path and hands out delegates for its exported functions. The
 * constructor checks that the file exists and then loads it with LoadLibraryEx. Its two failure
 * messages end in 文件不存在 and 加载失败, which ProketPri matches to reword its reports. The finalizer
 * frees the module, so delegates from Invoke must not outlive the object.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace MIVOVEX.SokCall.SysPri
{
    public class SysDllInvoke
    {

        private const int LOAD_LIBRARY_AS_DATAFILE = 0x00000002;


        //加载dll
        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
        public static extern IntPtr LoadLibrary(string lpLibFileName);


        [DllImport("kernel32.dll", EntryPoint = "LoadLibraryEx", SetLastError = true)]
        public static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hReservedNull, LoadLibraryFlags dwFlags);

        //释放资源
        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
        public static extern bool FreeLibrary(IntPtr hLibModule);

        //获取dll 的方法
        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

        [DllImport("kernel32.dll", EntryPoint = "GetLastError")]
        public static extern IntPtr GetLastError();

        /// <summary>
        /// Win32 error code kept from a failed load.
        /// </summary>
        IntPtr dwError;

        /// <summary>
        /// Module handle, non-zero once the constructor succeeds.
        /// </summary>
        IntPtr hLib;

        public SysDllInvoke(string lpLibFileName)
        {
            // The existence check comes first, so a missing file gives the 文件不存在 message rather
            // than a load error.
            if (!File.Exists(lpLibFileName))
                throw new Exception($"{lpLibFileName}文件不存在");
            // With a full path, LOAD_WITH_ALTERED_SEARCH_PATH makes Windows look in the DLL's own
            // folder for the DLLs it depends on.
            hLib = LoadLibraryEx(lpLibFileName, IntPtr.Zero, LoadLibraryFlags.LOAD_WITH_ALTERED_SEARCH_PATH);
            if (hLib == IntPtr.Zero)
            {
                // SetLastError on the import makes GetLastWin32Error return the code from this
                // failed load.
                dwError = (IntPtr)Marshal.GetLastWin32Error();
                throw new Exception($"{lpLibFileName}加载失败;Error:{dwError.ToInt32()}");
            }
        }

        public Delegate Invoke(string methodName, Type t)
        {
            // The export is found by name on each call, and t must be a delegate type whose
            // signature matches it.
            return Marshal.GetDelegateForFunctionPointer(GetProcAddress(hLib, methodName), t);
        }

        ~SysDllInvoke()
        {
            // Runs when the object is collected; PriSysApI holds it in a static singleton, so that
            // collection does not come while the singleton is kept.
            FreeLibrary(hLib);
        }

    }
}
