/* Stand-in for the serial port behaviour the program was written for, under mono on a
 * pseudo-terminal. Loaded with LD_PRELOAD:
 * - A pty has no modem lines, so mono's SerialPort.Open() fails ("Inappropriate ioctl for
 *   device"). Where the real ioctl fails with ENOTTY, TIOCMGET answers DTR, RTS, CTS, DSR and CAR
 *   set, and TIOCMSET, TIOCMBIS and TIOCMBIC are accepted.
 * - Mono's ReadExisting() asks how many bytes wait (FIONREAD) and then polls before reading them,
 *   so on an empty buffer it waits for the read timeout (forever by default) and throws, where the
 *   Windows port returns "" at once. When FIONREAD on a terminal has just answered 0, the next
 *   poll of that terminal alone returns at once, and the read of 0 bytes gives "".
 * Build: gcc -shared -fPIC -o ptymodem.so ptymodem.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <poll.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

static __thread int empty_fd = -1;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list ap;
    void *arg;
    int result;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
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
    static int (*real_poll)(struct pollfd *, nfds_t, int);
    int fd = empty_fd;

    empty_fd = -1;
    if (nfds == 1 && fds[0].fd == fd) {
        fds[0].revents = POLLIN;
        return 1;
    }
    if (!real_poll)
        real_poll = (int (*)(struct pollfd *, nfds_t, int))dlsym(RTLD_NEXT, "poll");
    return real_poll(fds, nfds, timeout);
}
