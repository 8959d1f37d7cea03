/*
 * Stand-in for the vendor's native ps4000a driver library (libps4000a.so, "ps4000a.dll" on Windows):
 * only the functions 006 Velbebex.Devices (class PS4000A) calls, with the signatures it declares,
 * acting as one connected 4-channel unit of that series (see scope_sim.h). Not the vendor's code.
 *
 * Unit information: driver version 2.2.8.0, variant "4425A", batch and serial "STA42 0002".
 * Time base n: interval = (n + 1) / 80 MHz for n < 4, else 8 (n - 2) / 80 MHz.
 * Intelligent probes: the probe interaction callback reports one entry per channel; a channel has a
 * probe when SCOPE_STUB_PROBES names it, e.g. "A:33,C:2" (channel letter : probe number).
 * NVH licence (ApplyFixEx, fix 0x4E5648): value 0xFFFF asks (OK = enabled), any other value sets it
 * (0 clears it); it starts not enabled.
 */
#define _POSIX_C_SOURCE 200809L
#include "scope_sim.h"

#include <stdlib.h>
#include <string.h>
#include <time.h>

#define EXPORT __attribute__((visibility("default")))
#define MAX_RATE 80e6
#define MEMORY (256 * 1024 * 1024)
#define NVH_FIX 0x4E5648u
#define CHANNELS 4

static sim_unit unit = { .n_channels = CHANNELS, .trig_source = -1, .lock = PTHREAD_MUTEX_INITIALIZER };

static const char *const info_texts[] = {
    "2.2.8.0", "2.0", "1", "4425A", "STA42 0002", "01Jan25", NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, "libps4000a.so"
};

#pragma pack(push, 1)
typedef struct {
    int32_t source;
    int32_t state;                /* 1 true */
} trigger_condition;

typedef struct {
    int32_t channel;
    int32_t direction;            /* 2 rising, 3 falling */
} trigger_direction;

typedef struct {
    uint16_t connected;
    int32_t channel;
    uint16_t enabled;
    int32_t probe;
    uint8_t requires_power;
    uint8_t is_powered;
    uint32_t status;
    int32_t probe_off;
    int32_t range_first;
    int32_t range_last;
    int32_t range_current;
    int32_t coupling_first;
    int32_t coupling_last;
    int32_t coupling_current;
    int32_t filter_flags;
    int32_t filter_current;
    int32_t default_filter;
} probe_interaction;
#pragma pack(pop)

typedef void (*probe_interactions_t)(int16_t handle, uint32_t status, probe_interaction *probes, uint32_t count);

static double interval_of(uint32_t timebase)
{
    return timebase >= 4 ? 8.0 * (timebase - 2) / MAX_RATE : (timebase + 1.0) / MAX_RATE;
}

EXPORT uint32_t ps4000aApplyFix(int32_t fix, int16_t value)
{
    (void)fix;
    (void)value;
    return SIM_OK;
}

EXPORT uint32_t ps4000aApplyFixEx(int16_t handle, uint32_t fix, uint16_t value)
{
    return sim_apply_nvh(&unit, handle, fix, NVH_FIX, value);
}

EXPORT uint32_t ps4000aGetUnitInfo(int16_t handle, char *text, int16_t length, int16_t *required, uint32_t info)
{
    return sim_info_of(&unit, handle, info_texts, 15, info, text, length, required);
}

EXPORT uint32_t ps4000aFlashLed(int16_t handle, int16_t start)
{
    (void)start;
    return sim_check(&unit, handle);
}

EXPORT uint32_t ps4000aOpenUnitAsync(int16_t *status, const char *serial)
{
    (void)serial;
    return sim_open_async(&unit, status);
}

EXPORT uint32_t ps4000aOpenUnitProgress(int16_t *handle, int16_t *progress, int16_t *complete)
{
    return sim_open_poll(&unit, handle, progress, complete);
}

EXPORT uint32_t ps4000aChangePowerSource(int16_t handle, uint32_t power)
{
    (void)power;
    return sim_check(&unit, handle);
}

EXPORT uint32_t ps4000aCloseUnit(int16_t handle)
{
    return sim_close_handle(&unit, handle);
}

EXPORT uint32_t ps4000aSetChannel(int16_t handle, int32_t channel, int16_t enabled, int16_t type, int32_t range,
                                  float offset)
{
    (void)type;
    (void)offset;
    uint32_t status = sim_check(&unit, handle);
    return status != SIM_OK ? status : sim_set_channel(&unit, channel, enabled, range);
}

