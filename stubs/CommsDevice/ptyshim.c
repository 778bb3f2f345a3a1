/* Stands in for the modem-control lines of a real serial port: preloaded (LD_PRELOAD) into the
 * program that opens the device stand-in's pseudo-terminal. Mono's SerialPort sets and reads
 * RTS/DTR/DSR/CD with TIOCMBIS, TIOCMBIC, TIOCMGET and TIOCMSET, which a pty refuses with ENOTTY;
 * for those four requests only, the failure becomes success (TIOCMGET reports no lines set). */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...);
	va_list ap;
	va_start(ap, request);
	void *arg = va_arg(ap, void *);
	va_end(ap);
	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
	int rc = real_ioctl(fd, request, arg);
	if (rc == -1 && errno == ENOTTY && (request == TIOCMBIS || request == TIOCMBIC || request == TIOCMGET || request == TIOCMSET)) {
		if (request == TIOCMGET && arg)
			*(int *)arg = 0;
		return 0;
	}
	return rc;
}
