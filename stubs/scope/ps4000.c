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
#include <string.h>

#define EXPORT __attribute__((visibility("default")))
#define MAX_RATE 80e6
#define NVH_FIX 0x4E5648u

static sim_unit unit = { .n_channels = 4, .lock = PTHREAD_MUTEX_INITIALIZER };

#pragma pack(push, 1)
typedef struct {
    int16_t threshold_upper;
    uint16_t hysteresis_upper;
    int16_t threshold_lower;
    uint16_t hysteresis_lower;
    int32_t channel;
    int32_t threshold_mode;
} trigger_properties;

typedef struct {
    int32_t state[7];             /* A, B, C, D, external, aux, pulse width: 0 don't care, 1 true */
} trigger_conditions;
#pragma pack(pop)

static trigger_properties props[4];
static int32_t directions[4];
static int trigger_source = -1;
static int32_t auto_trigger_ms;

static double interval_of(uint32_t timebase)
{
    return timebase >= 4 ? 8.0 * (timebase - 2) / MAX_RATE : (timebase + 1.0) / MAX_RATE;
}

static void apply_trigger(void)
{
    if (trigger_source < 0) {
        sim_set_trigger(&unit, 0, 0, 0, 1, 0);
        return;
    }
    double level = sim_counts_to_volts(&unit, trigger_source, props[trigger_source].threshold_upper);
    sim_set_trigger(&unit, 1, trigger_source, level, directions[trigger_source] != 3, auto_trigger_ms);
}

EXPORT uint32_t ps4000ApplyFix(int32_t fix, int16_t value)
{
    (void)fix;
    (void)value;
    return SIM_OK;
}

EXPORT uint32_t ps4000ApplyFixEx(int16_t handle, uint32_t fix, uint16_t value)
{
    uint32_t status = sim_check(&unit, handle);
    if (status != SIM_OK || fix != NVH_FIX)
        return status;
    if (value == 0xFFFF)
        return unit.nvh ? SIM_OK : SIM_LICENCE_NOT_ENABLED;
    unit.nvh = value != 0;
    return SIM_OK;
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
    const char *value;
    if (info == 0)
        value = "1.5.2.0";
    else if (sim_check(&unit, handle) != SIM_OK)
        return SIM_INVALID_HANDLE;
    else if (info == 1)
        value = "2.0";
    else if (info == 2)
        value = "1";
    else if (info == 3)
        value = "4424";
    else if (info == 4)
        value = "STB42 0001";
    else if (info == 5)
        value = "01Jan25";
    else
        return SIM_INFO_UNAVAILABLE;
    return sim_unit_info(value, text, length, required);
}

EXPORT uint32_t ps4000FlashLed(int16_t handle, int16_t start)
{
    (void)start;
    return sim_check(&unit, handle);
}

EXPORT uint32_t ps4000OpenUnitAsync(int16_t *status)
{
    uint32_t result = sim_open_start(&unit);
    if (status)
        *status = result == SIM_OK ? 1 : 0;
    return result;
}

EXPORT uint32_t ps4000OpenUnitProgress(int16_t *handle, int16_t *progress, int16_t *complete)
{
    int done = sim_open_progress(&unit, handle, progress);
    if (complete)
        *complete = (int16_t)done;
    return SIM_OK;
}

