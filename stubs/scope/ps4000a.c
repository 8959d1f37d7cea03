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
#define NVH_FIX 0x4E5648u
#define CHANNELS 4

static sim_unit unit = { .n_channels = CHANNELS, .lock = PTHREAD_MUTEX_INITIALIZER };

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

static trigger_properties props[CHANNELS];
static int32_t directions[CHANNELS];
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

EXPORT uint32_t ps4000aApplyFix(int32_t fix, int16_t value)
{
    (void)fix;
    (void)value;
    return SIM_OK;
}

EXPORT uint32_t ps4000aApplyFixEx(int16_t handle, uint32_t fix, uint16_t value)
{
    uint32_t status = sim_check(&unit, handle);
    if (status != SIM_OK || fix != NVH_FIX)
        return status;
    if (value == 0xFFFF)
        return unit.nvh ? SIM_OK : SIM_LICENCE_NOT_ENABLED;
    unit.nvh = value != 0;
    return SIM_OK;
}

EXPORT uint32_t ps4000aGetUnitInfo(int16_t handle, char *text, int16_t length, int16_t *required, uint32_t info)
{
    const char *value;
    if (info == 0)
        value = "2.2.8.0";
    else if (info == 14)
        value = "libps4000a.so";
    else if (sim_check(&unit, handle) != SIM_OK)
        return SIM_INVALID_HANDLE;
    else if (info == 1)
        value = "2.0";
    else if (info == 2)
        value = "1";
    else if (info == 3)
        value = "4425A";
    else if (info == 4)
        value = "STA42 0002";
    else if (info == 5)
        value = "01Jan25";
    else
        return SIM_INFO_UNAVAILABLE;
    return sim_unit_info(value, text, length, required);
}

EXPORT uint32_t ps4000aFlashLed(int16_t handle, int16_t start)
{
    (void)start;
    return sim_check(&unit, handle);
}

EXPORT uint32_t ps4000aOpenUnitAsync(int16_t *status, const char *serial)
{
    (void)serial;
    uint32_t result = sim_open_start(&unit);
    if (status)
        *status = result == SIM_OK ? 1 : 0;
    return result;
}

EXPORT uint32_t ps4000aOpenUnitProgress(int16_t *handle, int16_t *progress, int16_t *complete)
{
    int done = sim_open_progress(&unit, handle, progress);
    if (complete)
        *complete = (int16_t)done;
    return SIM_OK;
}

EXPORT uint32_t ps4000aChangePowerSource(int16_t handle, uint32_t power)
{
    (void)power;
    return sim_check(&unit, handle);
}

