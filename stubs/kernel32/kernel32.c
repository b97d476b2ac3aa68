/* Stand-in for Windows' kernel32.dll under Mono: the three calls dllProxy makes to load the
 * drawing reader, over dlopen, dlsym and dlclose. dllProxy.exe.config maps kernel32.dll to the
 * libkernel32.so built from this file. */
#include <dlfcn.h>

void *LoadLibrary(const char *path)
{
    return dlopen(path, RTLD_NOW);
}

void *GetProcAddress(void *module, const char *name)
{
    return dlsym(module, name);
}

int FreeLibrary(void *module)
{
    return dlclose(module) == 0;
}
