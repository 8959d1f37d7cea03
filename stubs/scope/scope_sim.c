/*
 * Stand-in for the oscilloscope hardware behind the native scope drivers (ps4000a, ps4000, ps3000)
 * that 006 Velbebex.Devices calls: the simulated unit shared by the three libraries (see scope_sim.h).
 */
#define _POSIX_C_SOURCE 200809L
#include "scope_sim.h"

#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

static const double range_table[] = {
    0.01, 0.02, 0.05, 0.1, 0.2, 0.5, 1.0, 2.0, 5.0, 10.0, 20.0, 50.0, 100.0, 200.0
};

/* ---- waveform ---------------------------------------------------------------------------- */

static pthread_mutex_t wave_lock = PTHREAD_MUTEX_INITIALIZER;
static char wave_path[4096];
static time_t wave_mtime;
static double wave_dt;
static double *wave;          /* rows x cols, volts */
static long wave_rows;
static int wave_cols;

static void wave_clear(void)
{
    free(wave);
    wave = NULL;
    wave_rows = 0;
    wave_cols = 0;
    wave_dt = 0;
    wave_path[0] = 0;
}

static int split_values(char *line, double *vals, int max)
{
    int n = 0;
    char *p = line;
    while (*p && n < max) {
        char *end;
        double v = strtod(p, &end);
        if (end == p)
            break;
        vals[n++] = v;
        p = end;
        while (*p == ' ' || *p == '\t' || *p == ',' || *p == ';')
            p++;
    }
    return n;
}

/* (Re)reads the CSV named by SCOPE_STUB_WAVEFORM when the name or the file changed. */
static void wave_load(void)
{
    const char *path = getenv("SCOPE_STUB_WAVEFORM");
    struct stat st;

    if (path == NULL || *path == 0 || stat(path, &st) != 0) {
        wave_clear();
        return;
    }
    if (wave != NULL && strcmp(path, wave_path) == 0 && st.st_mtime == wave_mtime)
        return;

    wave_clear();
    FILE *f = fopen(path, "r");
    if (f == NULL)
        return;

    char line[8192];
    double vals[SIM_MAX_CH];
    long cap = 0;
    int first = 1;
    while (fgets(line, sizeof line, f) != NULL) {
        int n = split_values(line, vals, SIM_MAX_CH);
        if (n == 0)
            continue;
        if (first) {
            wave_dt = vals[0];
            first = 0;
            continue;
        }
        if (wave_cols == 0)
            wave_cols = n;
        if (wave_rows == cap) {
            cap = cap ? cap * 2 : 1024;
            wave = realloc(wave, (size_t)cap * (size_t)wave_cols * sizeof(double));
        }
        for (int c = 0; c < wave_cols; c++)
            wave[wave_rows * wave_cols + c] = c < n ? vals[c] : 0.0;
        wave_rows++;
    }
    fclose(f);

    if (wave_rows == 0 || wave_dt <= 0) {
        wave_clear();
        return;
    }
    snprintf(wave_path, sizeof wave_path, "%s", path);
    wave_mtime = st.st_mtime;
}

static void wave_refresh(void)
{
    pthread_mutex_lock(&wave_lock);
    wave_load();
    pthread_mutex_unlock(&wave_lock);
}

/* Volts on channel ch at time t: the CSV row nearest to t (the file repeats), else a sine. */
double sim_volts(int ch, double t)
{
    double v;
    pthread_mutex_lock(&wave_lock);
    if (wave != NULL) {
        long row = (long)floor(t / wave_dt + 0.5) % wave_rows;
        if (row < 0)
            row += wave_rows;
        v = ch < wave_cols ? wave[row * wave_cols + ch] : 0.0;
    } else {
        v = sin(2.0 * 3.14159265358979323846 * 50.0 * (ch + 1) * t);
    }
    pthread_mutex_unlock(&wave_lock);
    return v;
}

/* ---- helpers ----------------------------------------------------------------------------- */

double sim_now(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec + ts.tv_nsec * 1e-9;
}

/* Range code -> full scale volts: 0..13 = 10 mV..200 V, 18..30 the same ranges behind a built-in
   sensor, 31 = 800 mV and 32 = 4 V probe ranges; 0 for an unknown code. */