EXPORT uint32_t ps4000aCloseUnit(int16_t handle)
{
    uint32_t status = sim_check(&unit, handle);
    if (status == SIM_OK)
        sim_close(&unit);
    return status;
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

EXPORT uint32_t ps4000aSetTriggerChannelConditions(int16_t handle, const trigger_condition *conditions, int16_t count,
                                                   int32_t info)
{
    uint32_t status = sim_check(&unit, handle);
    if (status != SIM_OK)
        return status;
    if (info & 1)                 /* clear */
        trigger_source = -1;
    for (int16_t i = 0; conditions != NULL && i < count; i++)
        if (conditions[i].state == 1 && conditions[i].source >= 0 && conditions[i].source < CHANNELS)
            trigger_source = conditions[i].source;
    apply_trigger();
    return SIM_OK;
}

EXPORT uint32_t ps4000aSetTriggerChannelProperties(int16_t handle, const trigger_properties *properties, int16_t count,
                                                   int16_t aux_output, int32_t auto_trigger)
{
    (void)aux_output;
    uint32_t status = sim_check(&unit, handle);
    if (status != SIM_OK)
        return status;
    memset(props, 0, sizeof props);
    for (int16_t i = 0; properties != NULL && i < count; i++)
        if (properties[i].channel >= 0 && properties[i].channel < CHANNELS)
            props[properties[i].channel] = properties[i];
    auto_trigger_ms = auto_trigger;
    apply_trigger();
    return SIM_OK;
}

EXPORT uint32_t ps4000aSetTriggerChannelDirections(int16_t handle, const trigger_direction *dirs, int16_t count)
{
    uint32_t status = sim_check(&unit, handle);
    if (status != SIM_OK)
        return status;
    for (int16_t i = 0; dirs != NULL && i < count; i++)
        if (dirs[i].channel >= 0 && dirs[i].channel < CHANNELS)
            directions[dirs[i].channel] = dirs[i].direction;
    apply_trigger();
    return SIM_OK;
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
    uint32_t status = sim_check(&unit, handle);
    if (status != SIM_OK)
        return status;
    if (interval_ns)
        *interval_ns = (int32_t)(interval_of(timebase) * 1e9 + 0.5);
    if (max_samples)
        *max_samples = 256 * 1024 * 1024;
    return samples < 0 ? SIM_INVALID_PARAMETER : SIM_OK;
}

EXPORT uint32_t ps4000aGetTimebase2(int16_t handle, uint32_t timebase, int32_t samples, float *interval_ns,
                                    int32_t *max_samples, uint32_t segment)
{
    (void)segment;
    uint32_t status = sim_check(&unit, handle);
    if (status != SIM_OK)
        return status;
    if (interval_ns)
        *interval_ns = (float)(interval_of(timebase) * 1e9);
    if (max_samples)
        *max_samples = 256 * 1024 * 1024;
    return samples < 0 ? SIM_INVALID_PARAMETER : SIM_OK;
}

EXPORT uint32_t ps4000aMemorySegments(int16_t handle, uint32_t segments, int32_t *max_samples)
{
    uint32_t status = sim_check(&unit, handle);
    if (max_samples)
        *max_samples = segments ? 256 * 1024 * 1024 / (int32_t)segments : 0;
    return status;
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

EXPORT uint32_t ps4000aGetValues(int16_t handle, uint32_t start, uint32_t *samples, uint32_t ratio, int32_t mode,
                                 uint32_t segment, int16_t *overflow)
{
    (void)mode;
    (void)segment;
    uint32_t status = sim_check(&unit, handle);
    return status != SIM_OK ? status : sim_get_values(&unit, start, samples, ratio, overflow);
}

EXPORT uint32_t ps4000aGetValuesAsync(int16_t handle, uint32_t start, uint32_t samples, uint32_t ratio, int32_t mode,
                                      uint32_t segment, sim_data_ready_t ready, void *param)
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

EXPORT uint32_t ps4000aGetTriggerTimeOffset64(int16_t handle, int64_t *time, int32_t *units, uint32_t segment)
{
    (void)segment;
    if (time)
        *time = 0;
    if (units)
        *units = 2;
    return sim_check(&unit, handle);
}

EXPORT uint32_t ps4000aRunStreaming(int16_t handle, uint32_t *interval, int32_t units, uint32_t pre, uint32_t post,
                                    int16_t auto_stop, uint32_t ratio, int32_t mode, uint32_t overview_size)
{
    (void)mode;
    (void)overview_size;
    uint32_t status = sim_check(&unit, handle);
    if (status != SIM_OK)
        return status;
    if (interval == NULL)
        return SIM_NULL_PARAMETER;
    return sim_run_streaming(&unit, *interval * sim_time_unit(units), pre, post, auto_stop, ratio);
}

EXPORT uint32_t ps4000aGetStreamingLatestValues(int16_t handle, sim_data_ready_t ready, void *param)
{
    uint32_t status = sim_check(&unit, handle);
    return status != SIM_OK ? status : sim_streaming_latest(&unit, ready, param, NULL);
}

EXPORT uint32_t ps4000aStop(int16_t handle)
{
    uint32_t status = sim_check(&unit, handle);
    if (status == SIM_OK)
        sim_stop(&unit);
    return status;
}
