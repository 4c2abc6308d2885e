/* Stand-in for the Windows sound DLLs winmm.dll, dsound.dll and msacm32.dll (a sound device), so NAudio's WaveOut/WaveIn (FUNCTION callbacks) run on Linux. Environment, read at every device count and open: RCF_SOUND_OUT = WAV paths separated by ';', one playback device each, whose played audio is appended to that file (kept a valid WAV after every write); RCF_SOUND_IN = WAV paths separated by ';', one capture device each, which loops that file's audio, converted to the requested format. Unset or empty: one device that drops playback / captures silence. */
#define _GNU_SOURCE
#include <fcntl.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <time.h>
#include <unistd.h>

/* Playback audio is written to the file as it "plays": each buffer when its time has passed, and the played
   part of the current one at a reset. Not supported: callback types other than CALLBACK_FUNCTION (the device
   still runs and updates the headers in place, so WaveOutEvent's polling works, but nobody is signalled);
   WOM/WIM_OPEN and _CLOSE, and WOM_DONE/WIM_DATA for buffers returned by a reset (NAudio ignores them, and
   sent from a finalizer they could hit an already freed delegate); looping headers; volume (stored, not
   applied). Capture conversion: the source WAV may be PCM 8/16/24/32-bit or IEEE float 32-bit (also as
   WAVE_FORMAT_EXTENSIBLE), any channel count and rate; it becomes the requested format of the same kinds by
   nearest-sample rate conversion, mono from the mean of all channels, otherwise output channel c from source
   channel c % channels. Other requested formats capture zeros. */

typedef struct { void *data; uint32_t len, recorded; void *user; uint32_t flags, loops; void *next, *reserved; } HDR;
typedef void (*CB)(void *h, uint32_t msg, void *inst, void *hdr, void *reserved);
enum { DONE = 1, PREPARED = 2, INQUEUE = 0x10, WOM_DONE = 0x3BD, WIM_DATA = 0x3C0,
       OK = 0, BADDEVICEID = 2, INVALHANDLE = 5, NOMEM = 7, INVALPARAM = 11, BADFORMAT = 32, STILLPLAYING = 33, UNPREPARED = 34 };
#define NSLOT 64
#define QMAX 256

typedef struct {
    pthread_mutex_t mu; pthread_cond_t cv;
    uintptr_t handle;               /* 0 when closed */
    int used, in, closing, detached, in_cb, running, started, callback;
    pthread_t th; CB cb; void *inst;
    HDR *q[QMAX]; int qh, qn;
    uint16_t tag, ch, align, bits; uint32_t rate, avg, volume;
    double end, remain, last_end;   /* end time of the head buffer while started; time left while paused */
    uint64_t pos, frames;           /* bytes played or captured; frames captured */
    int fd; uint32_t data_off, data_len;                                   /* playback file */
    uint8_t *src; uint16_t stag, sch, sbits, salign; uint32_t srate; uint64_t sframes;  /* capture source */
} Dev;

static Dev devs[NSLOT];
static pthread_mutex_t table_mu = PTHREAD_MUTEX_INITIALIZER;
static pthread_once_t once = PTHREAD_ONCE_INIT;
static uintptr_t generation;

static void init_slots(void) {
    pthread_condattr_t a; pthread_condattr_init(&a); pthread_condattr_setclock(&a, CLOCK_MONOTONIC);
    for (int i = 0; i < NSLOT; i++) { pthread_mutex_init(&devs[i].mu, NULL); pthread_cond_init(&devs[i].cv, &a); }
}

static double now(void) { struct timespec t; clock_gettime(CLOCK_MONOTONIC, &t); return t.tv_sec + t.tv_nsec / 1e9; }

/* The n-th non-empty ';'-separated path of the variable into buf (or the count of paths when n < 0). */
static int env_path(const char *var, int n, char *buf, size_t size) {
    const char *s = getenv(var); int count = 0;
    while (s && *s) {
        const char *e = strchr(s, ';'); size_t len = e ? (size_t)(e - s) : strlen(s);
        if (len > 0) { if (count == n && len < size) { memcpy(buf, s, len); buf[len] = 0; return 1; } count++; }
        s = e ? e + 1 : NULL;
    }
    return n < 0 ? count : 0;
}
static int num_devs(int in) { int n = env_path(in ? "RCF_SOUND_IN" : "RCF_SOUND_OUT", -1, NULL, 0); return n > 0 ? n : 1; }
static int dev_index(uintptr_t id, int in) { int n = (int)(uint32_t)id; if (n == -1) n = 0; return n >= 0 && n < num_devs(in) ? n : -1; }