double sim_range_volts(int code)
{
    if (code >= 0 && code <= 13)
        return range_table[code];
    if (code >= 18 && code <= 30)
        return range_table[code - 18];
    if (code == 31)
        return 0.8;
    if (code == 32)
        return 4.0;
    return 0.0;
}

double sim_time_unit(int units)
{
    static const double scale[] = { 1e-15, 1e-12, 1e-9, 1e-6, 1e-3, 1.0 };
    return units >= 0 && units <= 5 ? scale[units] : 0.0;
}

double sim_counts_to_volts(sim_unit *u, int ch, int counts)
{
    if (ch < 0 || ch >= u->n_channels)
        return 0.0;
    return (double)counts / SIM_ADC_MAX * u->range_v[ch];
}

static int16_t to_counts(sim_unit *u, int ch, double v, int16_t *overflow)
{
    double r = u->range_v[ch] > 0 ? u->range_v[ch] : 1.0;
    double c = floor(v / r * SIM_ADC_MAX + 0.5);
    if (c > SIM_ADC_MAX || c < -SIM_ADC_MAX) {
        if (overflow)
            *overflow |= (int16_t)(1 << ch);
        c = c > 0 ? SIM_ADC_MAX : -SIM_ADC_MAX;
    }
    return (int16_t)c;
}

uint32_t sim_unit_info(const char *text, char *out, int16_t len, int16_t *required)
{
    int16_t need = (int16_t)(strlen(text) + 1);
    if (required)
        *required = need;
    if (out == NULL || len <= 0)
        return SIM_OK;
    snprintf(out, (size_t)len, "%s", text);
    return len < need ? SIM_STRING_BUFFER_TOO_SMALL : SIM_OK;
}

/* ---- open / close ------------------------------------------------------------------------ */

uint32_t sim_check(sim_unit *u, int16_t handle)
{
    return handle != 0 && handle == u->handle ? SIM_OK : SIM_INVALID_HANDLE;
}

/* One unit is connected: it opens once until closed. */
uint32_t sim_open_start(sim_unit *u)
{
    uint32_t status = SIM_OK;
    pthread_mutex_lock(&u->lock);
    if (u->handle != 0 || u->opening)
        status = SIM_NOT_FOUND;
    else {
        u->opening = 1;
        u->progress = 0;
    }
    pthread_mutex_unlock(&u->lock);
    return status;
}

/* Each poll advances the open by a quarter; returns 1 once complete (handle set). */
int sim_open_progress(sim_unit *u, int16_t *handle, int16_t *progress)
{
    int complete = 0;
    pthread_mutex_lock(&u->lock);
    if (u->opening) {
        u->progress += 25;
        if (u->progress >= 100) {
            u->progress = 100;
            u->opening = 0;
            u->next_handle = (int16_t)(u->next_handle % 16000 + 1);
            u->handle = u->next_handle;
            for (int c = 0; c < SIM_MAX_CH; c++) {
                u->enabled[c] = 0;
                u->range_v[c] = 20.0;
                u->buf_max[c] = u->buf_min[c] = NULL;
                u->buf_len[c] = 0;
            }
            u->trig_on = 0;
            u->trig_source = -1;
            u->mode = 0;
            u->running = u->ready = 0;
        }
    }
    complete = u->handle != 0 && !u->opening;
    if (handle)
        *handle = complete ? u->handle : 0;
    if (progress)
        *progress = (int16_t)u->progress;
    pthread_mutex_unlock(&u->lock);
    return complete;
}

static void join_thread(sim_unit *u)
{
    if (u->thread_live) {
        pthread_join(u->thread, NULL);
        u->thread_live = 0;
    }
}

void sim_stop(sim_unit *u)
{
    pthread_mutex_lock(&u->lock);
    u->running = 0;
    pthread_mutex_unlock(&u->lock);
    join_thread(u);
}

void sim_close(sim_unit *u)
{
    sim_stop(u);
    pthread_mutex_lock(&u->lock);
    u->handle = 0;
    u->mode = 0;
    pthread_mutex_unlock(&u->lock);
}

/* ---- settings ---------------------------------------------------------------------------- */

