/*
 * Заглушка: LD_PRELOAD-библиотека для запуска под Mono с виртуальным последовательным
 * портом (pty) вместо настоящего COM порта. Mono не может открыть pty: ioctl для линий
 * модема (TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC) дает ENOTTY, а tcsetattr с контролем
 * четности Even дает EINVAL. Здесь эти ошибки считаются успехом, остальное - как есть.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int r = real_ioctl(fd, request, arg);
    if (r < 0 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET
                                     || request == TIOCMBIS || request == TIOCMBIC))
        return 0;
    return r;
}

int tcsetattr(int fd, int actions, const struct termios *t)
{
    static int (*real_tcsetattr)(int, int, const struct termios *);
    if (!real_tcsetattr)
        real_tcsetattr = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");
    int r = real_tcsetattr(fd, actions, t);
    return (r < 0 && errno == EINVAL) ? 0 : r;
}