/* Returns the device of an open handle with its mutex held, or NULL. */
static Dev *get(void *h, int in) {
    uintptr_t v = (uintptr_t)h; Dev *d;
    if (!v || (v & 0xFF) >= NSLOT) return NULL;
    pthread_once(&once, init_slots);
    d = &devs[v & 0xFF];
    pthread_mutex_lock(&d->mu);
    if (d->handle == v && d->in == in) return d;
    pthread_mutex_unlock(&d->mu);
    return NULL;
}

static int get_caps(uintptr_t id, void *caps, uint32_t size, int in) {
    uint8_t c[100] = {0}; int n = dev_index(id, in);
    if (n < 0) return BADDEVICEID;
    if (!caps) return INVALPARAM;
    c[0] = 0xFF; c[2] = 0xFF; c[4] = 1;                    /* MM_UNMAPPED ids, driver version 1 */
    snprintf((char *)c + 8, 32, "Sound stand-in %d", n);
    memset(c + 40, 0xFF, 4);                               /* every WAVE_FORMAT_* claimed */
    c[44] = 2;                                             /* stereo */
    if (!in) c[48] = 0x2C;                                 /* WAVECAPS_VOLUME | LRVOLUME | SAMPLEACCURATE */
    memcpy(caps, c, size < (in ? 96u : 100u) ? size : (in ? 96u : 100u));
    return OK;
}

/* ---- WAV files ---- */
static uint32_t rd32(const uint8_t *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }
static void wr32(uint8_t *p, uint32_t v) { p[0] = v; p[1] = v >> 8; p[2] = v >> 16; p[3] = v >> 24; }

/* Finds the fmt and data chunks of a RIFF WAVE image; returns 0 when it is not one. */
static int parse_wav(const uint8_t *b, size_t n, const uint8_t **fmt, uint32_t *fmt_len, size_t *data_off, uint32_t *data_len) {
    size_t p = 12; *fmt = NULL;
    if (n < 12 || memcmp(b, "RIFF", 4) || memcmp(b + 8, "WAVE", 4)) return 0;
    while (p + 8 <= n) {
        uint32_t len = rd32(b + p + 4);
        if (!memcmp(b + p, "fmt ", 4) && p + 8 + len <= n && len >= 16) { *fmt = b + p + 8; *fmt_len = len; }
        if (!memcmp(b + p, "data", 4)) { *data_off = p + 8; *data_len = len > n - p - 8 ? (uint32_t)(n - p - 8) : len; return *fmt != NULL; }
        p += 8 + (size_t)len + (len & 1);
    }
    return 0;
}

static void update_sizes(Dev *d) {
    uint8_t b[4];
    wr32(b, d->data_off - 8 + d->data_len); if (pwrite(d->fd, b, 4, 4) != 4) return;
    wr32(b, d->data_len); if (pwrite(d->fd, b, 4, d->data_off - 4) != 4) return;
}

/* Opens the playback file: appends when it is a WAV whose fmt matches, else rewrites it. */
static void open_out_file(Dev *d, const char *path, const uint8_t *wfx) {
    uint8_t head[4096], hdr[64 + 256]; const uint8_t *f; uint32_t fl, dl, cb = wfx[16] | wfx[17] << 8;
    uint32_t my_len = (wfx[0] == 1 && wfx[1] == 0 && cb == 0) ? 16 : 18 + (cb > 256 ? 256 : cb);
    size_t doff; off_t size; ssize_t n;
    d->fd = open(path, O_RDWR | O_CREAT, 0644);
    if (d->fd < 0) { fprintf(stderr, "sound stand-in: cannot open %s\n", path); return; }
    size = lseek(d->fd, 0, SEEK_END);
    n = pread(d->fd, head, sizeof head, 0);
    if (n > 0 && parse_wav(head, (size_t)n, &f, &fl, &doff, &dl) && !memcmp(f, wfx, 16)) {
        uint32_t ecb = fl >= 18 ? (uint32_t)(f[16] | f[17] << 8) : 0;
        if (ecb == (my_len > 16 ? my_len - 18 : 0) && fl >= 16 + (ecb ? 2 + ecb : 0) && !memcmp(f + 18, wfx + 18, ecb)) {
            d->data_off = (uint32_t)doff;
            d->data_len = rd32(head + doff - 4) > size - doff ? (uint32_t)(size - doff) : rd32(head + doff - 4);
            if (ftruncate(d->fd, d->data_off + d->data_len) == 0) { update_sizes(d); return; }
        }
    }
    memcpy(hdr, "RIFF\0\0\0\0WAVEfmt ", 16); wr32(hdr + 16, my_len);
    memcpy(hdr + 20, wfx, my_len); memcpy(hdr + 20 + my_len, "data\0\0\0\0", 8);
    d->data_off = 28 + my_len; d->data_len = 0;
    if (ftruncate(d->fd, 0) || pwrite(d->fd, hdr, d->data_off, 0) != (ssize_t)d->data_off) { close(d->fd); d->fd = -1; return; }
    update_sizes(d);
}