uint32_t sim_set_channel(sim_unit *u, int ch, int enabled, int range_code)
{
    if (ch < 0 || ch >= u->n_channels)
        return SIM_INVALID_CHANNEL;
    if (enabled) {
        double v = sim_range_volts(range_code);
        if (v <= 0)
            return SIM_INVALID_VOLTAGE_RANGE;
        u->range_v[ch] = v;
    }
    u->enabled[ch] = enabled != 0;
    return SIM_OK;
}

uint32_t sim_set_buffers(sim_unit *u, int ch, int16_t *max, int16_t *min, int32_t len)
{
    if (ch < 0 || ch >= u->n_channels)
        return SIM_INVALID_CHANNEL;
    u->buf_max[ch] = max;
    u->buf_min[ch] = min;
    u->buf_len[ch] = max != NULL || min != NULL ? (uint32_t)(len > 0 ? len : 0) : 0;
    return SIM_OK;
}

void sim_set_trigger(sim_unit *u, int on, int ch, double level_v, int rising, int32_t auto_ms)
{
    u->trig_on = on && ch >= 0 && ch < u->n_channels;
    u->trig_ch = ch;
    u->trig_level_v = level_v;
    u->trig_rising = rising;
    u->auto_trigger_ms = auto_ms;
}

/* ---- block capture ----------------------------------------------------------------------- */

static void *block_thread(void *arg)
{
    sim_unit *u = arg;
    for (;;) {
        pthread_mutex_lock(&u->lock);
        int running = u->running;
        double left = u->ready_at - sim_now();
        pthread_mutex_unlock(&u->lock);
        if (!running)
            return NULL;
        if (left <= 0)
            break;
        struct timespec ts = { 0, (long)((left < 0.005 ? left : 0.005) * 1e9) };
        nanosleep(&ts, NULL);
    }
    pthread_mutex_lock(&u->lock);
    u->running = 0;
    u->ready = 1;
    sim_block_ready_t cb = u->block_cb;
    void *param = u->block_param;
    int16_t handle = u->handle;
    pthread_mutex_unlock(&u->lock);
    if (cb)
        cb(handle, SIM_OK, param);
    return NULL;
}

/* Finds where the level trigger fires: the raw sample index (>= pre) at which the source channel
   crosses the level in the set direction; -1 when it does not within the search window. */
static long find_trigger(sim_unit *u, uint64_t pre, double dt, uint64_t window)
{
    double prev = sim_volts(u->trig_ch, (double)pre * dt - dt);
    for (uint64_t k = pre; k < pre + window; k++) {
        double v = sim_volts(u->trig_ch, (double)k * dt);
        if (u->trig_rising ? (prev < u->trig_level_v && v >= u->trig_level_v)
                           : (prev > u->trig_level_v && v <= u->trig_level_v))
            return (long)k;
        prev = v;
    }
    return -1;
}

uint32_t sim_run_block(sim_unit *u, uint64_t pre, uint64_t post, double dt, sim_block_ready_t cb, void *param)
{
    if (dt <= 0 || pre + post == 0)
        return SIM_INVALID_PARAMETER;
    sim_stop(u);
    wave_refresh();

    double wait = (double)(pre + post) * dt;
    double t0 = 0;
    if (u->trig_on) {
        uint64_t window = 1000000;
        if (u->auto_trigger_ms > 0 && (uint64_t)(u->auto_trigger_ms * 1e-3 / dt) < window)
            window = (uint64_t)(u->auto_trigger_ms * 1e-3 / dt) + 1;
        long k = find_trigger(u, pre, dt, window);
        if (k >= 0) {
            t0 = (double)(k - (long)pre) * dt;
            wait = (double)(k + post) * dt;
        } else if (u->auto_trigger_ms > 0) {
            wait += u->auto_trigger_ms * 1e-3;
        } else {
            wait = 1e9;            /* no trigger and no auto trigger: waits until stopped */
        }
    }

    pthread_mutex_lock(&u->lock);
    u->mode = 1;
    u->dt = dt;
    u->t0 = t0;
    u->pre = pre;
    u->n_block = pre + post;
    u->started = sim_now();
    u->ready_at = u->started + wait;
    u->running = 1;
    u->ready = 0;
    u->block_cb = cb;
    u->block_param = param;
    pthread_mutex_unlock(&u->lock);

    if (pthread_create(&u->thread, NULL, block_thread, u) != 0) {
        u->running = 0;
        return SIM_NOT_USED;
    }
    u->thread_live = 1;
    return SIM_OK;
}

