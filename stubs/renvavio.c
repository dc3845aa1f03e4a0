/*
 * Driver stand-in: NOT the frame grabber's driver. The driver and its device are not rebuilt
 * here; this plain stand-in, built by gcc into libRenvaVio.so beside the tests and the example,
 * lets the DRADETRA library run. It holds one grabber (handle 0), two cameras (handles 1 and 2),
 * their streams and announced buffers, and computes every answer from the calls it got. It
 * prints one line per call to stderr.
 *
 * Besides the functions that DRADETRA's NativeMethods declares, it exports the host's part that the
 * library does not wrap: KYFG_StreamCreate, KYFG_BufferAnnounce, StandIn_RaiseDeviceEvent (the
 * device raises an event) and StandIn_Reset (back to the state after loading, for tests).
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define ST_OK             0
#define ST_INVALID_HANDLE 0x3001
#define ST_INVALID_ARG    0x3002
#define ST_CAMERA_CLOSED  0x3003
#define ST_FILE_ERROR     0x3004

#define CAMERAS     2
#define STREAMS     4
#define STREAM_BASE 0x100u
#define BUFFERS     16
#define PORTS       2
#define REG_SPACE   0x1000

#define LOG(...) (fprintf(stderr, "[driver stand-in] " __VA_ARGS__), fputc('\n', stderr))

enum { Q_INPUT, Q_OUTPUT, Q_UNQUEUED };

typedef void (*event_cb)(void *ctx, void *event);
typedef void (*camera_cb)(void *ctx, uint32_t stream);
typedef void (*buffer_cb)(uint64_t buffer, void *ctx);

struct buffer { int used; void *ptr; int queue; unsigned long seq; };
struct stream { int used; int linked; buffer_cb cb; void *ctx; struct buffer buf[BUFFERS]; };
struct camera { int open; camera_cb cb; void *ctx; };

/* One record fits all seven event layouts: source is the camera (the temperature state for
   id 2), number the event's own id (the host connection for the heartbeat, id 3). */
struct event { int32_t id; uint32_t source; uint32_t number; uint64_t time; };

static struct {
    int grabber_closed;
    event_cb event_func;
    void *event_ctx;
    uint8_t regs[PORTS][REG_SPACE];
    struct camera cameras[CAMERAS + 1];
    struct stream streams[STREAMS];
    unsigned long queue_seq, events_raised;
} dev;

static int empty(const char *s) { return s == NULL || *s == '\0'; }

static int check_grabber(uint32_t h) { return (h == 0 && !dev.grabber_closed) ? ST_OK : ST_INVALID_HANDLE; }

static int check_camera(uint32_t c)
{
    if (c < 1 || c > CAMERAS) return ST_INVALID_HANDLE;
    return dev.cameras[c].open ? ST_OK : ST_CAMERA_CLOSED;
}

static struct stream *stream_of(uint32_t s)
{
    uint32_t i = s - STREAM_BASE;
    return (i < STREAMS && dev.streams[i].used) ? &dev.streams[i] : NULL;
}

/* A buffer handle is its stream's handle in the high half and its index + 1 in the low half. */
static struct buffer *buffer_of(uint64_t b)
{
    struct stream *s = stream_of((uint32_t)(b >> 32));
    uint32_t i = (uint32_t)b - 1;
    return (s && i < BUFFERS && s->buf[i].used) ? &s->buf[i] : NULL;
}

static void move_to(struct buffer *b, int queue)
{
    b->queue = queue;
    if (queue == Q_INPUT) b->seq = ++dev.queue_seq;
}

void StandIn_RaiseDeviceEvent(int32_t id, uint32_t source)
{
    unsigned long n = ++dev.events_raised;
    struct event e = { id, source, (uint32_t)n, n };
    LOG("StandIn_RaiseDeviceEvent(%d, %u)%s", id, source, dev.event_func ? "" : ": nothing registered");
    if (dev.event_func) dev.event_func(dev.event_ctx, &e);
}

void StandIn_Reset(void)
{
    LOG("StandIn_Reset()");
    memset(&dev, 0, sizeof dev);
}

/* Grabber */

int KYFG_Close(uint32_t h)
{
    int st = check_grabber(h);
    LOG("KYFG_Close(%u)", h);
    if (st == ST_OK) dev.grabber_closed = 1;
    return st;
}

