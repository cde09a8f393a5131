/*
 * Stand-in for the four kernel32.dll functions that MIVOVEX.SokCall's SysDllInvoke imports
 * (LoadLibraryEx, GetProcAddress, FreeLibrary, GetLastError), for Mono on Linux, where no
 * kernel32 exists: Mono looks up DllImport("kernel32.dll") as libkernel32.so beside the
 * assembly. They load the print manager with dlopen/dlsym/dlclose. Built by build.sh.
 */
#include <dlfcn.h>
#include <stdint.h>

/* Last failure of LoadLibraryEx on this thread, as Windows numbers it (126 = module not found). */
static __thread intptr_t last_error;

void *LoadLibraryEx(const char *file_name, void *reserved, uint32_t flags)
{
    /* The flags (LOAD_WITH_ALTERED_SEARCH_PATH) have no counterpart: the library is opened by path. */
    void *handle = dlopen(file_name, RTLD_NOW | RTLD_LOCAL);
    last_error = handle ? 0 : 126;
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

intptr_t GetLastError(void)
{
    return last_error;
}