int sim_block_ready(sim_unit *u)
{
    pthread_mutex_lock(&u->lock);
    int ready = u->ready;
    pthread_mutex_unlock(&u->lock);
    return ready;
}

/* Writes n aggregated values, starting at raw sample first (time t0 + first*dt), into the set
   buffers at offset. */
static void fill(sim_unit *u, uint64_t first, uint32_t n, uint32_t ratio, uint64_t raw_end,
                 uint32_t offset, int16_t *overflow)
{
    if (ratio == 0)
        ratio = 1;
    for (int ch = 0; ch < u->n_channels; ch++) {
        if (!u->enabled[ch] || u->buf_len[ch] == 0)
            continue;
        for (uint32_t i = 0; i < n && offset + i < u->buf_len[ch]; i++) {
            int16_t hi = -SIM_ADC_MAX, lo = SIM_ADC_MAX;
            uint64_t r0 = first + (uint64_t)i * ratio;
            for (uint64_t r = r0; r < r0 + ratio && r < raw_end; r++) {
                int16_t c = to_counts(u, ch, sim_volts(ch, u->t0 + (double)r * u->dt), overflow);
                if (c > hi)
                    hi = c;
                if (c < lo)
                    lo = c;
            }
            if (u->buf_max[ch])
                u->buf_max[ch][offset + i] = hi;
            if (u->buf_min[ch] && u->buf_min[ch] != u->buf_max[ch])
                u->buf_min[ch][offset + i] = lo;
        }
    }
}

/* Copies the captured samples (from raw index start) into the buffers; *n: wanted in, given out. */
uint32_t sim_get_values(sim_unit *u, uint64_t start, uint32_t *n, uint32_t ratio, int16_t *overflow)
{
    if (n == NULL)
        return SIM_NULL_PARAMETER;
    if (overflow)
        *overflow = 0;
    if (ratio == 0)
        ratio = 1;

    pthread_mutex_lock(&u->lock);
    int have = u->mode == 1 ? u->ready : u->mode == 2;
    uint64_t total = u->mode == 1 ? u->n_block : u->raw_done;
    pthread_mutex_unlock(&u->lock);
    if (!have) {
        *n = 0;
        return SIM_DATA_NOT_AVAILABLE;
    }

    uint64_t raw = start < total ? total - start : 0;
    uint64_t out = (raw + ratio - 1) / ratio;
    if (out < *n)
        *n = (uint32_t)out;
    fill(u, start, *n, ratio, total, 0, overflow);
    return SIM_OK;
}

/* Raw values of every enabled channel from time t_first, for the drivers that read unaggregated
   values into their own arrays (ps3000). */
uint32_t sim_fill_from(sim_unit *u, double t_first, uint32_t n, int16_t **out, int16_t *overflow)
{
    for (int ch = 0; ch < u->n_channels && ch < 4; ch++) {
        if (!u->enabled[ch] || out[ch] == NULL)
            continue;
        for (uint32_t i = 0; i < n; i++)
            out[ch][i] = to_counts(u, ch, sim_volts(ch, t_first + (double)i * u->dt), overflow);
    }
    return n;
}

/* ---- streaming --------------------------------------------------------------------------- */

uint32_t sim_run_streaming(sim_unit *u, double dt, uint64_t pre, uint64_t post, int auto_stop, uint32_t ratio)
{
    if (dt <= 0)
        return SIM_INVALID_PARAMETER;
    sim_stop(u);
    wave_refresh();
    pthread_mutex_lock(&u->lock);
    u->mode = 2;
    u->dt = dt;
    u->t0 = 0;
    u->started = sim_now();
    u->running = 1;
    u->ready = 0;
    u->raw_done = 0;
    u->write_pos = 0;
    u->ratio = ratio ? ratio : 1;
    u->auto_stop = auto_stop;
    u->stopped_by_auto = 0;
    u->stream_total = auto_stop ? pre + post : 0;
    pthread_mutex_unlock(&u->lock);
    return SIM_OK;
}

