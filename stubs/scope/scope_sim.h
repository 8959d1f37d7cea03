/*
 * Stand-in for the oscilloscope hardware behind the native scope drivers (ps4000a, ps4000, ps3000)
 * that 006 Velbebex.Devices calls. Not the vendor's code: one simulated unit per library, shared
 * by ps4000a.c, ps4000.c and ps3000.c.
 *
 * The unit: asynchronous open with progress, channels with ranges, level trigger, block capture
 * (run in real time on a thread, then "ready") and streaming capture (samples accrue in real time).
 * Samples come from the CSV file named by SCOPE_STUB_WAVEFORM (first row: sample interval in
 * seconds; then one row per sample, one column per channel, in volts), else a sine per channel
 * (1 V, 50 Hz x channel number). The NVH licence flag starts "not enabled".
 */
#ifndef SCOPE_SIM_H
#define SCOPE_SIM_H

#include <stdint.h>
#include <pthread.h>

#define SIM_MAX_CH 8
#define SIM_ADC_MAX 32767

/* driver status codes, as the callers compare them */
#define SIM_OK 0x00u
#define SIM_NOT_FOUND 0x03u
#define SIM_INVALID_HANDLE 0x0Cu
#define SIM_INVALID_PARAMETER 0x0Du
#define SIM_INVALID_TIMEBASE 0x0Eu
#define SIM_INVALID_VOLTAGE_RANGE 0x0Fu
#define SIM_INVALID_CHANNEL 0x10u
#define SIM_NULL_PARAMETER 0x16u
#define SIM_DATA_NOT_AVAILABLE 0x18u
#define SIM_STRING_BUFFER_TOO_SMALL 0x19u
#define SIM_NOT_USED 0x29u
#define SIM_INFO_UNAVAILABLE 0x2Au
#define SIM_LICENCE_NOT_ENABLED 0x4Eu

#pragma pack(push, 1)
/* a channel's trigger properties, as both ps4000 drivers take them */
typedef struct {
    int16_t threshold_upper;
    uint16_t hysteresis_upper;
    int16_t threshold_lower;
    uint16_t hysteresis_lower;
    int32_t channel;
    int32_t threshold_mode;
} sim_trigger_properties;
#pragma pack(pop)

typedef void (*sim_block_ready_t)(int16_t handle, uint32_t status, void *param);
typedef void (*sim_data_ready_t)(int16_t handle, int32_t n, uint32_t start, int16_t overflow,
                                 uint32_t trigger_at, int16_t triggered, int16_t auto_stop, void *param);

typedef struct sim_unit {
    int n_channels;
    int16_t handle;          /* handle of the open unit, 0 when closed */
    int16_t next_handle;
    int opening;             /* an asynchronous open is in progress */
    int progress;            /* 0..100 */
    int nvh;                 /* NVH licence flag stored in the unit */

    int enabled[SIM_MAX_CH];
    double range_v[SIM_MAX_CH];
    int16_t *buf_max[SIM_MAX_CH];
    int16_t *buf_min[SIM_MAX_CH];
    uint32_t buf_len[SIM_MAX_CH];

    int trig_on, trig_ch, trig_rising;
    double trig_level_v;
    int32_t auto_trigger_ms;
    sim_trigger_properties trig_props[SIM_MAX_CH];   /* as the ps4000 drivers were given them */
    int32_t trig_directions[SIM_MAX_CH];             /* 2 rising, 3 falling */
    int trig_source;                                 /* -1: no trigger condition */

    int mode;                /* 0 none, 1 block, 2 streaming */
    double dt;               /* sample interval, s */
    double t0;               /* time of sample 0, s */
    uint64_t n_block, pre;
    double started;          /* monotonic clock at start, s */
    double ready_at;         /* block: when the capture is complete */
    int running, ready;

    uint64_t raw_done;       /* streaming: raw samples handed over */
    uint64_t stream_total;   /* streaming: samples before auto stop (0: endless) */
    uint32_t ratio;
    int auto_stop, stopped_by_auto;
    uint32_t write_pos;

    sim_block_ready_t block_cb;
    void *block_param;
    int thread_live;
    pthread_t thread;
    pthread_mutex_t lock;
} sim_unit;

