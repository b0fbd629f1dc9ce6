/*
 * Stand-in for the three Windows kernel32 functions Misazo.Imaging.Capturing's Win32 class
 * imports, over the dynamic loader: LoadLibrary, GetProcAddress and FreeLibrary. A bare file
 * name is searched along LD_LIBRARY_PATH. Mono reaches it through the dllmap in
 * Misazo.Imaging.Capturing.dll.config.
 */
#include <dlfcn.h>
#include <stddef.h>

void *LoadLibrary(const char *name) { return name ? dlopen(name, RTLD_NOW) : NULL; }

void *GetProcAddress(void *module, const char *name) { return module && name ? dlsym(module, name) : NULL; }

int FreeLibrary(void *module) { return module && dlclose(module) == 0; }
