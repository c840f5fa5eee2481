/*
 * winpaths.c - a stand-in for Windows drive paths, used to run sauv_bd under
 * Mono on Linux (the program, its tests and the Python SQL Server stand-in).
 *
 * Preloaded with LD_PRELOAD, it rewrites every path holding a drive such as
 * C:\gc\Temp\f, c:/gc/Temp/f or /cwd/C:\gc\Temp\f (Mono puts the current
 * folder in front) to $WINPATHS_ROOT/c/gc/Temp/f: drive letter lower-cased,
 * backslashes turned into '/', repeated '/' squeezed to one.  So the three
 * names the C# code builds for one file meet the same file again.  mkdir of
 * such a path also creates its missing parent folders.  Other paths, and all
 * paths when WINPATHS_ROOT is unset or empty, pass through unchanged.
 *
 * Build: gcc -shared -fPIC -O2 -o winpaths.so winpaths.c -ldl
 * Use:   LD_PRELOAD=/path/winpaths.so WINPATHS_ROOT=/some/dir mono sauv_bd.exe
 *
 * Each public name is wrapped (openat/fstatat are called inside glibc and
 * would catch nothing).  Mapping goes into a buffer on the caller's stack, as
 * Mono does I/O from several threads.
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <dlfcn.h>
#include <fcntl.h>
#include <limits.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

/* Look up the next (real) definition of fn once; a race only stores the same value twice. */
#define REAL(fn) static __typeof__(&fn) real_##fn; \
    if (!real_##fn) real_##fn = (__typeof__(&fn))dlsym(RTLD_NEXT, #fn)

static int is_sep(char c) { return c == '/' || c == '\\'; }
static int is_letter(char c) { return (c | 32) >= 'a' && (c | 32) <= 'z'; }

/* Returns out holding the mapped path, or path itself when there is nothing to map. */
static const char *map(const char *path, char *out)
{
    const char *root = getenv("WINPATHS_ROOT"), *drive = NULL, *p;
    char *r, *w;
    int n;

    if (!path || !root || !*root)
        return path;
    for (p = path; *p; p++)          /* last "X:\" or "X:/" at the start or after a separator */
        if ((p == path || is_sep(p[-1])) && is_letter(p[0]) && p[1] == ':' && is_sep(p[2]))
            drive = p;
    if (!drive)
        return path;
    n = snprintf(out, PATH_MAX, "%s/%c%s", root, drive[0] | 32, drive + 2);
    if (n < 0 || n >= PATH_MAX)
        return path;                  /* does not fit: leave it alone */
    for (r = w = out; *r; r++) {      /* '\' -> '/', then "//" -> "/" */
        char c = *r == '\\' ? '/' : *r;
        if (c == '/' && w > out && w[-1] == '/')
            continue;
        *w++ = c;
    }
    *w = '\0';
    return out;
}

static int has_mode(int flags)
{
    return (flags & O_CREAT) || (flags & O_TMPFILE) == O_TMPFILE;
}

int open(const char *path, int flags, ...)
{
    char buf[PATH_MAX]; mode_t mode = 0; REAL(open);
    if (has_mode(flags)) { va_list ap; va_start(ap, flags); mode = va_arg(ap, mode_t); va_end(ap); }
    return real_open(map(path, buf), flags, mode);
}

int open64(const char *path, int flags, ...)
{
    char buf[PATH_MAX]; mode_t mode = 0; REAL(open64);
    if (has_mode(flags)) { va_list ap; va_start(ap, flags); mode = va_arg(ap, mode_t); va_end(ap); }
    return real_open64(map(path, buf), flags, mode);
}

FILE *fopen(const char *path, const char *how)
{ char buf[PATH_MAX]; REAL(fopen); return real_fopen(map(path, buf), how); }

FILE *fopen64(const char *path, const char *how)
{ char buf[PATH_MAX]; REAL(fopen64); return real_fopen64(map(path, buf), how); }

int stat(const char *path, struct stat *st)
{ char buf[PATH_MAX]; REAL(stat); return real_stat(map(path, buf), st); }

int stat64(const char *path, struct stat64 *st)
{ char buf[PATH_MAX]; REAL(stat64); return real_stat64(map(path, buf), st); }

int lstat(const char *path, struct stat *st)
{ char buf[PATH_MAX]; REAL(lstat); return real_lstat(map(path, buf), st); }

int lstat64(const char *path, struct stat64 *st)
{ char buf[PATH_MAX]; REAL(lstat64); return real_lstat64(map(path, buf), st); }

int access(const char *path, int how)
{ char buf[PATH_MAX]; REAL(access); return real_access(map(path, buf), how); }

DIR *opendir(const char *path)
{ char buf[PATH_MAX]; REAL(opendir); return real_opendir(map(path, buf)); }

int unlink(const char *path)
{ char buf[PATH_MAX]; REAL(unlink); return real_unlink(map(path, buf)); }

int rmdir(const char *path)
{ char buf[PATH_MAX]; REAL(rmdir); return real_rmdir(map(path, buf)); }

int link(const char *from, const char *to)
{ char b1[PATH_MAX], b2[PATH_MAX]; REAL(link); return real_link(map(from, b1), map(to, b2)); }

int rename(const char *from, const char *to)
{ char b1[PATH_MAX], b2[PATH_MAX]; REAL(rename); return real_rename(map(from, b1), map(to, b2)); }

/* For a mapped path, create the missing parent folders first (mkdir -p), then the folder itself. */
int mkdir(const char *path, mode_t mode)
{
    char buf[PATH_MAX], *s; const char *p = map(path, buf); REAL(mkdir);
    if (p == buf)
        for (s = strchr(buf + 1, '/'); s && s[1]; s = strchr(s + 1, '/')) {
            *s = '\0'; real_mkdir(buf, 0777); *s = '/';
        }
    return real_mkdir(p, mode);
}