int KYFG_GrabberExecuteCommand(uint32_t h, const char *name)
{
    int st = check_grabber(h);
    LOG("KYFG_GrabberExecuteCommand(%u, \"%s\")", h, name ? name : "");
    return st != ST_OK ? st : empty(name) ? ST_INVALID_ARG : ST_OK;
}

int KYFG_SetGrabberValueEnum_ByValueName(uint32_t h, const char *name, const char *value)
{
    int st = check_grabber(h);
    LOG("KYFG_SetGrabberValueEnum_ByValueName(%u, \"%s\", \"%s\")", h, name ? name : "", value ? value : "");
    return st != ST_OK ? st : empty(name) ? ST_INVALID_ARG : ST_OK;
}

int KYFG_WritePortReg(uint32_t h, int32_t port, uint64_t address, uint32_t data)
{
    int st = check_grabber(h);
    LOG("KYFG_WritePortReg(%u, %d, 0x%llx, 0x%x)", h, port, (unsigned long long)address, data);
    if (st != ST_OK) return st;
    if (port < 0 || port >= PORTS || address > REG_SPACE - sizeof data) return ST_INVALID_ARG;
    memcpy(&dev.regs[port][address], &data, sizeof data);
    return ST_OK;
}

int KYFG_DeviceEventCallBackRegister(uint32_t h, event_cb func, void *ctx)
{
    int st = check_grabber(h);
    LOG("KYFG_DeviceEventCallBackRegister(%u, %p, %p)", h, (void *)func, ctx);
    if (st == ST_OK) { dev.event_func = func; dev.event_ctx = ctx; }
    return st;
}

/* Cameras */

int KYFG_CameraOpen2(uint32_t c, const char *xml)
{
    FILE *f;
    LOG("KYFG_CameraOpen2(%u, \"%s\")", c, xml ? xml : "");
    if (c < 1 || c > CAMERAS) return ST_INVALID_HANDLE;
    if (empty(xml) || (f = fopen(xml, "r")) == NULL) return ST_FILE_ERROR;
    fclose(f);
    dev.cameras[c].open = 1;
    return ST_OK;
}

int KYFG_CameraClose(uint32_t c)
{
    int st = check_camera(c);
    LOG("KYFG_CameraClose(%u)", c);
    if (st == ST_OK) dev.cameras[c].open = 0;
    return st;
}

int KYFG_CameraCallbackRegister(uint32_t c, camera_cb func, void *ctx)
{
    int st = check_camera(c);
    LOG("KYFG_CameraCallbackRegister(%u, %p, %p)", c, (void *)func, ctx);
    if (st == ST_OK) { dev.cameras[c].cb = func; dev.cameras[c].ctx = ctx; }
    return st;
}

int KYFG_SetCameraValueEnum_ByValueName(uint32_t c, const char *name, const char *value)
{
    int st = check_camera(c);
    LOG("KYFG_SetCameraValueEnum_ByValueName(%u, \"%s\", \"%s\")", c, name ? name : "", value ? value : "");
    return st != ST_OK ? st : empty(name) ? ST_INVALID_ARG : ST_OK;
}

int KYFG_CameraExecuteCommand(uint32_t c, const char *name)
{
    int st = check_camera(c);
    LOG("KYFG_CameraExecuteCommand(%u, \"%s\")", c, name ? name : "");
    return st != ST_OK ? st : empty(name) ? ST_INVALID_ARG : ST_OK;
}

/* Fills up to frames buffers from the input queue, oldest first, on the caller's thread. */
int KYFG_CameraStart(uint32_t c, uint32_t sh, uint32_t frames)
{
    struct stream *s = stream_of(sh);
    int st = check_camera(c);
    uint32_t n;
    uint64_t bh;
    LOG("KYFG_CameraStart(%u, 0x%x, %u)", c, sh, frames);
    if (st != ST_OK) return st;
    if (!s) return ST_INVALID_HANDLE;
    StandIn_RaiseDeviceEvent(0, c);
    for (n = 0; n < frames; n++) {
        struct buffer *next = NULL;
        int i;
        for (i = 0; i < BUFFERS; i++)
            if (s->buf[i].used && s->buf[i].queue == Q_INPUT && (!next || s->buf[i].seq < next->seq))
                next = &s->buf[i];
        if (!next) break;
        bh = ((uint64_t)sh << 32) | (uint64_t)(next - s->buf + 1);
        move_to(next, Q_OUTPUT);
        LOG("  frame %u filled buffer 0x%llx", n, (unsigned long long)bh);
        if (s->cb) s->cb(bh, s->ctx);
        if (dev.cameras[c].cb) dev.cameras[c].cb(dev.cameras[c].ctx, sh);
        if (s->linked && next->used) move_to(next, Q_INPUT);
    }
    return ST_OK;
}