static void write_out(Dev *d, const HDR *h) {
    if (d->fd < 0 || !h->data || !h->len) return;
    if (pwrite(d->fd, h->data, h->len, d->data_off + d->data_len) != (ssize_t)h->len) return;
    d->data_len += h->len; update_sizes(d);
}

/* Loads the capture source; the device captures silence when this fails. */
static void open_in_file(Dev *d, const char *path) {
    FILE *fp = fopen(path, "rb"); uint8_t *b = NULL; long n; const uint8_t *f; uint32_t fl, dl; size_t doff;
    if (!fp) { fprintf(stderr, "sound stand-in: cannot read %s\n", path); return; }
    if (fseek(fp, 0, SEEK_END) == 0 && (n = ftell(fp)) > 0 && (b = malloc(n)) && fseek(fp, 0, SEEK_SET) == 0 &&
        fread(b, 1, n, fp) == (size_t)n && parse_wav(b, n, &f, &fl, &doff, &dl)) {
        d->stag = f[0] | f[1] << 8; d->sch = f[2] | f[3] << 8; d->srate = rd32(f + 4);
        d->salign = f[12] | f[13] << 8; d->sbits = f[14] | f[15] << 8;
        if (d->stag == 0xFFFE && fl >= 26) d->stag = f[24] | f[25] << 8;   /* extensible: sub-format */
        if (d->salign && d->sch && d->srate && dl >= d->salign && d->salign >= d->sch * (d->sbits / 8)) {
            d->sframes = dl / d->salign; d->src = malloc(dl);
            if (d->src) memcpy(d->src, b + doff, dl);
        }
    }
    if (!d->src) fprintf(stderr, "sound stand-in: %s is not a usable WAV file\n", path);
    free(b); fclose(fp);
}

/* Sample codecs for PCM 8/16/24/32 and float 32; ok() says whether a format is one of them. */
static int ok(int tag, int bits) { return (tag == 1 && (bits == 8 || bits == 16 || bits == 24 || bits == 32)) || (tag == 3 && bits == 32); }
static double getsample(const uint8_t *p, int tag, int bits) {
    if (tag == 3) { float f; memcpy(&f, p, 4); return f; }
    switch (bits) {
    case 8: return (p[0] - 128) / 128.0;
    case 16: return (int16_t)(p[0] | p[1] << 8) / 32768.0;
    case 24: return (int32_t)((uint32_t)p[0] << 8 | (uint32_t)p[1] << 16 | (uint32_t)p[2] << 24) / 2147483648.0;
    default: return (int32_t)rd32(p) / 2147483648.0;
    }
}
static void putsample(uint8_t *p, int tag, int bits, double v) {
    int32_t i;
    if (tag == 3) { float f = (float)v; memcpy(p, &f, 4); return; }
    v = v > -1 ? (v < 1 ? v : 1) : -1;                   /* also NaN (from a float source) -> -1 */
    i = v >= 1 ? INT32_MAX : (int32_t)(v * 2147483648.0);
    switch (bits) {
    case 8: p[0] = (uint8_t)((i >> 24) + 128); break;
    case 16: p[0] = i >> 16; p[1] = i >> 24; break;
    case 24: p[0] = i >> 8; p[1] = i >> 16; p[2] = i >> 24; break;
    default: wr32(p, (uint32_t)i);
    }
}

