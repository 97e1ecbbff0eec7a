/* Stands in for Windows' path rules (and the MONO_IOMAP=all that Mono no longer has):
 * preloaded into mono (LD_PRELOAD), it catches the libc file calls of Mono's runtime,
 * libmono-native (System.Native) and libgdiplus, and turns every '\' of a path into '/'
 * before passing it on, so the game's "\\levels\\" style paths work on Linux.
 * Build: make -C stubs/WinPaths   Use: LD_PRELOAD=$PWD/stubs/WinPaths/libwinpaths.so mono kitty.exe */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <stdarg.h>
#include <stdio.h>
#include <string.h>
#include <dirent.h>
#include <unistd.h>
#include <utime.h>
#include <sys/stat.h>
#include <sys/time.h>

/* p is the path; when it has a backslash, a copy with slashes is made in buf and used instead */
static const char *fix(const char *p, char *buf)
{
	if (!p || !strchr(p, '\\') || strlen(p) >= PATH_MAX) return p;
	for (int i = 0; ; i++) {
		buf[i] = p[i] == '\\' ? '/' : p[i];
		if (!p[i]) return buf;
	}
}

#define REAL(name) static __typeof__(name) *real; if (!real) real = dlsym(RTLD_NEXT, #name)

/* calls with one path as first argument */
#define HOOK1(ret, name, params, args) \
	ret name params { REAL(name); char buf[PATH_MAX]; path = fix(path, buf); return real args; }
HOOK1(int, stat, (const char *path, struct stat *st), (path, st))
HOOK1(int, lstat, (const char *path, struct stat *st), (path, st))
HOOK1(int, stat64, (const char *path, struct stat64 *st), (path, st))
HOOK1(int, lstat64, (const char *path, struct stat64 *st), (path, st))
HOOK1(int, access, (const char *path, int mode), (path, mode))
HOOK1(int, mkdir, (const char *path, mode_t mode), (path, mode))
HOOK1(int, rmdir, (const char *path), (path))
HOOK1(int, unlink, (const char *path), (path))
HOOK1(int, chmod, (const char *path, mode_t mode), (path, mode))
HOOK1(int, chdir, (const char *path), (path))
HOOK1(int, utime, (const char *path, const struct utimbuf *t), (path, t))
HOOK1(int, utimes, (const char *path, const struct timeval t[2]), (path, t))
HOOK1(DIR *, opendir, (const char *path), (path))
HOOK1(char *, realpath, (const char *path, char *out), (path, out))
HOOK1(ssize_t, readlink, (const char *path, char *out, size_t n), (path, out, n))
HOOK1(FILE *, fopen, (const char *path, const char *mode), (path, mode))
HOOK1(FILE *, fopen64, (const char *path, const char *mode), (path, mode))
HOOK1(int, creat, (const char *path, mode_t mode), (path, mode))
HOOK1(int, creat64, (const char *path, mode_t mode), (path, mode))

/* the same, with a directory fd before the path */
HOOK1(int, fstatat, (int fd, const char *path, struct stat *st, int fl), (fd, path, st, fl))
HOOK1(int, fstatat64, (int fd, const char *path, struct stat64 *st, int fl), (fd, path, st, fl))
HOOK1(int, utimensat, (int fd, const char *path, const struct timespec t[2], int fl), (fd, path, t, fl))

/* calls with two paths */
#define HOOK2(name) \
	int name(const char *a, const char *b) { REAL(name); char ba[PATH_MAX], bb[PATH_MAX]; return real(fix(a, ba), fix(b, bb)); }
HOOK2(rename)
HOOK2(link)
HOOK2(symlink)

/* open takes a mode only when it creates */
#define MODE(flags) mode_t mode = 0; if (flags & (O_CREAT | O_TMPFILE)) { va_list ap; va_start(ap, flags); mode = va_arg(ap, mode_t); va_end(ap); }
#define HOOKOPEN(name) \
	int name(const char *path, int flags, ...) { REAL(name); char buf[PATH_MAX]; MODE(flags) return real(fix(path, buf), flags, mode); }
#define HOOKOPENAT(name) \
	int name(int fd, const char *path, int flags, ...) { REAL(name); char buf[PATH_MAX]; MODE(flags) return real(fd, fix(path, buf), flags, mode); }
HOOKOPEN(open)
HOOKOPEN(open64)
HOOKOPENAT(openat)
HOOKOPENAT(openat64)
