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


#define MP_NODEV 0x80000001u
#define MP_RANGE 0x80000002u
#define MP_ABORT 0x80000003u
#define NDEV 2
#define NBLK 80
#define BLKSIZ 10

static const uint32_t aSnr[NDEV] = { 4711, 4712 };
static const uint32_t aId101[NDEV] = { 0x1010, 0x1011 };
static struct
{
    bool bOpen;
    uint16_t wUse;
    uint8_t aCar[NBLK * BLKSIZ];
} aRdr[NDEV];


uint32_t MnpAbout(void) { return 0x0100; }
uint32_t MpcUsbDev(void) { return NDEV; }
uint32_t MpcHidDev(void) { return 0; }
uint32_t MpcUsbSnr(uint32_t nDev) { return nDev < NDEV ? aSnr[nDev] : 0; }
uint32_t MnpGetID101(uint32_t nDev) { return nDev < NDEV ? aId101[nDev] : 0; }


uint32_t MnpInit(const char *sNam)
{
    printf("mprotocol: init %s\n", sNam ? sNam : "(no name)");
    fflush(stdout);
    return 0;
}


uint32_t MnpExit(void)
{
    for (int i = 0; i < NDEV; i++)
        aRdr[i].bOpen = false;
    return 0;
}


uint32_t MnpGetIndx(const char *sStr)
{
    char *e;
    unsigned long n = sStr && *sStr ? strtoul(sStr, &e, 10) : 0;
    for (uint32_t i = 0; i < NDEV; i++)
        if (n == aSnr[i] && *e == 0)
            return i;
    return UINT32_MAX;
}


uint32_t MpcComChk(uint32_t nCom)
{
    char sDev[32];
    snprintf(sDev, sizeof sDev, "/dev/ttyS%u", nCom - 1);
    return nCom != 0 && access(sDev, F_OK) == 0 ? nCom : 0;
}


static bool Opened(uint32_t nHnd) { return nHnd < NDEV && aRdr[nHnd].bOpen; }
uint32_t MnpFlush(uint32_t nHnd) { return Opened(nHnd) ? 0 : MP_NODEV; }
uint32_t MnpWaitAck(uint32_t nHnd, uint32_t nSec) { return Opened(nHnd) ? 0 : MP_NODEV; }


uint32_t MnpOpen(uint32_t nDev, uint32_t *nHnd)
{
    if (nDev >= NDEV)
    {
        *nHnd = UINT32_MAX;
        return MP_NODEV;
    }
    aRdr[nDev].bOpen = true;
    *nHnd = nDev;
    return 0;
}


uint32_t MnpClose(uint32_t nHnd)
{
    if (!Opened(nHnd))
        return MP_NODEV;
    aRdr[nHnd].bOpen = false;
    return 0;
}


uint32_t MnpReaderState(uint32_t nHnd, uint8_t cLed)
{
    if (!Opened(nHnd))
        return MP_NODEV;
    printf("reader %u: leds 0x%02X\n", aSnr[nHnd], cLed);
    fflush(stdout);
    return cLed;
}


uint32_t MnpDisplay(uint32_t nHnd, uint8_t cAtr, int32_t nLin, const char *sTxt)
{
    if (!Opened(nHnd))
        return MP_NODEV;
    if (nLin < 0 || nLin > 3)
        return MP_RANGE;
    printf("reader %u: line %d (attr 0x%02X): %s\n", aSnr[nHnd], nLin, cAtr, sTxt);
    fflush(stdout);
    return 0;
}


uint32_t MnsSetFileSize(uint32_t nHnd, uint16_t wUse)
{
    if (!Opened(nHnd))
        return MP_NODEV;
    if (wUse > NBLK * BLKSIZ)
        return MP_RANGE;
    aRdr[nHnd].wUse = wUse;
    return 0;
}


uint32_t MnsSetBlockAttr(uint32_t nHnd, uint32_t nNum, uint8_t cTyp, uint8_t cAtr)
{
    if (!Opened(nHnd))
        return MP_NODEV;
    if (nNum >= NBLK)
        return MP_RANGE;
    aRdr[nHnd].aCar[nNum * BLKSIZ] = cTyp;
    aRdr[nHnd].aCar[nNum * BLKSIZ + 1] = cAtr;
    return 0;
}


uint32_t MnsWriteField(uint32_t nHnd, uint32_t nTyp, uint32_t nNum, uint32_t nOfs, uint32_t nSiz, uint32_t nVal)
{
    if (!Opened(nHnd))
        return MP_NODEV;
    if (nNum >= NBLK || nSiz < 1 || nSiz > 32 || nOfs + nSiz > 64 || aRdr[nHnd].aCar[nNum * BLKSIZ] != nTyp)
        return MP_RANGE;
    uint8_t *aDat = aRdr[nHnd].aCar + nNum * BLKSIZ + 2;
    for (uint32_t i = 0, b = nOfs; i < nSiz; i++, b++)
        aDat[b / 8] = MpuGetBit(nVal, i) ? MpuSetBit(aDat[b / 8], b % 8) : MpuDelBit(aDat[b / 8], b % 8);
    return 0;
}


typedef bool (*cbProg)(int32_t nPos, int32_t nMax, int32_t nObj);

/* Copies nSiz bytes between pImg and the carrier, 10 bytes a step, asking pProg after each. */
static uint32_t Transfer(uint32_t nHnd, uint8_t *pImg, int32_t nSiz, cbProg pProg, bool bRead)
{
    for (int32_t nPos = 0; nPos < nSiz; nPos += BLKSIZ)
    {
        int32_t n = nSiz - nPos < BLKSIZ ? nSiz - nPos : BLKSIZ;
        uint8_t *pCar = aRdr[nHnd].aCar + nPos;
        memcpy(bRead ? pImg + nPos : pCar, bRead ? pCar : pImg + nPos, n);
        if (pProg && !pProg(nPos + n, nSiz, nPos / BLKSIZ))
            return MP_ABORT;
    }
    return 0;
}


uint32_t MnsReadFile(uint32_t nHnd, uint8_t *pImg, uint32_t nMax, uint32_t *nSiz, cbProg pProg)
{
    *nSiz = 0;
    if (!Opened(nHnd))
        return MP_NODEV;
    if (nMax < aRdr[nHnd].wUse)
        return MP_RANGE;
    uint32_t r = Transfer(nHnd, pImg, aRdr[nHnd].wUse, pProg, true);
    if (r == 0)
        *nSiz = aRdr[nHnd].wUse;
    return r;
}


uint32_t MnsWriteFile(uint32_t nHnd, uint8_t *pImg, int32_t nSiz, cbProg pProg)
{
    if (!Opened(nHnd))
        return MP_NODEV;
    if (nSiz < 0 || nSiz > NBLK * BLKSIZ)
        return MP_RANGE;
    uint32_t r = Transfer(nHnd, pImg, nSiz, pProg, false);
    if (r == 0)
        aRdr[nHnd].wUse = nSiz;
    return r;
}