static uint32_t fill_in(Dev *d, HDR *h) {
    uint32_t frames = h->len / d->align, bps = d->bits / 8;
    uint8_t *out = h->data;
    if (!out) return 0;
    if (!ok(d->tag, d->bits) || d->align < d->ch * bps) { memset(out, 0, frames * d->align); d->frames += frames; return frames * d->align; }
    for (uint32_t k = 0; k < frames; k++, d->frames++) {
        const uint8_t *s = d->src && ok(d->stag, d->sbits) ? d->src + (d->frames * d->srate / d->rate % d->sframes) * d->salign : NULL;
        for (int c = 0; c < d->ch; c++) {
            double v = 0;
            if (s && d->ch == 1) { for (int j = 0; j < d->sch; j++) v += getsample(s + j * (d->sbits / 8), d->stag, d->sbits); v /= d->sch; }
            else if (s) v = getsample(s + (c % d->sch) * (d->sbits / 8), d->stag, d->sbits);
            putsample(out + k * d->align + c * bps, d->tag, d->bits, v);
        }
    }
    return frames * d->align;
}

/* ---- device thread: finishes the head buffer when its real-time duration has passed ---- */
static void release(Dev *d) {   /* called without d->mu held, once the thread has ended */
    if (d->fd >= 0) close(d->fd);
    free(d->src); d->src = NULL; d->fd = -1;
    pthread_mutex_lock(&table_mu); d->used = 0; pthread_mutex_unlock(&table_mu);
}

/* A callback runs on a thread of its own that ends with it: Mono waits at exit for every thread that has called
   into it, so a device thread that did would hold the process while a device is open, which Windows' never does. */
typedef struct { Dev *d; void *hd; HDR *h; } Call;
static void *call(void *arg) { Call *c = arg; c->d->cb(c->hd, c->d->in ? WIM_DATA : WOM_DONE, c->d->inst, c->h, NULL); return NULL; }

static void *run(void *arg) {
    Dev *d = arg; int detached;
    pthread_mutex_lock(&d->mu);
    while (!d->closing) {
        HDR *h; double t = now();
        if (!d->running || !d->qn) { pthread_cond_wait(&d->cv, &d->mu); continue; }
        h = d->q[d->qh];
        if (!d->started) { d->end = (t > d->last_end ? t : d->last_end) + (double)h->len / d->avg; d->started = 1; }
        if (t < d->end) {
            struct timespec ts; ts.tv_sec = (time_t)d->end; ts.tv_nsec = (long)((d->end - ts.tv_sec) * 1e9);
            pthread_cond_timedwait(&d->cv, &d->mu, &ts); continue;
        }
        d->qh = (d->qh + 1) % QMAX; d->qn--; d->started = 0; d->last_end = d->end;
        if (d->in) { h->recorded = fill_in(d, h); d->pos += h->recorded; }
        else { write_out(d, h); d->pos += h->len; }
        h->flags = (h->flags & ~INQUEUE) | DONE;
        if (d->callback) {
            Call c = { d, (void *)d->handle, h }; pthread_t t;
            d->in_cb = 1; pthread_mutex_unlock(&d->mu);
            if (!pthread_create(&t, NULL, call, &c)) pthread_join(t, NULL);
            pthread_mutex_lock(&d->mu); d->in_cb = 0;
        }
    }
    detached = d->detached;
    pthread_mutex_unlock(&d->mu);
    if (detached) release(d);
    return NULL;
}

static int open_dev(void **ph, uintptr_t id, const uint8_t *wfx, CB cb, void *inst, uint32_t flags, int in) {
    char path[4096]; int n = dev_index(id, in), slot = -1; Dev *d;
    if (n < 0) return BADDEVICEID;
    if (!wfx || (!ph && !(flags & 1))) return INVALPARAM;
    if (!rd32(wfx + 8) || !(wfx[12] | wfx[13] << 8) || !rd32(wfx + 4) || !(wfx[2] | wfx[3] << 8)) return BADFORMAT;
    if (flags & 1) return OK;                             /* WAVE_FORMAT_QUERY */
    pthread_once(&once, init_slots);
    pthread_mutex_lock(&table_mu);
    for (int i = 0; i < NSLOT && slot < 0; i++) if (!devs[i].used) { slot = i; devs[i].used = 1; }
    pthread_mutex_unlock(&table_mu);
    if (slot < 0) return NOMEM;
    d = &devs[slot];
    pthread_mutex_lock(&d->mu);
    d->in = in; d->closing = d->detached = d->in_cb = d->started = 0; d->running = !in;
    d->callback = (flags & 0x70000) == 0x30000 && cb; d->cb = cb; d->inst = inst;
    d->qh = d->qn = 0; d->pos = d->frames = 0; d->last_end = 0; d->volume = 0xFFFFFFFF;
    d->tag = wfx[0] | wfx[1] << 8; d->ch = wfx[2] | wfx[3] << 8; d->rate = rd32(wfx + 4); d->avg = rd32(wfx + 8);
    d->align = wfx[12] | wfx[13] << 8; d->bits = wfx[14] | wfx[15] << 8;
    if (d->tag == 0xFFFE && (wfx[16] | wfx[17] << 8) >= 22) d->tag = wfx[24] | wfx[25] << 8;
    d->fd = -1; d->src = NULL;
    if (env_path(in ? "RCF_SOUND_IN" : "RCF_SOUND_OUT", n, path, sizeof path)) {
        if (in) open_in_file(d, path); else open_out_file(d, path, wfx);
    }
    pthread_mutex_lock(&table_mu); d->handle = (++generation << 8) | slot; pthread_mutex_unlock(&table_mu);
    if (pthread_create(&d->th, NULL, run, d)) { d->handle = 0; pthread_mutex_unlock(&d->mu); release(d); return NOMEM; }
    *ph = (void *)d->handle;
    pthread_mutex_unlock(&d->mu);
    return OK;
}

