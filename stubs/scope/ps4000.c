/*
 * Stand-in for the vendor's native ps4000 driver library (libps4000.so, "ps4000.dll" on Windows):
 * only the functions 006 Velbebex.Devices (class PS4000) calls, with the signatures it declares,
 * acting as one connected 4-channel unit of that series (see scope_sim.h). Not the vendor's code.
 *
 * Unit information: driver version 1.5.2.0, variant "4424", batch and serial "STB42 0001".
 * Time base n: interval = (n + 1) / 80 MHz for n < 4, else 8 (n - 2) / 80 MHz.
 * NVH licence (ApplyFixEx, fix 0x4E5648): value 0xFFFF asks (OK = enabled), any other value sets it
 * (0 clears it); it starts not enabled.
 */
#include "scope_sim.h"

#include <stddef.h>

#define EXPORT __attribute__((visibility("default")))
#define MAX_RATE 80e6
#define MEMORY (32 * 1024 * 1024)
#define NVH_FIX 0x4E5648u

static sim_unit unit = { .n_channels = 4, .trig_source = -1, .lock = PTHREAD_MUTEX_INITIALIZER };

static const char *const info_texts[] = { "1.5.2.0", "2.0", "1", "4424", "STB42 0001", "01Jan25" };

typedef struct {
    int32_t state[7];             /* A, B, C, D, external, aux, pulse width: 0 don't care, 1 true */
} trigger_conditions;

static double interval_of(uint32_t timebase)
{
    return timebase >= 4 ? 8.0 * (timebase - 2) / MAX_RATE : (timebase + 1.0) / MAX_RATE;
}

EXPORT uint32_t ps4000ApplyFix(int32_t fix, int16_t value)
{
    (void)fix;
    (void)value;
    return SIM_OK;
}

EXPORT uint32_t ps4000ApplyFixEx(int16_t handle, uint32_t fix, uint16_t value)
{
    return sim_apply_nvh(&unit, handle, fix, NVH_FIX, value);
}

EXPORT uint32_t ps4000HasCurrentSource(int16_t handle, int32_t channel, int16_t *has_source)
{
    uint32_t status = sim_check(&unit, handle);
    if (has_source)
        *has_source = 0;
    if (status == SIM_OK && (channel < 0 || channel >= unit.n_channels))
        status = SIM_INVALID_CHANNEL;
    return status;
}

EXPORT uint32_t ps4000GetUnitInfo(int16_t handle, char *text, int16_t length, int16_t *required, uint32_t info)
{
    return sim_info_of(&unit, handle, info_texts, 6, info, text, length, required);
}

EXPORT uint32_t ps4000FlashLed(int16_t handle, int16_t start)
{
    (void)start;
    return sim_check(&unit, handle);
}

EXPORT uint32_t ps4000OpenUnitAsync(int16_t *status)
{
    return sim_open_async(&unit, status);
}

EXPORT uint32_t ps4000OpenUnitProgress(int16_t *handle, int16_t *progress, int16_t *complete)
{
    return sim_open_poll(&unit, handle, progress, complete);
}

EXPORT uint32_t ps4000CloseUnit(int16_t handle)
{
    return sim_close_handle(&unit, handle);
}

EXPORT uint32_t ps4000SetChannel(int16_t handle, int32_t channel, int16_t enabled, int16_t dc, int32_t range)
{
    (void)dc;
    uint32_t status = sim_check(&unit, handle);
    return status != SIM_OK ? status : sim_set_channel(&unit, channel, enabled, range);
}

EXPORT uint32_t ps4000SetProbe(int16_t handle, int32_t probe, int32_t range)
{
    (void)probe;
    (void)range;
    return sim_check(&unit, handle);
}

/* The channel whose condition is true becomes the trigger source; no conditions: no trigger. */
EXPORT uint32_t ps4000SetTriggerChannelConditions(int16_t handle, const trigger_conditions *conditions, int32_t count)
{
    uint32_t status = sim_check(&unit, handle);
    if (status != SIM_OK)
        return status;
    int source = -1;
    for (int32_t i = 0; conditions != NULL && i < count; i++)
        for (int c = 0; c < 4; c++)
            if (conditions[i].state[c] == 1)
                source = c;
    sim_trigger_source(&unit, source);
    return SIM_OK;
}

