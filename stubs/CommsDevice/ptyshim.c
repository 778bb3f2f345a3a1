/* Stands in for the modem-control lines of a real serial port: preloaded (LD_PRELOAD) into the
 * program that opens the device stand-in's pseudo-terminal. Mono's SerialPort sets and reads
 * RTS/DTR/DSR/CD with TIOCMBIS, TIOCMBIC, TIOCMGET and TIOCMSET, which a pty refuses with ENOTTY;
 * for those four requests only, the failure becomes success (TIOCMGET reports no lines set).
 * A real port whose device is unplugged fails its reads; a pty whose other side has gone reads as
 * empty, which Mono's ReadLine returns at once as an empty line. So an empty read of a pty slave (device majors 136-143)
 * fails with EIO, as the unplugged port's would. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <unistd.h>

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

ssize_t read(int fd, void *buf, size_t count)
{
	static ssize_t (*real_read)(int, void *, size_t);
	if (!real_read)
		real_read = (ssize_t (*)(int, void *, size_t))dlsym(RTLD_NEXT, "read");
	ssize_t rc = real_read(fd, buf, count);
	struct stat st;
	if (rc == 0 && count > 0 && fstat(fd, &st) == 0 && S_ISCHR(st.st_mode)
	    && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143) {
		errno = EIO;
		return -1;
	}
	return rc;
}
