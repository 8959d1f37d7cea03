/*
 * Stand-in for the sound output of Windows' winmm.dll (libwinmm.so), which Mono lacks: only the waveOut
 * functions NAudio's WaveOutEvent calls (008 MelnoZa.Common's NAudio, 017's function generator), acting as
 * one output device that takes every buffer and plays nothing aloud. Not Microsoft's code.
 *
 * A written buffer is at once no longer queued, so WaveOutEvent refills it when it next wakes (it waits
 * for its callback event, which this stand-in cannot set, no longer than its latency): the sound is read
 * at about the pace it would play, and playback stops at the end of the source as it would.
 */
#include <stdint.h>

#define EXPORT __attribute__((visibility("default")))
#define MMSYSERR_NOERROR 0
#define MMSYSERR_INVALHANDLE 5
#define WAVE_MAPPER ((intptr_t)-1)

static int open_count;

EXPORT int waveOutGetNumDevs(void) { return 1; }

EXPORT int waveOutOpen(intptr_t *handle, intptr_t device, const void *format, intptr_t callback, intptr_t instance, int flags)
{
    (void)format; (void)callback; (void)instance; (void)flags;
    if (device != 0 && device != WAVE_MAPPER) return 2; /* MMSYSERR_BADDEVICEID */
    *handle = ++open_count;
    return MMSYSERR_NOERROR;
}

static int check(intptr_t handle) { return handle > 0 && handle <= open_count ? MMSYSERR_NOERROR : MMSYSERR_INVALHANDLE; }

EXPORT int waveOutPrepareHeader(intptr_t handle, void *header, int size) { (void)header; (void)size; return check(handle); }
EXPORT int waveOutUnprepareHeader(intptr_t handle, void *header, int size) { (void)header; (void)size; return check(handle); }
EXPORT int waveOutWrite(intptr_t handle, void *header, int size) { (void)header; (void)size; return check(handle); }
EXPORT int waveOutReset(intptr_t handle) { return check(handle); }
EXPORT int waveOutPause(intptr_t handle) { return check(handle); }
EXPORT int waveOutRestart(intptr_t handle) { return check(handle); }
EXPORT int waveOutClose(intptr_t handle) { return check(handle); }