static int close_dev(void *h, int in) {
    Dev *d = get(h, in); int join; pthread_t th;
    if (!d) return INVALHANDLE;
    d->handle = 0; d->closing = 1; pthread_cond_broadcast(&d->cv);
    /* Joining from a callback, or while the thread waits for one that may wait for a lock the caller holds,
       could deadlock: then the thread is left to end and release the slot by itself. */
    join = !d->in_cb;
    d->detached = !join; th = d->th;
    pthread_mutex_unlock(&d->mu);
    if (join) { pthread_join(th, NULL); release(d); }
    else pthread_detach(th);
    return OK;
}

/* Bytes of the playing head buffer already played (whole blocks). */
static uint32_t played_part(Dev *d) {
    double len, done;
    if (d->in || !d->started || !d->qn) return 0;
    len = d->q[d->qh]->len; done = len - (d->running ? d->end - now() : d->remain) * d->avg;
    return done <= 0 ? 0 : done >= len ? (uint32_t)len : (uint32_t)done / d->align * d->align;
}

/* Takes every queued buffer back and marks it done, without callbacks: NAudio ignores them after Stop, and
   from a finalizer (WaveOut's Dispose(false) calls Stop) the delegate may already be freed, which kills Mono. */
static int reset_dev(void *h, int in) {
    Dev *d = get(h, in); uint32_t played;
    if (!d) return INVALHANDLE;
    if ((played = played_part(d)) > 0) { HDR part = *d->q[d->qh]; part.len = played; write_out(d, &part); d->pos += played; }
    for (; d->qn; d->qh = (d->qh + 1) % QMAX, d->qn--) {
        HDR *x = d->q[d->qh]; if (in) x->recorded = 0;
        x->flags = (x->flags & ~INQUEUE) | DONE;
    }
    d->started = 0; d->last_end = now(); d->running = !in;
    pthread_cond_broadcast(&d->cv);
    pthread_mutex_unlock(&d->mu);
    return OK;
}

static int run_dev(void *h, int in, int running) {
    Dev *d = get(h, in);
    if (!d) return INVALHANDLE;
    if (running && !d->running && d->started) d->end = now() + d->remain;
    if (!running && d->running && d->started) d->remain = d->end - now();
    if (in && !running) d->started = 0;                   /* capture restarts its clock on the next start */
    d->running = running; pthread_cond_broadcast(&d->cv);
    pthread_mutex_unlock(&d->mu);
    return OK;
}

/* Unpreparing a queued buffer takes it out of the queue (Windows refuses with STILLPLAYING and keeps it): NAudio
   ignores that result and frees the buffer, and a WOM_DONE callback that passed its "playing" check just before
   Stop re-queues its buffer after the reset, so the device would later write to the freed header. */
static int prepare(void *h, HDR *x, int in, int on) {
    Dev *d = get(h, in); int r = OK, j = 0;
    if (!d) return INVALHANDLE;
    if (!x) r = INVALPARAM;
    else if (on) x->flags |= PREPARED;
    else {
        if (x->flags & INQUEUE) {
            for (int i = 0; i < d->qn; i++) {
                HDR *y = d->q[(d->qh + i) % QMAX];
                if (y != x) d->q[(d->qh + j++) % QMAX] = y; else if (i == 0) d->started = 0;
            }
            d->qn = j; x->flags = (x->flags & ~INQUEUE) | DONE;
        }
        x->flags &= ~PREPARED;
    }
    pthread_mutex_unlock(&d->mu);
    return r;
}

