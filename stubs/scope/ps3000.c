/*
 * Stand-in for the vendor's native ps3000 driver library (libps3000.so, "ps3000.dll" on Windows):
 * only the functions 006 Velbebex.Devices (class PS3000) calls, with the signatures it declares,
 * acting as one connected 4-channel unit of that series (see scope_sim.h). Not the vendor's code.
 * Most calls answer 1 for success and 0 for failure, as that driver does.
 *
 * Unit information: driver version 3.3.0.0, variant "3424", batch and serial "STC42/0003", error
 * code "0". Time base n: interval = 2^n / 20 MHz.
 * NVH licence (apply_fixEx, fix 1): value 0xFFFF asks (nonzero = enabled), any other value sets it;
 * it starts not enabled.
 */
#include "scope_sim.h"

#include <math.h>
#include <stdlib.h>
#include <string.h>

#define EXPORT __attribute__((visibility("default")))
#define MAX_RATE 20e6
#define CHANNELS 4
#define NVH_FIX 1u

static sim_unit unit = { .n_channels = CHANNELS, .lock = PTHREAD_MUTEX_INITIALIZER };
static int open_failed;

typedef void (*streaming_t)(int16_t **overview, int16_t overflow, uint32_t triggered_at, int16_t triggered,
                            int16_t auto_stop, uint32_t count);

static int16_t *overview_max[CHANNELS], *overview_min[CHANNELS];
static uint32_t overview_len;
static streaming_t streaming_cb;
static int16_t streamed;

static int valid(int16_t handle)
{
    return sim_check(&unit, handle) == SIM_OK;
}

EXPORT void ps3000_apply_fix(int32_t fix, int16_t value)
{
    (void)fix;
    (void)value;
}

EXPORT int16_t ps3000_apply_fixEx(int16_t handle, uint32_t fix, uint16_t value)
{
    if (!valid(handle) || fix != NVH_FIX)
        return 0;
    if (value == 0xFFFF)
        return (int16_t)(unit.nvh ? 1 : 0);
    unit.nvh = 1;
    return 1;
}

EXPORT int16_t ps3000_get_unit_info(int16_t handle, char *text, int16_t length, int16_t info)
{
    const char *value;
    if (info == 0)
        value = "3.3.0.0";
    else if (!valid(handle))
        return 0;
    else if (info == 1)
        value = "2.0";
    else if (info == 2)
        value = "1";
    else if (info == 3)
        value = "3424";
    else if (info == 4)
        value = "STC42/0003";
    else if (info == 5)
        value = "01Jan25";
    else if (info == 6)
        value = "0";
    else
        return 0;
    if (text == NULL || length <= 0)
        return 0;
    int16_t needed;
    sim_unit_info(value, text, length, &needed);
    return (int16_t)strlen(text);
}

EXPORT int16_t ps3000_flash_led(int16_t handle)
{
    return (int16_t)valid(handle);
}

EXPORT int16_t ps3000_open_unit_async(void)
{
    open_failed = sim_open_start(&unit) != SIM_OK;
    return (int16_t)!open_failed;
}

/* 0 while opening, 1 once open (handle set), -1 when the open failed. */
EXPORT int16_t ps3000_open_unit_progress(int16_t *handle, int16_t *progress)
{
    if (open_failed) {
        if (handle)
            *handle = 0;
        if (progress)
            *progress = 100;
        return -1;
    }
    return (int16_t)sim_open_progress(&unit, handle, progress);
}

EXPORT void ps3000_close_unit(int16_t handle)
{
    if (valid(handle))
        sim_close(&unit);
}

EXPORT int16_t ps3000_set_channel(int16_t handle, int32_t channel, int16_t enabled, int16_t dc, int32_t range)
{
    (void)dc;
    return (int16_t)(valid(handle) && sim_set_channel(&unit, channel, enabled, range) == SIM_OK);
}

EXPORT int16_t ps3000_set_trigger(int16_t handle, int16_t source, int16_t threshold, int32_t direction,
                                  int16_t delay, int16_t auto_trigger_ms)
{
    (void)delay;
    if (!valid(handle))
        return 0;
    int on = source >= 0 && source < CHANNELS;
    double level = on ? sim_counts_to_volts(&unit, source, threshold) : 0;
    sim_set_trigger(&unit, on, source, level, direction == 0, auto_trigger_ms);
    return 1;
}

EXPORT int16_t ps3000_get_timebase(int16_t handle, int16_t timebase, int32_t samples, int32_t *interval_ns,
                                   int32_t *units, int16_t oversample, int32_t *max_samples)
{
    (void)oversample;
    if (!valid(handle) || timebase < 0 || timebase > 31 || samples < 0)
        return 0;
    if (interval_ns)
        *interval_ns = (int32_t)(ldexp(1.0, timebase) / MAX_RATE * 1e9 + 0.5);
    if (units)
        *units = 2;
    if (max_samples)
        *max_samples = 512 * 1024;
    return 1;
}