double sim_now(void);
double sim_range_volts(int code);
double sim_volts(int ch, double t);

uint32_t sim_check(sim_unit *u, int16_t handle);
uint32_t sim_open_start(sim_unit *u);
int sim_open_progress(sim_unit *u, int16_t *handle, int16_t *progress);
void sim_close(sim_unit *u);

uint32_t sim_set_channel(sim_unit *u, int ch, int enabled, int range_code);
uint32_t sim_set_buffers(sim_unit *u, int ch, int16_t *max, int16_t *min, int32_t len);
void sim_set_trigger(sim_unit *u, int on, int ch, double level_v, int rising, int32_t auto_ms);
double sim_counts_to_volts(sim_unit *u, int ch, int counts);
void sim_trigger_source(sim_unit *u, int ch);
void sim_trigger_properties_set(sim_unit *u, const sim_trigger_properties *props, int count, int32_t auto_ms);
void sim_trigger_direction(sim_unit *u, int ch, int32_t direction);

uint32_t sim_run_block(sim_unit *u, uint64_t pre, uint64_t post, double dt, sim_block_ready_t cb, void *param);
int sim_block_ready(sim_unit *u);
uint32_t sim_get_values(sim_unit *u, uint64_t start, uint32_t *n, uint32_t ratio, int16_t *overflow);
uint32_t sim_run_streaming(sim_unit *u, double dt, uint64_t pre, uint64_t post, int auto_stop, uint32_t ratio);
uint32_t sim_streaming_latest(sim_unit *u, sim_data_ready_t cb, void *param, int32_t *delivered);
uint32_t sim_fill_from(sim_unit *u, double t_first, uint32_t n, int16_t **out, int16_t *overflow);
void sim_stop(sim_unit *u);

uint32_t sim_unit_info(const char *text, char *out, int16_t len, int16_t *required);
uint32_t sim_info_of(sim_unit *u, int16_t handle, const char *const *texts, uint32_t count, uint32_t info,
                     char *out, int16_t len, int16_t *required);
uint32_t sim_apply_nvh(sim_unit *u, int16_t handle, uint32_t fix, uint32_t nvh_fix, uint16_t value);
uint32_t sim_open_async(sim_unit *u, int16_t *status);
uint32_t sim_open_poll(sim_unit *u, int16_t *handle, int16_t *progress, int16_t *complete);
uint32_t sim_close_handle(sim_unit *u, int16_t handle);
uint32_t sim_stop_handle(sim_unit *u, int16_t handle);
uint32_t sim_block(sim_unit *u, int16_t handle, int32_t pre, int32_t post, double dt, int32_t *time_ms,
                   sim_block_ready_t cb, void *param);
uint32_t sim_values(sim_unit *u, int16_t handle, uint32_t start, uint32_t *n, uint32_t ratio, int16_t *overflow);
uint32_t sim_values_async(sim_unit *u, int16_t handle, uint32_t start, uint32_t n, uint32_t ratio,
                          sim_data_ready_t cb, void *param);
uint32_t sim_trigger_offset(sim_unit *u, int16_t handle, int64_t *time, int32_t *units);
uint32_t sim_streaming(sim_unit *u, int16_t handle, uint32_t *interval, int32_t units, uint32_t pre, uint32_t post,
                       int16_t auto_stop, uint32_t ratio);
uint32_t sim_latest(sim_unit *u, int16_t handle, sim_data_ready_t cb, void *param);
uint32_t sim_timebase(sim_unit *u, int16_t handle, double dt, int32_t samples, int32_t max, int32_t *interval_ns,
                      float *interval_ns_f, int32_t *max_samples);
double sim_time_unit(int units);

#endif