/* Hands the samples gathered since the last call to the callback, written into the set buffers at
   the returned start index (the buffers are used as a ring). */
uint32_t sim_streaming_latest(sim_unit *u, sim_data_ready_t cb, void *param, int32_t *delivered)
{
    if (delivered)
        *delivered = 0;
    pthread_mutex_lock(&u->lock);
    if (u->mode != 2) {
        pthread_mutex_unlock(&u->lock);
        return SIM_DATA_NOT_AVAILABLE;
    }
    uint64_t due = u->running ? (uint64_t)((sim_now() - u->started) / u->dt) : u->raw_done;
    if (u->stream_total && due > u->stream_total)
        due = u->stream_total;
    uint64_t avail = due > u->raw_done ? (due - u->raw_done) / u->ratio : 0;

    uint32_t cap = 0;
    for (int ch = 0; ch < u->n_channels; ch++)
        if (u->enabled[ch] && u->buf_len[ch] && (cap == 0 || u->buf_len[ch] < cap))
            cap = u->buf_len[ch];
    if (cap == 0)
        avail = 0;
    else if (u->write_pos >= cap)
        u->write_pos = 0;
    if (avail > cap - u->write_pos)
        avail = cap - u->write_pos;

    int16_t overflow = 0;
    uint32_t start = u->write_pos;
    uint64_t first = u->raw_done;
    fill(u, first, (uint32_t)avail, u->ratio, first + avail * u->ratio, start, &overflow);
    u->raw_done += avail * u->ratio;
    u->write_pos += (uint32_t)avail;

    int16_t auto_stopped = 0;
    if (u->stream_total && u->raw_done >= u->stream_total && u->running) {
        u->running = 0;
        u->stopped_by_auto = 1;
        auto_stopped = 1;
    }
    int16_t handle = u->handle;
    pthread_mutex_unlock(&u->lock);

    if (delivered)
        *delivered = (int32_t)avail;
    if (cb && (avail > 0 || auto_stopped))
        cb(handle, (int32_t)avail, start, overflow, 0, 0, auto_stopped, param);
    return SIM_OK;
}

/* ---- trigger as the ps4000 drivers set it: conditions, properties, directions -------------- */

static void trigger_apply(sim_unit *u)
{
    int src = u->trig_source;
    if (src < 0 || src >= u->n_channels) {
        sim_set_trigger(u, 0, 0, 0, 1, 0);
        return;
    }
    double level = sim_counts_to_volts(u, src, u->trig_props[src].threshold_upper);
    sim_set_trigger(u, 1, src, level, u->trig_directions[src] != 3, u->auto_trigger_ms);
}

void sim_trigger_source(sim_unit *u, int ch)
{
    u->trig_source = ch;
    trigger_apply(u);
}

void sim_trigger_properties_set(sim_unit *u, const sim_trigger_properties *props, int count, int32_t auto_ms)
{
    memset(u->trig_props, 0, sizeof u->trig_props);
    for (int i = 0; props != NULL && i < count; i++)
        if (props[i].channel >= 0 && props[i].channel < u->n_channels)
            u->trig_props[props[i].channel] = props[i];
    u->auto_trigger_ms = auto_ms;
    trigger_apply(u);
}

void sim_trigger_direction(sim_unit *u, int ch, int32_t direction)
{
    if (ch >= 0 && ch < u->n_channels)
        u->trig_directions[ch] = direction;
    trigger_apply(u);
}

/* ---- driver calls shared by the libraries (handle checked first) ----------------------------- */

/* Information text number info of the table; the driver version (0) also without an open unit. */
uint32_t sim_info_of(sim_unit *u, int16_t handle, const char *const *texts, uint32_t count, uint32_t info,
                     char *out, int16_t len, int16_t *required)
{
    if (info != 0 && sim_check(u, handle) != SIM_OK)
        return SIM_INVALID_HANDLE;
    if (info >= count || texts[info] == NULL)
        return SIM_INFO_UNAVAILABLE;
    return sim_unit_info(texts[info], out, len, required);
}