EXPORT int16_t ps3000_run_block(int16_t handle, int32_t samples, int16_t timebase, int16_t oversample,
                                int32_t *time_indisposed_ms)
{
    (void)oversample;
    if (!valid(handle) || samples <= 0 || timebase < 0 || timebase > 31)
        return 0;
    double dt = ldexp(1.0, timebase) / MAX_RATE;
    if (time_indisposed_ms)
        *time_indisposed_ms = (int32_t)(samples * dt * 1e3);
    return (int16_t)(sim_run_block(&unit, 0, (uint64_t)samples, dt, NULL, NULL) == SIM_OK);
}

EXPORT int16_t ps3000_ready(int16_t handle)
{
    if (!valid(handle))
        return -1;
    return (int16_t)sim_block_ready(&unit);
}

EXPORT void ps3000_stop(int16_t handle)
{
    if (valid(handle))
        sim_stop(&unit);
}

EXPORT int32_t ps3000_get_values(int16_t handle, int16_t *a, int16_t *b, int16_t *c, int16_t *d,
                                 int16_t *overflow, int32_t samples)
{
    if (!valid(handle) || samples <= 0)
        return 0;
    int16_t *buffers[CHANNELS] = { a, b, c, d };
    for (int ch = 0; ch < CHANNELS; ch++)
        sim_set_buffers(&unit, ch, buffers[ch], buffers[ch], samples);
    uint32_t n = (uint32_t)samples;
    if (sim_get_values(&unit, 0, &n, 1, overflow) != SIM_OK)
        return 0;
    for (int ch = 0; ch < CHANNELS; ch++)
        sim_set_buffers(&unit, ch, NULL, NULL, 0);
    return (int32_t)n;
}

EXPORT int16_t ps3000_run_streaming(int16_t handle, int16_t interval_ms, int32_t max_samples, int16_t windowed)
{
    (void)windowed;
    if (!valid(handle) || interval_ms <= 0)
        return 0;
    return (int16_t)(sim_run_streaming(&unit, interval_ms * 1e-3, 0, (uint64_t)max_samples, 0, 1) == SIM_OK);
}

EXPORT int16_t ps3000_run_streaming_ns(int16_t handle, uint32_t interval, int32_t units, uint32_t max_samples,
                                       int16_t auto_stop, uint32_t per_aggregate, uint32_t overview_size)
{
    if (!valid(handle) || interval == 0 || overview_size == 0)
        return 0;
    overview_len = overview_size;
    for (int ch = 0; ch < CHANNELS; ch++) {
        free(overview_max[ch]);
        free(overview_min[ch]);
        overview_max[ch] = calloc(overview_len, sizeof(int16_t));
        overview_min[ch] = calloc(overview_len, sizeof(int16_t));
        sim_set_buffers(&unit, ch, overview_max[ch], overview_min[ch], (int32_t)overview_len);
    }
    double dt = interval * sim_time_unit(units);
    return (int16_t)(sim_run_streaming(&unit, dt, 0, max_samples, auto_stop, per_aggregate) == SIM_OK);
}

static void hand_over(int16_t handle, int32_t n, uint32_t start, int16_t overflow, uint32_t trigger_at,
                      int16_t triggered, int16_t auto_stop, void *param)
{
    (void)handle;
    (void)param;
    int16_t *overview[CHANNELS * 2];
    for (int ch = 0; ch < CHANNELS; ch++) {
        overview[ch * 2] = unit.enabled[ch] ? overview_max[ch] + start : NULL;
        overview[ch * 2 + 1] = unit.enabled[ch] ? overview_min[ch] + start : NULL;
    }
    streamed = 1;
    if (streaming_cb)
        streaming_cb(overview, overflow, trigger_at, triggered, auto_stop, (uint32_t)n);
}

EXPORT int16_t ps3000_get_streaming_last_values(int16_t handle, streaming_t callback)
{
    if (!valid(handle))
        return 0;
    streaming_cb = callback;
    streamed = 0;
    int32_t n = 0;
    if (sim_streaming_latest(&unit, hand_over, NULL, &n) != SIM_OK)
        return 0;
    return streamed;
}

EXPORT uint32_t ps3000_get_streaming_values_no_aggregation(int16_t handle, double *start_time, int16_t *a,
                                                           int16_t *b, int16_t *c, int16_t *d, int16_t *overflow,
                                                           uint32_t *triggered_at, int16_t *triggered,
                                                           uint32_t samples)
{
    if (!valid(handle) || unit.mode != 2)
        return 0;
    if (overflow)
        *overflow = 0;
    if (triggered_at)
        *triggered_at = 0;
    if (triggered)
        *triggered = 0;
    double t = start_time ? *start_time * 1e-9 : 0.0;
    double span = sim_now() - unit.started;
    uint64_t due = unit.stream_total && unit.stopped_by_auto ? unit.stream_total : (uint64_t)(span / unit.dt);
    if (samples > due)
        samples = (uint32_t)due;
    int16_t *out[CHANNELS] = { a, b, c, d };
    return sim_fill_from(&unit, t, samples, out, overflow);
}
