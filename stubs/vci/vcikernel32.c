/*
 * Stand-in for the Windows loader calls of kernel32 that Kernel32Imports (009) makes: LoadLibraryExW,
 * GetProcAddress and FreeLibrary, over dlopen/dlsym/dlclose, so that WindowsVciFunctionLibrary loads a
 * vendor library (.so) under Mono. 009's Velbebex.Automotive.ComponentObjectModel.dll.config maps
 * "kernel32" to this library.
 */
#include <dlfcn.h>
#include <errno.h>
#include <stddef.h>
#include <stdint.h>

/* The path comes as UTF-16 (CharSet.Unicode); dlopen takes UTF-8. */
void *LoadLibraryExW(const uint16_t *fileName, void *file, uint32_t flags)
{
    char path[4096];
    size_t n = 0;
    (void)file;
    (void)flags;
    if (fileName == NULL) {
        errno = EINVAL;
        return NULL;
    }
    for (size_t i = 0; fileName[i] != 0; i++) {
        uint32_t c = fileName[i];
        if (c >= 0xD800 && c < 0xDC00 && fileName[i + 1] >= 0xDC00 && fileName[i + 1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (fileName[i + 1] - 0xDC00);
            i++;
        }
        if (n + 4 >= sizeof(path)) {
            errno = ENAMETOOLONG;
            return NULL;
        }
        if (c < 0x80) {
            path[n++] = (char)c;
        } else if (c < 0x800) {
            path[n++] = (char)(0xC0 | (c >> 6));
            path[n++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            path[n++] = (char)(0xE0 | (c >> 12));
            path[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            path[n++] = (char)(0x80 | (c & 0x3F));
        } else {
            path[n++] = (char)(0xF0 | (c >> 18));
            path[n++] = (char)(0x80 | ((c >> 12) & 0x3F));
            path[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            path[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    path[n] = '\0';
    void *module = dlopen(path, RTLD_NOW | RTLD_LOCAL);
    if (module == NULL) {
        errno = ENOENT;
    }
    return module;
}

void *GetProcAddress(void *module, const char *procedureName)
{
    if (module == NULL || procedureName == NULL) {
        errno = EINVAL;
        return NULL;
    }
    return dlsym(module, procedureName);
}

int FreeLibrary(void *module)
{
    return module != NULL && dlclose(module) == 0;
}