/* The NVH licence fix: 0xFFFF asks (OK = enabled), another value sets it (0 clears it). */
uint32_t sim_apply_nvh(sim_unit *u, int16_t handle, uint32_t fix, uint32_t nvh_fix, uint16_t value)
{
    uint32_t status = sim_check(u, handle);
    if (status != SIM_OK || fix != nvh_fix)
        return status;
    if (value == 0xFFFF)
        return u->nvh ? SIM_OK : SIM_LICENCE_NOT_ENABLED;
    u->nvh = value != 0;
    return SIM_OK;
}

uint32_t sim_open_async(sim_unit *u, int16_t *status)
{
    uint32_t result = sim_open_start(u);
    if (status)
        *status = result == SIM_OK ? 1 : 0;
    return result;
}

uint32_t sim_open_poll(sim_unit *u, int16_t *handle, int16_t *progress, int16_t *complete)
{
    int done = sim_open_progress(u, handle, progress);
    if (complete)
        *complete = (int16_t)done;
    return SIM_OK;
}

uint32_t sim_close_handle(sim_unit *u, int16_t handle)
{
    uint32_t status = sim_check(u, handle);
    if (status == SIM_OK)
        sim_close(u);
    return status;
}

uint32_t sim_stop_handle(sim_unit *u, int16_t handle)
{
    uint32_t status = sim_check(u, handle);
    if (status == SIM_OK)
        sim_stop(u);
    return status;
}

uint32_t sim_block(sim_unit *u, int16_t handle, int32_t pre, int32_t post, double dt, int32_t *time_ms,
                   sim_block_ready_t cb, void *param)
{
    uint32_t status = sim_check(u, handle);
    if (status != SIM_OK)
        return status;
    if (pre < 0 || post < 0)
        return SIM_INVALID_PARAMETER;
    if (time_ms)
        *time_ms = (int32_t)((pre + post) * dt * 1e3);
    return sim_run_block(u, (uint64_t)pre, (uint64_t)post, dt, cb, param);
}

uint32_t sim_values(sim_unit *u, int16_t handle, uint32_t start, uint32_t *n, uint32_t ratio, int16_t *overflow)
{
    uint32_t status = sim_check(u, handle);
    return status != SIM_OK ? status : sim_get_values(u, start, n, ratio, overflow);
}

/* Reads the values like sim_values and hands them to the callback before returning. */
uint32_t sim_values_async(sim_unit *u, int16_t handle, uint32_t start, uint32_t n, uint32_t ratio,
                          sim_data_ready_t cb, void *param)
{
    int16_t overflow = 0;
    uint32_t status = sim_values(u, handle, start, &n, ratio, &overflow);
    if (status == SIM_OK && cb)
        cb(handle, (int32_t)n, 0, overflow, 0, 0, 0, param);
    return status;
}

/* The trigger is at the pre-trigger sample exactly: offset 0 ns. */
uint32_t sim_trigger_offset(sim_unit *u, int16_t handle, int64_t *time, int32_t *units)
{
    if (time)
        *time = 0;
    if (units)
        *units = 2;
    return sim_check(u, handle);
}

uint32_t sim_streaming(sim_unit *u, int16_t handle, uint32_t *interval, int32_t units, uint32_t pre, uint32_t post,
                       int16_t auto_stop, uint32_t ratio)
{
    uint32_t status = sim_check(u, handle);
    if (status != SIM_OK)
        return status;
    if (interval == NULL)
        return SIM_NULL_PARAMETER;
    return sim_run_streaming(u, *interval * sim_time_unit(units), pre, post, auto_stop, ratio);
}

uint32_t sim_latest(sim_unit *u, int16_t handle, sim_data_ready_t cb, void *param)
{
    uint32_t status = sim_check(u, handle);
    return status != SIM_OK ? status : sim_streaming_latest(u, cb, param, NULL);
}

uint32_t sim_timebase(sim_unit *u, int16_t handle, double dt, int32_t samples, int32_t max, int32_t *interval_ns,
                      float *interval_ns_f, int32_t *max_samples)
{
    uint32_t status = sim_check(u, handle);
    if (status != SIM_OK)
        return status;
    if (interval_ns)
        *interval_ns = (int32_t)(dt * 1e9 + 0.5);
    if (interval_ns_f)
        *interval_ns_f = (float)(dt * 1e9);
    if (max_samples)
        *max_samples = max;
    return samples < 0 ? SIM_INVALID_PARAMETER : SIM_OK;
}
