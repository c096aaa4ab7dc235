/*
 * cardinal_vpx: Cardinal's native VP8 helper, over libvpx.
 *
 * Vpx in Cardinal.Core/src/VpxInterop.cs calls these eight functions: an
 * encoder that takes I420 pictures and gives VP8 frames, and a decoder that
 * gives each frame's picture as BGRA.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <vpx/vpx_encoder.h>
#include <vpx/vp8cx.h>
#include <vpx/vpx_decoder.h>
#include <vpx/vp8dx.h>

typedef struct {
    vpx_codec_ctx_t codec;
    int width, height;
    /* The last frame made. One that did not fit the caller's buffer is held,
       and the next call with the same pts takes it instead of encoding again. */
    unsigned char *frame;
    size_t length, room;
    int key, held;
    int64_t pts;
} encoder;

typedef struct {
    vpx_codec_ctx_t codec;
    /* The picture of the last frame decoded; libvpx keeps it until the next. */
    vpx_image_t *picture;
} decoder;

int cv_version(void) { return 1; }

/* NULL when libvpx refuses the settings. */
encoder *cv_enc_new(int width, int height, int fps, int kbps, int keyEvery)
{
    vpx_codec_enc_cfg_t cfg;
    encoder *e;
    if (vpx_codec_enc_config_default(vpx_codec_vp8_cx(), &cfg, 0)) return NULL;
    cfg.g_w = width;
    cfg.g_h = height;
    /* One tick a picture, so pts counts pictures. */
    cfg.g_timebase.num = 1;
    cfg.g_timebase.den = fps;
    cfg.rc_target_bitrate = kbps;
    cfg.rc_end_usage = VPX_CBR;
    /* A call cannot wait for pictures ahead: each one gives its frame at once. */
    cfg.g_lag_in_frames = 0;
    cfg.kf_max_dist = keyEvery;
    e = calloc(1, sizeof *e);
    if (!e) return NULL;
    if (vpx_codec_enc_init(&e->codec, vpx_codec_vp8_cx(), &cfg, 0)) { free(e); return NULL; }
    e->width = width;
    e->height = height;
    return e;
}

/* The frame's length, 0 for a dropped picture, -1 on failure, or below -1
   when the frame needs more than cap bytes: -n - 2 is the size it needs. */
int cv_enc_encode(encoder *e, unsigned char *i420, int64_t pts, int forceKey,
                  unsigned char *output, int cap, int *key)
{
    *key = 0;
    if (!e->held || e->pts != pts)
    {
        vpx_image_t image;
        const vpx_codec_cx_pkt_t *p;
        vpx_codec_iter_t it = NULL;
        /* Y, then U, then V, as Pictures.ToI420 lays them out. */
        vpx_img_wrap(&image, VPX_IMG_FMT_I420, e->width, e->height, 1, i420);
        e->held = 0;
        e->length = 0;
        e->pts = pts;
        if (vpx_codec_encode(&e->codec, &image, pts, 1, forceKey ? VPX_EFLAG_FORCE_KF : 0, VPX_DL_REALTIME))
            return -1;
        while ((p = vpx_codec_get_cx_data(&e->codec, &it)))
        {
            if (p->kind != VPX_CODEC_CX_FRAME_PKT) continue;
            if (e->length + p->data.frame.sz > e->room)
            {
                unsigned char *grown = realloc(e->frame, e->length + p->data.frame.sz);
                if (!grown) return -1;
                e->frame = grown;
                e->room = e->length + p->data.frame.sz;
            }
            memcpy(e->frame + e->length, p->data.frame.buf, p->data.frame.sz);
            e->length += p->data.frame.sz;
            e->key = (p->data.frame.flags & VPX_FRAME_IS_KEY) != 0;
        }
    }
    if (e->length > (size_t)cap)
    {
        e->held = 1;
        return -(int)e->length - 2;
    }
    e->held = 0;
    memcpy(output, e->frame, e->length);
    *key = e->key;
    return (int)e->length;
}

void cv_enc_free(encoder *e)
{
    vpx_codec_destroy(&e->codec);
    free(e->frame);
    free(e);
}

/* NULL when libvpx cannot start a decoder. */
decoder *cv_dec_new(void)
{
    decoder *d = calloc(1, sizeof *d);
    if (d && vpx_codec_dec_init(&d->codec, vpx_codec_vp8_dx(), NULL, 0)) { free(d); d = NULL; }
    return d;
}

/* 1 with the picture's size when the frame gives a picture, 0 when it gives
   none, -1 when it cannot be decoded. */
int cv_dec_decode(decoder *d, unsigned char *frame, int length, int *width, int *height)
{
    vpx_codec_iter_t it = NULL;
    vpx_image_t *image;
    *width = *height = 0;
    d->picture = NULL;
    if (vpx_codec_decode(&d->codec, frame, (unsigned int)length, NULL, 0)) return -1;
    while ((image = vpx_codec_get_frame(&d->codec, &it))) d->picture = image;
    if (!d->picture) return 0;
    *width = (int)d->picture->d_w;
    *height = (int)d->picture->d_h;
    return 1;
}

static unsigned char clamp(int v) { return v < 0 ? 0 : v > 255 ? 255 : (unsigned char)v; }

/* The last decoded picture as BGRA, BT.601 limited range, the inverse of
   Pictures.ToI420: 0, or -1 when there is none or it needs more than cap bytes. */
int cv_dec_picture(decoder *d, unsigned char *bgra, int cap)
{
    const vpx_image_t *p = d->picture;
    unsigned int x, y;
    if (!p || (int64_t)p->d_w * p->d_h * 4 > cap) return -1;
    for (y = 0; y < p->d_h; y++)
    for (x = 0; x < p->d_w; x++)
    {
        int c = 298 * (p->planes[VPX_PLANE_Y][y * p->stride[VPX_PLANE_Y] + x] - 16) + 128;
        int u = p->planes[VPX_PLANE_U][(y >> 1) * p->stride[VPX_PLANE_U] + (x >> 1)] - 128;
        int v = p->planes[VPX_PLANE_V][(y >> 1) * p->stride[VPX_PLANE_V] + (x >> 1)] - 128;
        unsigned char *o = bgra + ((size_t)y * p->d_w + x) * 4;
        o[0] = clamp((c + 516 * u) >> 8);
        o[1] = clamp((c - 100 * u - 208 * v) >> 8);
        o[2] = clamp((c + 409 * v) >> 8);
        o[3] = 255;
    }
    return 0;
}

void cv_dec_free(decoder *d)
{
    vpx_codec_destroy(&d->codec);
    free(d);
}
