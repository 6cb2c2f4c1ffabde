/* Stand-in for the card reader maker's native module, not the module itself: the entry points
   that src/Module1.cs declares, over a simulated bench of two USB readers kept in memory for
   the life of the process. Built by gcc into libmprotocol.so beside the tests and the example. */
#include <stdbool.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>


uint32_t MpuAND(uint32_t a, uint32_t b) { return a & b; }
uint32_t MpuOR(uint32_t a, uint32_t b) { return a | b; }
uint32_t MpuXOR(uint32_t a, uint32_t b) { return a ^ b; }
uint32_t MpuSHL(uint32_t v, int32_t n) { return (uint32_t)n >= 32 ? 0 : v << n; }
uint32_t MpuSHR(uint32_t v, int32_t n) { return (uint32_t)n >= 32 ? 0 : v >> n; }
uint32_t MpuSetBit(uint32_t v, int32_t n) { return v | MpuSHL(1, n); }
uint32_t MpuDelBit(uint32_t v, int32_t n) { return v & ~MpuSHL(1, n); }
uint32_t MpuGetBit(uint32_t v, int32_t n) { return MpuSHR(v, n) & 1; }
bool MpuTstBit(uint32_t v, int32_t n) { return MpuGetBit(v, n); }
uint16_t MpuMask(int32_t o, int32_t s) { return (uint16_t)MpuSHL(MpuSHL(1, s) - 1, o); }
uint32_t MpuEncodeDate(uint32_t d, uint32_t m, uint32_t y) { return y << 16 | m << 8 | d; }


uint32_t MpuSystemDate(void)
{
    time_t t = time(NULL);
    struct tm *p = localtime(&t);
    return MpuEncodeDate(p->tm_mday, p->tm_mon + 1, p->tm_year + 1900);
}