EXPORT uint32_t ps4000SetTriggerChannelProperties(int16_t handle, const sim_trigger_properties *properties,
                                                  int16_t count, int16_t aux_output, int32_t auto_trigger_ms)
{
    (void)aux_output;
    uint32_t status = sim_check(&unit, handle);
    if (status == SIM_OK)
        sim_trigger_properties_set(&unit, properties, count, auto_trigger_ms);
    return status;
}

EXPORT uint32_t ps4000SetTriggerChannelDirections(int16_t handle, int32_t a, int32_t b, int32_t c, int32_t d,
                                                  int32_t ext, int32_t aux)
{
    (void)ext;
    (void)aux;
    uint32_t status = sim_check(&unit, handle);
    if (status != SIM_OK)
        return status;
    int32_t directions[4] = { a, b, c, d };
    for (int ch = 0; ch < 4; ch++)
        sim_trigger_direction(&unit, ch, directions[ch]);
    return SIM_OK;
}

EXPORT uint32_t ps4000SetTriggerDelay(int16_t handle, uint32_t delay)
{
    (void)delay;
    return sim_check(&unit, handle);
}

EXPORT uint32_t ps4000GetTimebase(int16_t handle, uint32_t timebase, int32_t samples, int32_t *interval_ns,
                                  int16_t oversample, int32_t *max_samples, uint16_t segment)
{
    (void)oversample;
    (void)segment;
    return sim_timebase(&unit, handle, interval_of(timebase), samples, MEMORY, interval_ns, NULL, max_samples);
}

EXPORT uint32_t ps4000MemorySegments(int16_t handle, uint16_t segments, int32_t *max_samples)
{
    if (max_samples)
        *max_samples = segments ? MEMORY / segments : 0;
    return sim_check(&unit, handle);
}

EXPORT uint32_t ps4000SetDataBuffer(int16_t handle, int32_t channel, int16_t *buffer, int32_t length)
{
    uint32_t status = sim_check(&unit, handle);
    return status != SIM_OK ? status : sim_set_buffers(&unit, channel, buffer, buffer, length);
}

EXPORT uint32_t ps4000SetDataBuffers(int16_t handle, int32_t channel, int16_t *max, int16_t *min, int32_t length)
{
    uint32_t status = sim_check(&unit, handle);
    return status != SIM_OK ? status : sim_set_buffers(&unit, channel, max, min, length);
}

EXPORT uint32_t ps4000RunBlock(int16_t handle, int32_t pre, int32_t post, uint32_t timebase, int16_t oversample,
                               int32_t *time_indisposed_ms, uint16_t segment, sim_block_ready_t ready, void *param)
{
    (void)oversample;
    (void)segment;
    return sim_block(&unit, handle, pre, post, interval_of(timebase), time_indisposed_ms, ready, param);
}

EXPORT uint32_t ps4000GetValues(int16_t handle, uint32_t start, uint32_t *samples, uint32_t ratio, int32_t mode,
                                uint16_t segment, int16_t *overflow)
{
    (void)mode;
    (void)segment;
    return sim_values(&unit, handle, start, samples, ratio, overflow);
}

EXPORT uint32_t ps4000GetValuesAsync(int16_t handle, uint32_t start, uint32_t samples, uint32_t ratio, int32_t mode,
                                     uint16_t segment, sim_data_ready_t ready, void *param)
{
    (void)mode;
    (void)segment;
    return sim_values_async(&unit, handle, start, samples, ratio, ready, param);
}

EXPORT uint32_t ps4000GetTriggerTimeOffset64(int16_t handle, int64_t *time, int32_t *units, uint16_t segment)
{
    (void)segment;
    return sim_trigger_offset(&unit, handle, time, units);
}

EXPORT uint32_t ps4000RunStreaming(int16_t handle, uint32_t *interval, int32_t units, uint32_t pre, uint32_t post,
                                   int16_t auto_stop, uint32_t ratio, uint32_t overview_size)
{
    (void)overview_size;
    return sim_streaming(&unit, handle, interval, units, pre, post, auto_stop, ratio);
}

EXPORT uint32_t ps4000GetStreamingLatestValues(int16_t handle, sim_data_ready_t ready, void *param)
{
    return sim_latest(&unit, handle, ready, param);
}

EXPORT uint32_t ps4000Stop(int16_t handle)
{
    return sim_stop_handle(&unit, handle);
}