int KYFG_CameraStop(uint32_t c)
{
    LOG("KYFG_CameraStop(%u)", c);
    return check_camera(c);
}

/* Streams and buffers */

int KYFG_StreamCreate(uint32_t c, uint32_t *sh)
{
    int st = check_camera(c), i;
    LOG("KYFG_StreamCreate(%u)", c);
    if (st != ST_OK) return st;
    for (i = 0; i < STREAMS && dev.streams[i].used; i++) ;
    if (i == STREAMS) return ST_INVALID_ARG;
    memset(&dev.streams[i], 0, sizeof dev.streams[i]);
    dev.streams[i].used = 1;
    *sh = STREAM_BASE + i;
    return ST_OK;
}

int KYFG_BufferAnnounce(uint32_t sh, void *ptr, uint64_t *bh)
{
    struct stream *s = stream_of(sh);
    int i;
    LOG("KYFG_BufferAnnounce(0x%x, %p)", sh, ptr);
    if (!s) return ST_INVALID_HANDLE;
    for (i = 0; i < BUFFERS && s->buf[i].used; i++) ;
    if (i == BUFFERS) return ST_INVALID_ARG;
    s->buf[i].used = 1;
    s->buf[i].ptr = ptr;
    s->buf[i].queue = Q_UNQUEUED;
    *bh = ((uint64_t)sh << 32) | (uint64_t)(i + 1);
    return ST_OK;
}

int KYFG_StreamBufferCallbackRegister(uint32_t sh, buffer_cb func, void *ctx)
{
    struct stream *s = stream_of(sh);
    LOG("KYFG_StreamBufferCallbackRegister(0x%x, %p, %p)", sh, (void *)func, ctx);
    if (!s) return ST_INVALID_HANDLE;
    s->cb = func;
    s->ctx = ctx;
    return ST_OK;
}

int KYFG_StreamLinkFramesContinuously(uint32_t sh)
{
    struct stream *s = stream_of(sh);
    LOG("KYFG_StreamLinkFramesContinuously(0x%x)", sh);
    if (!s) return ST_INVALID_HANDLE;
    s->linked = 1;
    return ST_OK;
}

void *KYFG_StreamGetPtr(uint32_t sh, uint32_t index)
{
    struct stream *s = stream_of(sh);
    LOG("KYFG_StreamGetPtr(0x%x, %u)", sh, index);
    return (s && index < BUFFERS && s->buf[index].used) ? s->buf[index].ptr : NULL;
}

int KYFG_StreamDelete(uint32_t sh)
{
    struct stream *s = stream_of(sh);
    LOG("KYFG_StreamDelete(0x%x)", sh);
    if (!s) return ST_INVALID_HANDLE;
    s->used = 0;
    return ST_OK;
}

int KYFG_BufferRevoke(uint32_t sh, uint64_t bh)
{
    struct buffer *b = buffer_of(bh);
    LOG("KYFG_BufferRevoke(0x%x, 0x%llx)", sh, (unsigned long long)bh);
    if (!b || (uint32_t)(bh >> 32) != sh) return ST_INVALID_HANDLE;
    b->used = 0;
    return ST_OK;
}

int KYFG_BufferQueueAll(uint32_t sh, int32_t src, int32_t dst)
{
    struct stream *s = stream_of(sh);
    int i;
    LOG("KYFG_BufferQueueAll(0x%x, %d, %d)", sh, src, dst);
    if (!s) return ST_INVALID_HANDLE;
    if (src < Q_INPUT || src > Q_UNQUEUED || dst < Q_INPUT || dst > Q_UNQUEUED) return ST_INVALID_ARG;
    for (i = 0; i < BUFFERS; i++)
        if (s->buf[i].used && s->buf[i].queue == src) move_to(&s->buf[i], dst);
    return ST_OK;
}

int KYFG_BufferToQueue(uint64_t bh, int32_t dst)
{
    struct buffer *b = buffer_of(bh);
    LOG("KYFG_BufferToQueue(0x%llx, %d)", (unsigned long long)bh, dst);
    if (!b) return ST_INVALID_HANDLE;
    if (dst < Q_INPUT || dst > Q_UNQUEUED) return ST_INVALID_ARG;
    move_to(b, dst);
    return ST_OK;
}