EXPORT uint32_t ps4000aSetBandwidthFilter(int16_t handle, int32_t channel, int32_t limiter)
{
    uint32_t status = sim_check(&unit, handle);
    if (status == SIM_OK && (channel < 0 || channel >= CHANNELS || limiter < 0 || limiter > 3))
        status = SIM_INVALID_PARAMETER;
    return status;
}

typedef struct {
    probe_interactions_t callback;
    int16_t handle;
    probe_interaction probes[CHANNELS];
} probe_report;

static void *report_probes(void *arg)
{
    probe_report *report = arg;
    struct timespec delay = { 0, 20 * 1000 * 1000 };
    nanosleep(&delay, NULL);
    if (sim_check(&unit, report->handle) == SIM_OK)
        report->callback(report->handle, SIM_OK, report->probes, CHANNELS);
    free(report);
    return NULL;
}

/* Reports (on the driver's own thread, shortly after) the probe on each channel, as named by
   SCOPE_STUB_PROBES ("A:33,C:2"). */
EXPORT uint32_t ps4000aSetProbeInteractionCallback(int16_t handle, probe_interactions_t callback)
{
    uint32_t status = sim_check(&unit, handle);
    if (status != SIM_OK || callback == NULL)
        return status;

    probe_report *report = calloc(1, sizeof *report);
    if (report == NULL)
        return SIM_NOT_USED;
    report->callback = callback;
    report->handle = handle;
    probe_interaction *probes = report->probes;
    for (int c = 0; c < CHANNELS; c++) {
        probes[c].channel = c;
        probes[c].enabled = (uint16_t)unit.enabled[c];
        probes[c].range_first = 0;
        probes[c].range_last = 13;
        probes[c].range_current = 10;
        probes[c].coupling_last = 1;
        probes[c].coupling_current = 1;
    }
    const char *spec = getenv("SCOPE_STUB_PROBES");
    while (spec != NULL && *spec) {
        int c = (*spec | 0x20) - 'a';
        const char *colon = strchr(spec, ':');
        if (colon != NULL && c >= 0 && c < CHANNELS) {
            probes[c].connected = 1;
            probes[c].probe = atoi(colon + 1);
            probes[c].requires_power = 1;
            probes[c].is_powered = 1;
        }
        spec = strchr(spec, ',');
        if (spec)
            spec++;
    }
    pthread_t thread;
    if (pthread_create(&thread, NULL, report_probes, report) != 0) {
        free(report);
        return SIM_NOT_USED;
    }
    pthread_detach(thread);
    return SIM_OK;
}

EXPORT uint32_t ps4000aCalibrateProbe(int16_t handle, int32_t channel, uint16_t *requires_calibration)
{
    uint32_t status = sim_check(&unit, handle);
    if (status == SIM_OK && (channel < 0 || channel >= CHANNELS))
        status = SIM_INVALID_CHANNEL;
    if (requires_calibration)
        *requires_calibration = 0;
    return status;
}

EXPORT uint32_t ps4000aSetAccelerometerProbeAxis(int16_t handle, int32_t channel, int16_t axis)
{
    uint32_t status = sim_check(&unit, handle);
    if (status == SIM_OK && (channel < 0 || channel >= CHANNELS || axis < 0 || axis > 2))
        status = SIM_INVALID_PARAMETER;
    return status;
}

EXPORT uint32_t ps4000aRegisterProbeLedColour(int16_t handle, int32_t probe, const void *colours, uint16_t count)
{
    (void)probe;
    uint32_t status = sim_check(&unit, handle);
    if (status == SIM_OK && count > 0 && colours == NULL)
        status = SIM_NULL_PARAMETER;
    return status;
}

EXPORT uint32_t ps4000aSetProbeLedDefaults(int16_t handle, int16_t enabled)
{
    (void)enabled;
    return sim_check(&unit, handle);
}

/* Clears (info bit 1) and adds (bit 2) trigger conditions; a true condition makes its channel the source. */
EXPORT uint32_t ps4000aSetTriggerChannelConditions(int16_t handle, const trigger_condition *conditions, int16_t count,
                                                   int32_t info)
{
    uint32_t status = sim_check(&unit, handle);
    if (status != SIM_OK)
        return status;
    int source = info & 1 ? -1 : unit.trig_source;
    for (int16_t i = 0; conditions != NULL && i < count; i++)
        if (conditions[i].state == 1 && conditions[i].source >= 0 && conditions[i].source < CHANNELS)
            source = conditions[i].source;
    sim_trigger_source(&unit, source);
    return SIM_OK;
}