EXPORT uint32_t ps4000CloseUnit(int16_t handle)
{
    uint32_t status = sim_check(&unit, handle);
    if (status == SIM_OK)
        sim_close(&unit);
    return status;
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

EXPORT uint32_t ps4000SetTriggerChannelConditions(int16_t handle, const trigger_conditions *conditions, int32_t count)
{
    uint32_t status = sim_check(&unit, handle);
    if (status != SIM_OK)
        return status;
    trigger_source = -1;
    for (int32_t i = 0; conditions != NULL && i < count; i++)
        for (int c = 0; c < 4; c++)
            if (conditions[i].state[c] == 1)
                trigger_source = c;
    apply_trigger();
    return SIM_OK;
}

EXPORT uint32_t ps4000SetTriggerChannelProperties(int16_t handle, const trigger_properties *properties, int16_t count,
                                                  int16_t aux_output, int32_t auto_trigger)
{
    (void)aux_output;
    uint32_t status = sim_check(&unit, handle);
    if (status != SIM_OK)
        return status;
    memset(props, 0, sizeof props);
    for (int16_t i = 0; properties != NULL && i < count; i++)
        if (properties[i].channel >= 0 && properties[i].channel < 4)
            props[properties[i].channel] = properties[i];
    auto_trigger_ms = auto_trigger;
    apply_trigger();
    return SIM_OK;
}

EXPORT uint32_t ps4000SetTriggerChannelDirections(int16_t handle, int32_t a, int32_t b, int32_t c, int32_t d,
                                                  int32_t ext, int32_t aux)
{
    (void)ext;
    (void)aux;
    uint32_t status = sim_check(&unit, handle);
    if (status != SIM_OK)
        return status;
    directions[0] = a;
    directions[1] = b;
    directions[2] = c;
    directions[3] = d;
    apply_trigger();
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
    uint32_t status = sim_check(&unit, handle);
    if (status != SIM_OK)
        return status;
    if (interval_ns)
        *interval_ns = (int32_t)(interval_of(timebase) * 1e9 + 0.5);
    if (max_samples)
        *max_samples = 32 * 1024 * 1024;
    return samples < 0 ? SIM_INVALID_PARAMETER : SIM_OK;
}

EXPORT uint32_t ps4000MemorySegments(int16_t handle, uint16_t segments, int32_t *max_samples)
{
    uint32_t status = sim_check(&unit, handle);
    if (max_samples)
        *max_samples = segments ? 32 * 1024 * 1024 / segments : 0;
    return status;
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
    uint32_t status = sim_check(&unit, handle);
    if (status != SIM_OK)
        return status;
    if (pre < 0 || post < 0)
        return SIM_INVALID_PARAMETER;
    double dt = interval_of(timebase);
    if (time_indisposed_ms)
        *time_indisposed_ms = (int32_t)((pre + post) * dt * 1e3);
    return sim_run_block(&unit, (uint64_t)pre, (uint64_t)post, dt, ready, param);
}

EXPORT uint32_t ps4000GetValues(int16_t handle, uint32_t start, uint32_t *samples, uint32_t ratio, int32_t mode,
                                uint16_t segment, int16_t *overflow)
{
    (void)mode;
    (void)segment;
    uint32_t status = sim_check(&unit, handle);
    return status != SIM_OK ? status : sim_get_values(&unit, start, samples, ratio, overflow);
}

EXPORT uint32_t ps4000GetValuesAsync(int16_t handle, uint32_t start, uint32_t samples, uint32_t ratio, int32_t mode,
                                     uint16_t segment, sim_data_ready_t ready, void *param)
{
    (void)mode;
    (void)segment;
    uint32_t status = sim_check(&unit, handle);
    if (status != SIM_OK)
        return status;
    int16_t overflow = 0;
    status = sim_get_values(&unit, start, &samples, ratio, &overflow);
    if (status == SIM_OK && ready)
        ready(handle, (int32_t)samples, 0, overflow, 0, 0, 0, param);
    return status;
}

EXPORT uint32_t ps4000GetTriggerTimeOffset64(int16_t handle, int64_t *time, int32_t *units, uint16_t segment)
{
    (void)segment;
    if (time)
        *time = 0;
    if (units)
        *units = 2;
    return sim_check(&unit, handle);
}

EXPORT uint32_t ps4000RunStreaming(int16_t handle, uint32_t *interval, int32_t units, uint32_t pre, uint32_t post,
                                   int16_t auto_stop, uint32_t ratio, uint32_t overview_size)
{
    (void)overview_size;
    uint32_t status = sim_check(&unit, handle);
    if (status != SIM_OK)
        return status;
    if (interval == NULL)
        return SIM_NULL_PARAMETER;
    return sim_run_streaming(&unit, *interval * sim_time_unit(units), pre, post, auto_stop, ratio);
}

EXPORT uint32_t ps4000GetStreamingLatestValues(int16_t handle, sim_data_ready_t ready, void *param)
{
    uint32_t status = sim_check(&unit, handle);
    return status != SIM_OK ? status : sim_streaming_latest(&unit, ready, param, NULL);
}

EXPORT uint32_t ps4000Stop(int16_t handle)
{
    uint32_t status = sim_check(&unit, handle);
    if (status == SIM_OK)
        sim_stop(&unit);
    return status;
}
