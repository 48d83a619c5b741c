/* Stand-in for kernel32.dll's Sleep, the one call UsbHidHelper declares from it: blocks the calling
   thread for the given milliseconds. QRCode_Reader.dll.config maps kernel32.dll here, as Mono's own
   configuration otherwise sends kernel32.dll calls into Mono. */
#include <errno.h>
#include <time.h>

void Sleep(int dwMilliseconds)
{
    struct timespec left = { dwMilliseconds / 1000, (dwMilliseconds % 1000) * 1000000L };
    while (nanosleep(&left, &left) == -1 && errno == EINTR)
        ;
}
