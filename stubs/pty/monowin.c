/* Stand-in for the Windows behaviour the program was written for, where mono on Linux lacks it.
 * Loaded with LD_PRELOAD:
 * - A pty has no modem lines, so mono's SerialPort.Open() fails ("Inappropriate ioctl for
 *   device"). Where the real ioctl fails with ENOTTY, TIOCMGET answers DTR, RTS, CTS, DSR and CAR
 *   set, and TIOCMSET, TIOCMBIS and TIOCMBIC are accepted.
 * - Mono's ReadExisting() asks how many bytes wait (FIONREAD) and then polls before reading them,
 *   so on an empty buffer it waits for the read timeout (forever by default) and throws, where the
 *   Windows port returns "" at once. When FIONREAD on a terminal has just answered 0, the next
 *   poll of that terminal alone returns at once, and the read of 0 bytes gives "".
 * - Mono 6.8 cannot open a document or an address with Process.Start: its fallback to xdg-open
 *   fails. For the mono runtime's own checks, a document (a file that is not executable) counts as
 *   executable and an address (a name with "://") as an empty executable file; when mono then
 *   fails to run either, xdg-open is run with it.
 * Build: gcc -shared -fPIC -o monowin.so monowin.c -ldl */
#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <errno.h>
#include <poll.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <unistd.h>

#define REAL(type, name, params) \
    static type (*real_##name) params; \
    if (!real_##name) \
        real_##name = (type (*) params)dlsym(RTLD_NEXT, #name)

static __thread int empty_fd = -1;

int ioctl(int fd, unsigned long request, ...)
{
    REAL(int, ioctl, (int, unsigned long, void *));
    va_list ap;
    void *arg;
    int result;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    result = real_ioctl(fd, request, arg);
    if (request == FIONREAD)
        empty_fd = (result == 0 && *(int *)arg == 0 && isatty(fd)) ? fd : -1;
    if (result == -1 && errno == ENOTTY) {
        if (request == TIOCMGET) {
            *(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CAR;
            return 0;
        }
        if (request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)
            return 0;
    }
    return result;
}

int poll(struct pollfd *fds, nfds_t nfds, int timeout)
{
    REAL(int, poll, (struct pollfd *, nfds_t, int));
    int fd = empty_fd;

    empty_fd = -1;
    if (nfds == 1 && fd >= 0 && fds[0].fd == fd) {
        fds[0].revents = POLLIN;
        return 1;
    }
    return real_poll(fds, nfds, timeout);
}

/* Whether the mono runtime itself makes the call. */
static int from_runtime(void *caller)
{
    static void *runtime_base;
    Dl_info info;

    if (!runtime_base) {
        void *mono_main = dlsym(RTLD_DEFAULT, "mono_main");
        if (!mono_main || !dladdr(mono_main, &info))
            return 0;
        runtime_base = info.dli_fbase;
    }
    return dladdr(caller, &info) && info.dli_fbase == runtime_base;
}

static int is_address(const char *path, void *caller)
{
    return strstr(path, "://") && from_runtime(caller);
}

static int is_document(const char *path, void *caller)
{
    REAL(int, stat, (const char *, struct stat *));
    struct stat st;

    return from_runtime(caller) && real_stat(path, &st) == 0 && S_ISREG(st.st_mode) && !(st.st_mode & 0111);
}

int access(const char *path, int mode)
{
    REAL(int, access, (const char *, int));
    void *caller = __builtin_return_address(0);

    if (is_address(path, caller) || (mode == X_OK && is_document(path, caller)))
        return 0;
    return real_access(path, mode);
}

int stat(const char *path, struct stat *st)
{
    REAL(int, stat, (const char *, struct stat *));

    if (!is_address(path, __builtin_return_address(0)))
        return real_stat(path, st);
    real_stat("/dev/null", st);
    st->st_mode = S_IFREG | 0755;
    st->st_size = 0;
    return 0;
}

int open(const char *path, int flags, ...)
{
    REAL(int, open, (const char *, int, ...));
    va_list ap;
    mode_t mode;

    va_start(ap, flags);
    mode = va_arg(ap, mode_t);
    va_end(ap);
    return real_open(is_address(path, __builtin_return_address(0)) ? "/dev/null" : path, flags, mode);
}

int execve(const char *path, char *const argv[], char *const envp[])
{
    REAL(int, execve, (const char *, char *const[], char *const[]));
    char *open_with[] = { "xdg-open", (char *)path, NULL };
    const char *scheme = strstr(path, "://");
    void *caller = __builtin_return_address(0);

    real_execve(path, argv, envp);
    if (!is_address(path, caller) && !is_document(path, caller))
        return -1;
    /* An address was looked for in a folder: it starts at its scheme. */
    if (scheme) {
        while (scheme > path && isalpha((unsigned char)scheme[-1]))
            scheme--;
        open_with[1] = (char *)scheme;
    }
    return execvpe("xdg-open", open_with, envp);
}
