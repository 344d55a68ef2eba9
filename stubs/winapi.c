/* Stand-in for the Windows DLLs that sndlib's Module calls (WINMM, KERNEL32, msvcrt), so the
   library runs under Mono. It is no sound device: it keeps track of the handles it hands out and
   writes to stderr what the device is told. One wave-out and one wave-in device, id 0. */
#include <stdio.h>
#include <stdlib.h>
#include <stdint.h>

#define WAVE_MAPPER 0xFFFFFFFFu
#define MMSYSERR_BADDEVICEID 2u
#define MMSYSERR_INVALHANDLE 5u
#define HEAP_ZERO_MEMORY 8u

#pragma pack(push, 1)
typedef struct { uint16_t wFormatTag, nChannels; uint32_t nSamplesPerSec, nAvgBytesPerSec;
                 uint16_t nBlockAlign, wBitsPerSample, cbSize; } WAVEFORMATEX;
#pragma pack(pop)

struct device { const char *kind; struct device *next; };
static struct device *open_devices;

static unsigned device_open(const char *kind, void **handle, unsigned id, const WAVEFORMATEX *format)
{
    struct device *device;
    *handle = NULL;
    if (id != 0 && id != WAVE_MAPPER) {
        fprintf(stderr, "stub %s: open device %u: no such device\n", kind, id);
        return MMSYSERR_BADDEVICEID;
    }
    device = malloc(sizeof *device);
    device->kind = kind;
    device->next = open_devices;
    open_devices = device;
    *handle = device;
    fprintf(stderr, "stub %s: open device %u: %u channels, %u Hz, %u bits\n", kind, id,
            format->nChannels, format->nSamplesPerSec, format->wBitsPerSample);
    return 0;
}

static unsigned device_act(const char *kind, void *handle, const char *what, int close)
{
    struct device **p, *device;
    for (p = &open_devices; *p; p = &(*p)->next) {
        if (*p == handle && (*p)->kind == kind) {
            fprintf(stderr, "stub %s: %s %p\n", kind, what, handle);
            if (close) {
                device = *p;
                *p = device->next;
                free(device);
            }
            return 0;
        }
    }
    fprintf(stderr, "stub %s: %s %p: invalid handle\n", kind, what, handle);
    return MMSYSERR_INVALHANDLE;
}

unsigned waveInOpen(void **handle, unsigned id, const WAVEFORMATEX *format, unsigned callback,
                    unsigned instance, unsigned flags)
{
    return device_open("wave in", handle, id, format);
}

unsigned waveInClose(void *handle) { return device_act("wave in", handle, "close", 1); }

unsigned waveOutOpen(void **handle, unsigned id, const WAVEFORMATEX *format, unsigned callback,
                     unsigned instance, unsigned flags)
{
    return device_open("wave out", handle, id, format);
}

unsigned waveOutPause(void *handle) { return device_act("wave out", handle, "pause", 0); }
unsigned waveOutRestart(void *handle) { return device_act("wave out", handle, "restart", 0); }
unsigned waveOutClose(void *handle) { return device_act("wave out", handle, "close", 1); }

static int process_heap;
void *GetProcessHeap(void) { return &process_heap; }

void *HeapAlloc(void *heap, unsigned flags, unsigned size)
{
    return (flags & HEAP_ZERO_MEMORY) ? calloc(1, size) : malloc(size);
}

int HeapFree(void *heap, unsigned flags, void *memory) { free(memory); return 1; }

/* C++'s operator new and delete (msvcrt's ??2@YAPAXI@Z and ??3@YAXPAX@Z, mapped in sndlib.dll.config). */
void *cpp_new(unsigned size) { return malloc(size); }
void cpp_delete(void *memory) { free(memory); }