EXPORT uint32_t ps4000aSetTriggerChannelProperties(int16_t handle, const sim_trigger_properties *properties,
                                                   int16_t count, int16_t aux_output, int32_t auto_trigger_ms)
{
    (void)aux_output;
    uint32_t status = sim_check(&unit, handle);
    if (status == SIM_OK)
        sim_trigger_properties_set(&unit, properties, count, auto_trigger_ms);
    return status;
}

EXPORT uint32_t ps4000aSetTriggerChannelDirections(int16_t handle, const trigger_direction *dirs, int16_t count)
{
    uint32_t status = sim_check(&unit, handle);
    for (int16_t i = 0; status == SIM_OK && dirs != NULL && i < count; i++)
        sim_trigger_direction(&unit, dirs[i].channel, dirs[i].direction);
    return status;
}

EXPORT uint32_t ps4000aSetTriggerDelay(int16_t handle, uint32_t delay)
{
    (void)delay;
    return sim_check(&unit, handle);
}

EXPORT uint32_t ps4000aGetTimebase(int16_t handle, uint32_t timebase, int32_t samples, int32_t *interval_ns,
                                   int32_t *max_samples, uint32_t segment)
{
    (void)segment;
    return sim_timebase(&unit, handle, interval_of(timebase), samples, MEMORY, interval_ns, NULL, max_samples);
}

EXPORT uint32_t ps4000aGetTimebase2(int16_t handle, uint32_t timebase, int32_t samples, float *interval_ns,
                                    int32_t *max_samples, uint32_t segment)
{
    (void)segment;
    return sim_timebase(&unit, handle, interval_of(timebase), samples, MEMORY, NULL, interval_ns, max_samples);
}

EXPORT uint32_t ps4000aMemorySegments(int16_t handle, uint32_t segments, int32_t *max_samples)
{
    if (max_samples)
        *max_samples = segments ? MEMORY / (int32_t)segments : 0;
    return sim_check(&unit, handle);
}

EXPORT uint32_t ps4000aSetDataBuffer(int16_t handle, int32_t channel, int16_t *buffer, int32_t length,
                                     uint32_t segment, int32_t mode)
{
    (void)segment;
    (void)mode;
    uint32_t status = sim_check(&unit, handle);
    return status != SIM_OK ? status : sim_set_buffers(&unit, channel, buffer, buffer, length);
}

EXPORT uint32_t ps4000aSetDataBuffers(int16_t handle, int32_t channel, int16_t *max, int16_t *min, int32_t length,
                                      uint32_t segment, int32_t mode)
{
    (void)segment;
    (void)mode;
    uint32_t status = sim_check(&unit, handle);
    return status != SIM_OK ? status : sim_set_buffers(&unit, channel, max, min, length);
}

EXPORT uint32_t ps4000aRunBlock(int16_t handle, int32_t pre, int32_t post, uint32_t timebase,
                                int32_t *time_indisposed_ms, uint32_t segment, sim_block_ready_t ready, void *param)
{
    (void)segment;
    return sim_block(&unit, handle, pre, post, interval_of(timebase), time_indisposed_ms, ready, param);
}

EXPORT uint32_t ps4000aGetValues(int16_t handle, uint32_t start, uint32_t *samples, uint32_t ratio, int32_t mode,
                                 uint32_t segment, int16_t *overflow)
{
    (void)mode;
    (void)segment;
    return sim_values(&unit, handle, start, samples, ratio, overflow);
}

EXPORT uint32_t ps4000aGetValuesAsync(int16_t handle, uint32_t start, uint32_t samples, uint32_t ratio, int32_t mode,
                                      uint32_t segment, sim_data_ready_t ready, void *param)
{
    (void)mode;
    (void)segment;
    return sim_values_async(&unit, handle, start, samples, ratio, ready, param);
}

EXPORT uint32_t ps4000aGetTriggerTimeOffset64(int16_t handle, int64_t *time, int32_t *units, uint32_t segment)
{
    (void)segment;
    return sim_trigger_offset(&unit, handle, time, units);
}

EXPORT uint32_t ps4000aRunStreaming(int16_t handle, uint32_t *interval, int32_t units, uint32_t pre, uint32_t post,
                                    int16_t auto_stop, uint32_t ratio, int32_t mode, uint32_t overview_size)
{
    (void)mode;
    (void)overview_size;
    return sim_streaming(&unit, handle, interval, units, pre, post, auto_stop, ratio);
}

EXPORT uint32_t ps4000aGetStreamingLatestValues(int16_t handle, sim_data_ready_t ready, void *param)
{
    return sim_latest(&unit, handle, ready, param);
}

EXPORT uint32_t ps4000aStop(int16_t handle)
{
    return sim_stop_handle(&unit, handle);
}
