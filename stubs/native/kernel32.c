/*
 * Stand-in for the three kernel32.dll functions that MIVOVEX.SokCall's SysDllInvoke calls
 * (LoadLibraryEx, GetProcAddress, FreeLibrary), for Mono on Linux, where no
 * kernel32 exists: Mono looks up DllImport("kernel32.dll") as libkernel32.so beside the
 * assembly. They load the print manager with dlopen/dlsym/dlclose. Built by build.sh.
 */
#include <dlfcn.h>
#include <errno.h>
#include <stdint.h>

void *LoadLibraryEx(const char *file_name, void *reserved, uint32_t flags)
{
    /* The flags (LOAD_WITH_ALTERED_SEARCH_PATH) have no counterpart: the library is opened by path. */
    void *handle = dlopen(file_name, RTLD_NOW | RTLD_LOCAL);
    /* A failure as Windows numbers it (126 = module not found), in errno, which Mono keeps as the
       last error of a DllImport with SetLastError. */
    errno = handle ? 0 : 126;
    return handle;
}

void *GetProcAddress(void *module, const char *proc_name)
{
    return dlsym(module, proc_name);
}

int FreeLibrary(void *module)
{
    /* SysDllInvoke's finalizer also runs when its constructor failed, with no module. */
    return module && dlclose(module) == 0;
}

