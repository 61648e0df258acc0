/* Stand-in for Windows' Kernel32 on Linux: the two performance-counter calls that GameTimer
   makes, counting nanoseconds of CLOCK_MONOTONIC. Both return nonzero, as Kernel32's do. */
#include <stdint.h>
#include <time.h>

int QueryPerformanceFrequency(int64_t *frequency)
{
    *frequency = 1000000000;
    return 1;
}

int QueryPerformanceCounter(int64_t *count)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    *count = (int64_t)now.tv_sec * 1000000000 + now.tv_nsec;
    return 1;
}
