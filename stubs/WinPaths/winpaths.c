/* Stands in for Windows' path rules where MONO_IOMAP=all falls short in Mono 6.8 (System.Native calls):
 * preloaded into mono (LD_PRELOAD), it catches the libc file calls that Mono's runtime,
 * libmono-native (System.Native) and libgdiplus import (nm -D), and turns every '\' of a path into '/'
 * before passing it on, so the game's "\\levels\\" style paths work on Linux.
 * Build: make -C stubs/WinPaths
 * Use (with MONO_IOMAP=all, which makes Path.* treat '\' as a separator):
 *   MONO_IOMAP=all LD_PRELOAD=$PWD/stubs/WinPaths/libwinpaths.so mono kitty.exe */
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
HOOK1(int, access, (const char *path, int mode), (path, mode))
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

/* Mono sees "a\\b" as one name, so Directory.CreateDirectory does not make "a" first: do it here */
int mkdir(const char *path, mode_t mode)
{
	REAL(mkdir); char buf[PATH_MAX]; const char *p = fix(path, buf);
	int r = real(p, mode);
	if (r && errno == ENOENT && p == buf) {
		for (char *s = buf + 1; (s = strchr(s, '/')) && s[1]; s++) { *s = 0; real(buf, mode); *s = '/'; }
		r = real(buf, mode);
	}
	return r;
}

/* calls with two paths */
#define HOOK2(name) \
	int name(const char *a, const char *b) { REAL(name); char ba[PATH_MAX], bb[PATH_MAX]; return real(fix(a, ba), fix(b, bb)); }
HOOK2(rename)
HOOK2(link)
HOOK2(symlink)

/* open takes a mode only when it creates */
int open(const char *path, int flags, ...)
{
	REAL(open); char buf[PATH_MAX]; mode_t mode = 0;
	if ((flags & O_CREAT) || (flags & O_TMPFILE) == O_TMPFILE) { va_list ap; va_start(ap, flags); mode = va_arg(ap, mode_t); va_end(ap); }
	return real(fix(path, buf), flags, mode);
}
