/*
 * Stand-in for the modem-control lines of a real serial port (DTR, RTS, ...), for use
 * with a Linux pseudo-terminal in place of a datalogger's serial port.
 *
 * Mono's SerialPort.Open() sets DTR and RTS with the ioctls TIOCMGET/TIOCMSET (and
 * TIOCMBIS/TIOCMBIC elsewhere). A pty refuses them with ENOTTY, so the port does not
 * open. Loaded with LD_PRELOAD, this library lets exactly those four ioctls succeed on a
 * pty: the line bits are kept per file descriptor here. Every other call, and these
 * ioctls on any device that accepts them, go to the C library unchanged.
 *
 * Build: gcc -shared -fPIC -O2 -o libptyshim.so ptyshim.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>

#define MAX_FDS 4096

typedef int (*ioctl_fn)(int, unsigned long, ...);

static int lines[MAX_FDS];

/* Unix98 pty slaves (/dev/pts/N) have majors 136..143; the master (/dev/ptmx) is 5:2. */
static int is_pty(int fd)
{
	struct stat st;

	if (fstat(fd, &st) != 0 || !S_ISCHR(st.st_mode))
		return 0;
	return (major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143)
		|| (major(st.st_rdev) == 5 && minor(st.st_rdev) == 2);
}

int ioctl(int fd, unsigned long request, ...)
{
	static ioctl_fn real_ioctl;
	va_list ap;
	void *arg;
	int rc, saved;

	va_start(ap, request);
	arg = va_arg(ap, void *);
	va_end(ap);

	if (!real_ioctl)
		real_ioctl = (ioctl_fn)dlsym(RTLD_NEXT, "ioctl");

	rc = real_ioctl(fd, request, arg);
	if (rc == 0 || errno != ENOTTY || fd < 0 || fd >= MAX_FDS || arg == 0)
		return rc;
	if (request != TIOCMGET && request != TIOCMSET && request != TIOCMBIS && request != TIOCMBIC)
		return rc;

	saved = errno;
	if (!is_pty(fd)) {
		errno = saved;
		return rc;
	}

	switch (request) {
	case TIOCMGET: *(int *)arg = lines[fd]; break;
	case TIOCMSET: lines[fd] = *(int *)arg; break;
	case TIOCMBIS: lines[fd] |= *(int *)arg; break;
	case TIOCMBIC: lines[fd] &= ~*(int *)arg; break;
	}
	errno = saved;
	return 0;
}