static int enqueue(void *h, HDR *x, int in) {
    Dev *d = get(h, in); int r = OK;
    if (!d) return INVALHANDLE;
    if (!x) r = INVALPARAM;
    else if (!(x->flags & PREPARED)) r = UNPREPARED;
    else if (x->flags & INQUEUE) r = STILLPLAYING;
    else if (d->qn == QMAX) r = NOMEM;
    else {
        x->flags = (x->flags & ~DONE) | INQUEUE; if (in) x->recorded = 0;
        d->q[(d->qh + d->qn++) % QMAX] = x; pthread_cond_broadcast(&d->cv);
    }
    pthread_mutex_unlock(&d->mu);
    return r;
}

/* MMTIME: type at 0 (TIME_BYTES = 4), byte count at 4. */
static int position(void *h, uint8_t *t, uint32_t size, int in) {
    Dev *d = get(h, in); uint64_t pos;
    if (!d) return INVALHANDLE;
    pos = d->pos + played_part(d);
    pthread_mutex_unlock(&d->mu);
    if (!t || size < 8) return INVALPARAM;
    wr32(t, 4); wr32(t + 4, (uint32_t)pos);
    return OK;
}

/* ---- winmm exports ---- */
uint32_t waveOutGetNumDevs(void) { return num_devs(0); }
uint32_t waveInGetNumDevs(void) { return num_devs(1); }
uint32_t waveOutGetDevCaps(uintptr_t id, void *c, uint32_t n) { return get_caps(id, c, n, 0); }
uint32_t waveInGetDevCaps(uintptr_t id, void *c, uint32_t n) { return get_caps(id, c, n, 1); }
uint32_t waveOutOpen(void **h, uintptr_t id, const uint8_t *f, CB cb, void *inst, uint32_t fl) { return open_dev(h, id, f, cb, inst, fl, 0); }
uint32_t waveInOpen(void **h, uintptr_t id, const uint8_t *f, CB cb, void *inst, uint32_t fl) { return open_dev(h, id, f, cb, inst, fl, 1); }
uint32_t waveOutClose(void *h) { return close_dev(h, 0); }
uint32_t waveInClose(void *h) { return close_dev(h, 1); }
uint32_t waveOutPrepareHeader(void *h, HDR *x, uint32_t n) { (void)n; return prepare(h, x, 0, 1); }
uint32_t waveOutUnprepareHeader(void *h, HDR *x, uint32_t n) { (void)n; return prepare(h, x, 0, 0); }
uint32_t waveInPrepareHeader(void *h, HDR *x, uint32_t n) { (void)n; return prepare(h, x, 1, 1); }
uint32_t waveInUnprepareHeader(void *h, HDR *x, uint32_t n) { (void)n; return prepare(h, x, 1, 0); }
uint32_t waveOutWrite(void *h, HDR *x, uint32_t n) { (void)n; return enqueue(h, x, 0); }
uint32_t waveInAddBuffer(void *h, HDR *x, uint32_t n) { (void)n; return enqueue(h, x, 1); }
uint32_t waveOutPause(void *h) { return run_dev(h, 0, 0); }
uint32_t waveOutRestart(void *h) { return run_dev(h, 0, 1); }
uint32_t waveInStart(void *h) { return run_dev(h, 1, 1); }
uint32_t waveInStop(void *h) { return run_dev(h, 1, 0); }
uint32_t waveOutReset(void *h) { return reset_dev(h, 0); }
uint32_t waveInReset(void *h) { return reset_dev(h, 1); }
uint32_t waveOutGetPosition(void *h, uint8_t *t, uint32_t n) { return position(h, t, n, 0); }
uint32_t waveInGetPosition(void *h, uint8_t *t, uint32_t n) { return position(h, t, n, 1); }
uint32_t waveOutSetVolume(void *h, uint32_t v) { Dev *d = get(h, 0); if (!d) return INVALHANDLE; d->volume = v; pthread_mutex_unlock(&d->mu); return OK; }
uint32_t waveOutGetVolume(void *h, uint32_t *v) {
    Dev *d = get(h, 0); if (!d) return INVALHANDLE;
    if (v) *v = d->volume;
    pthread_mutex_unlock(&d->mu); return v ? OK : INVALPARAM;
}

/* ---- dsound and msacm32 exports: no DirectSound device, no ACM driver ---- */
int32_t DirectSoundEnumerateA(void *cb, void *ctx) { (void)cb; (void)ctx; return 0; }
uint32_t acmDriverEnum(void *cb, void *inst, uint32_t flags) { (void)cb; (void)inst; (void)flags; return 0; }
