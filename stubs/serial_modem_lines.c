/*
 * Stand-in for a serial adapter's modem lines (DTR, RTS, CTS, DSR, CD), preloaded into mono
 * when the serial port is a pseudo-terminal (socat), which has no modem lines: Mono's
 * SerialPort.Open sets DTR/RTS and would fail with "Inappropriate ioctl for device".
 * Every ioctl goes to the real one; when a modem-line request fails with ENOTTY it succeeds
 * instead, and TIOCMGET reports DSR, CTS and CD set.
 *
 *   gcc -shared -fPIC -o /tmp/libzmodem.so stubs/serial_modem_lines.c -ldl
 *   LD_PRELOAD=/tmp/libzmodem.so mono ZMonitor.exe
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int ret;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    ret = real_ioctl(fd, request, arg);
    if (ret == -1 && errno == ENOTTY &&
        (request == TIOCMBIS || request == TIOCMBIC || request == TIOCMSET || request == TIOCMGET)) {
        if (request == TIOCMGET && arg)
            *(int *)arg = TIOCM_DSR | TIOCM_CTS | TIOCM_CD;
        errno = 0;
        return 0;
    }
    return ret;
}
