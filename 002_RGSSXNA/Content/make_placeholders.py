#!/usr/bin/env python3
"""Writes the placeholder art (PNG), silent audio (WAV), SpriteFont descriptions and Content.mgcb
under this folder. Standard library only; the output is deterministic, so running it again
gives the same files. Sizes follow what the code expects (Tilemap, Window, Input, Sprite_*)."""
import colorsys, math, os, struct, wave, zlib

ROOT = os.path.dirname(os.path.abspath(__file__))
SW, SH = 960, 640  # screen size named by RpgmGame.StartUp


class Img:
    def __init__(s, w, h, fill=(0, 0, 0, 0)):
        s.w, s.h, s.px = w, h, bytearray(bytes(fill) * (w * h))

    def set(s, x, y, c):
        if 0 <= x < s.w and 0 <= y < s.h:
            i = 4 * (y * s.w + x)
            s.px[i:i + 4] = bytes(c if len(c) == 4 else (*c, 255))

    def rect(s, x, y, w, h, c):
        for yy in range(max(y, 0), min(y + h, s.h)):
            for xx in range(max(x, 0), min(x + w, s.w)):
                s.set(xx, yy, c)

    def frame(s, x, y, w, h, t, c):
        s.rect(x, y, w, t, c); s.rect(x, y + h - t, w, t, c)
        s.rect(x, y, t, h, c); s.rect(x + w - t, y, t, h, c)

    def ellipse(s, cx, cy, rx, ry, c):
        for yy in range(int(cy - ry), int(cy + ry) + 1):
            for xx in range(int(cx - rx), int(cx + rx) + 1):
                if ((xx + .5 - cx) / rx) ** 2 + ((yy + .5 - cy) / ry) ** 2 <= 1:
                    s.set(xx, yy, c)

    def poly(s, pts, c):
        x0, x1 = int(min(p[0] for p in pts)), int(max(p[0] for p in pts)) + 1
        y0, y1 = int(min(p[1] for p in pts)), int(max(p[1] for p in pts)) + 1
        for yy in range(y0, y1):
            for xx in range(x0, x1):
                px, py, inside = xx + .5, yy + .5, False
                for (ax, ay), (bx, by) in zip(pts, pts[1:] + pts[:1]):
                    if (ay > py) != (by > py) and px < ax + (py - ay) * (bx - ax) / (by - ay):
                        inside = not inside
                if inside:
                    s.set(xx, yy, c)

    def save(s, rel):
        path = os.path.join(ROOT, rel + '.png')
        os.makedirs(os.path.dirname(path), exist_ok=True)
        raw = b''.join(b'\0' + bytes(s.px[4 * s.w * y:4 * s.w * (y + 1)]) for y in range(s.h))
        chunk = lambda t, d: struct.pack('>I', len(d)) + t + d + struct.pack('>I', zlib.crc32(t + d))
        with open(path, 'wb') as f:
            f.write(b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', s.w, s.h, 8, 6, 0, 0, 0))
                    + chunk(b'IDAT', zlib.compress(raw, 9)) + chunk(b'IEND', b''))
        PNGS.append(rel)


PNGS, SONGS, SOUNDS, FONTS = [], [], [], []


def hue(h, s=.7, v=.9, a=255):
    return tuple(int(c * 255) for c in colorsys.hsv_to_rgb(h % 1, s, v)) + (a,)


def shade(c, k):
    return tuple(max(0, min(255, int(v * k))) for v in c[:3]) + (c[3] if len(c) > 3 else 255,)


def arrow(img, cx, cy, size, d, c):
    """A filled triangle pointing d: 0 down, 1 left, 2 right, 3 up."""
    h = size / 2
    pts = {0: [(-h, -h / 2), (h, -h / 2), (0, h / 2)], 1: [(h / 2, -h), (h / 2, h), (-h / 2, 0)],
           2: [(-h / 2, -h), (-h / 2, h), (h / 2, 0)], 3: [(-h, h / 2), (h, h / 2), (0, -h / 2)]}[d]
    img.poly([(cx + x, cy + y) for x, y in pts], c)


def shape(img, x, y, size, kind, c):
    """One of four simple shapes in a size x size cell: square, circle, diamond, triangle."""
    m, h = size // 6, size / 2
    if kind == 0: img.rect(x + m, y + m, size - 2 * m, size - 2 * m, c)
    elif kind == 1: img.ellipse(x + h, y + h, h - m, h - m, c)
    elif kind == 2: img.poly([(x + h, y + m), (x + size - m, y + h), (x + h, y + size - m), (x + m, y + h)], c)
    else: img.poly([(x + h, y + m), (x + size - m, y + size - m), (x + m, y + size - m)], c)


# ---------------------------------------------------------------- System
def window():
    img = Img(128, 128)
    for y in range(64):  # back fill, stretched under the contents
        img.rect(0, y, 64, 1, (24 + y // 3, 40 + y // 3, 110 - y // 2, 255))
    for y in range(64, 128, 4):  # faint lines tiled over it
        img.rect(0, y, 64, 1, (255, 255, 255, 24))
    img.frame(64, 0, 64, 64, 1, (0, 0, 0, 200))  # border, 8 px pieces
    img.frame(65, 1, 62, 62, 2, (235, 235, 245, 255))
    for r, d in zip([(88, 40, 16, 8), (80, 24, 8, 16), (104, 24, 8, 16), (88, 16, 16, 8)], [0, 1, 2, 3]):
        arrow(img, r[0] + r[2] / 2, r[1] + r[3] / 2, 12, d, (255, 255, 255, 255))
    img.rect(64, 64, 32, 32, (255, 255, 255, 70))  # cursor, 3 px border
    img.frame(64, 64, 32, 32, 3, (255, 255, 255, 140))
    img.frame(64, 64, 32, 32, 1, (255, 255, 255, 230))
    for f in range(4):  # pause sign, four 16 px frames
        arrow(img, 96 + f % 2 * 16 + 8, 64 + f // 2 * 16 + 7 + f % 2, 10, 0, (255, 255, 255, 255))
    palette = [(255, 255, 255), (32, 160, 224), (255, 120, 76), (102, 204, 64), (153, 204, 255),
               (204, 192, 255), (255, 255, 160), (128, 128, 128), (192, 192, 192), (32, 128, 204),
               (255, 56, 16), (0, 160, 16), (62, 154, 222), (160, 152, 255), (255, 204, 32),
               (0, 0, 0), (132, 170, 255), (255, 255, 64), (255, 32, 32), (32, 32, 64),
               (224, 128, 64), (240, 192, 64), (64, 128, 192), (64, 192, 240), (128, 255, 128),
               (192, 128, 128), (128, 128, 255), (255, 128, 255), (0, 160, 64), (0, 224, 96),
               (160, 96, 224), (192, 128, 255)]
    for n, c in enumerate(palette):  # text_color(n) reads (64 + 8 (n % 8), 96 + 8 (n / 8))
        img.rect(64 + n % 8 * 8, 96 + n // 8 * 8, 8, 8, c)
    img.save('Graphics/System/Window')


def move2():
    img = Img(512, 512)
    cell = lambda i, j: (128 * i, 128 * j)
    for i, c in [(0, (255, 255, 255)), (1, (160, 180, 220))]:  # pad bases
        x, y = cell(i, 2)
        img.ellipse(x + 64, y + 64, 62, 62, c + (200,)); img.ellipse(x + 64, y + 64, 56, 56, c + (90,))
    for j, c in [(3, (255, 255, 255, 220)), (0, (255, 230, 90, 255))]:  # arrow right from the left edge
        x, y = cell(0, j)
        img.poly([(x + 40, y + 40), (x + 40, y + 88), (x + 104, y + 64)], c)
    for i, c in [(1, (240, 220, 60)), (2, (230, 70, 60)), (3, (80, 200, 90))]:  # A (dash), B, C buttons
        x, y = cell(i, 3)
        img.ellipse(x + 64, y + 64, 58, 58, c + (190,)); img.ellipse(x + 64, y + 64, 50, 50, shade(c, .7)[:3] + (150,))
        x, y = cell(i, 0)
        img.ellipse(x + 64, y + 64, 58, 58, shade(c, 1.3)[:3] + (255,))
    img.save('Graphics/System/Move2')


def iconset():
    img = Img(16 * 24, 32 * 24)
    for n in range(1, 16 * 32):  # icon 0 stays empty
        x, y = n % 16 * 24, n // 16 * 24
        c = hue(n * .137, .55 + n % 3 * .15, .95 - n // 16 % 3 * .12)
        shape(img, x, y, 24, n % 4, shade(c, .45))
        shape(img, x + 2, y + 2, 20, n % 4, c)
        img.rect(x + 10, y + 10, 4, 4, (255, 255, 255, 255))
    img.save('Graphics/System/Iconset')


def screen(rel, top, bottom, mark=None):
    img = Img(SW, SH)
    for y in range(SH):
        k = y / (SH - 1)
        img.rect(0, y, SW, 1, tuple(int(a + (b - a) * k) for a, b in zip(top, bottom)) + (255,))
    if mark:
        mark(img)
    img.save(rel)


def system_screens():
    screen('Graphics/System/intro_1', (10, 10, 40), (40, 40, 110),
           lambda i: i.ellipse(SW / 2, SH / 2, 120, 120, (200, 200, 255, 255)))
    screen('Graphics/System/intro_2', (40, 10, 10), (110, 40, 40),
           lambda i: shape(i, SW // 2 - 120, SH // 2 - 120, 240, 2, (255, 210, 200, 255)))
    screen('Graphics/System/Telberia_Screen', (10, 40, 20), (40, 120, 70),
           lambda i: shape(i, SW // 2 - 120, SH // 2 - 120, 240, 3, (220, 255, 210, 255)))
    screen('Graphics/System/GameOver', (0, 0, 0), (60, 0, 0),
           lambda i: i.rect(0, SH // 2 - 40, SW, 80, (120, 0, 0, 255)))
    img = Img(SW, SH)  # transition mask: dark in the middle, light at the edges
    for y in range(SH):
        for x in range(SW):
            v = min(255, int(255 * math.hypot(x - SW / 2, y - SH / 2) / math.hypot(SW / 2, SH / 2)))
            img.set(x, y, (v, v, v, 255))
    img.save('Graphics/System/BattleStart')
    img = Img(256, 320)  # 10 balloons x 8 frames of 32 px, growing over the first frames
    for row in range(10):
        for f in range(8):
            x, y, r = f * 32, row * 32, min(14, 6 + f * 3)
            img.ellipse(x + 16, y + 14, r, r - 1, (255, 255, 255, 255))
            img.poly([(x + 12, y + 24), (x + 18, y + 24), (x + 14, y + 31)], (255, 255, 255, 255))
            if f >= 2:
                shape(img, x + 8, y + 6, 16, row % 4, hue(row * .1, .8, .85))
    img.save('Graphics/System/Balloon')
    Img(32, 32).save('Graphics/Missing')


# ---------------------------------------------------------------- Titles, battle backs, battlers
def titles():
    def t1(i):
        i.rect(0, SH * 2 // 3, SW, SH // 3, (60, 130, 60, 255))
        i.ellipse(SW * 3 // 4, SH // 4, 60, 60, (255, 240, 180, 255))
    screen('Graphics/Titles1/Title', (70, 120, 200), (190, 220, 250), t1)
    img = Img(SW, SH)
    img.frame(16, 16, SW - 32, SH - 32, 6, (230, 200, 120, 255))
    img.frame(24, 24, SW - 48, SH - 48, 2, (120, 90, 40, 255))
    img.save('Graphics/Titles2/Title')


def battle():
    def bb1(i):
        for y in range(SH // 3, SH):
            i.rect(0, y, SW, 1, (70 + (y // 16) % 2 * 12, 140 + y // 12, 60, 255))
    screen('Graphics/Battlebacks1/Grassland', (120, 170, 230), (200, 225, 250), bb1)
    img = Img(SW, SH)
    for n in range(8):
        img.ellipse(60 + n * 120, SH // 3 + 10, 110, 60 + n % 3 * 15, (50, 110, 60, 255))
    img.rect(0, SH // 3 + 10, SW, 20, (50, 110, 60, 255))
    img.save('Graphics/Battlebacks2/Grassland')
    img = Img(128, 96)
    img.ellipse(64, 60, 58, 34, (40, 140, 60, 255)); img.ellipse(64, 56, 52, 28, (80, 200, 100, 255))
    for ex in (46, 82):
        img.ellipse(ex, 50, 7, 9, (255, 255, 255, 255)); img.ellipse(ex, 52, 3, 4, (0, 0, 0, 255))
    img.save('Graphics/Battlers/Slime')
    img = Img(160, 96)
    img.poly([(80, 40), (8, 16), (30, 50), (14, 76)], (90, 40, 120, 255))
    img.poly([(80, 40), (152, 16), (130, 50), (146, 76)], (90, 40, 120, 255))
    img.ellipse(80, 50, 24, 26, (130, 70, 160, 255))
    for ex in (71, 89):
        img.ellipse(ex, 44, 5, 5, (255, 60, 60, 255))
    img.save('Graphics/Battlers/Bat')
    img = Img(5 * 192, 2 * 192)  # Attack1: a slash that grows, then fades
    for f in range(10):
        x, y, k = f % 5 * 192, f // 5 * 192, min(f + 1, 6) / 6
        a = 255 if f < 7 else 255 - (f - 6) * 60
        for t in range(int(120 * k)):
            cx, cy = x + 36 + t, y + 156 - t
            img.ellipse(cx, cy, 6, 6, (255, 255, 200, a))
            img.ellipse(cx, cy, 3, 3, (255, 255, 255, a))
        if f >= 3:
            for n in range(6):
                img.ellipse(x + 96 + 50 * math.cos(n + f), y + 96 + 50 * math.sin(n + f), 4, 4, (255, 220, 80, a))
    img.save('Graphics/Animations/Attack1')


# ---------------------------------------------------------------- Characters and faces
CLOTHES = [hue(h, .75, .85) for h in (0, .6, .33, .78, .08, .5, .1, .92)]
HAIR = [(90, 50, 20, 255), (240, 210, 90, 255), (30, 30, 30, 255), (200, 90, 40, 255),
        (120, 80, 160, 255), (220, 220, 230, 255), (60, 40, 100, 255), (250, 150, 190, 255)]
SKIN = (250, 210, 170, 255)


def figure(img, x, y, d, p, body, hair, skin, eye):
    """One 32x32 walking cell: d 0 down, 1 left, 2 right, 3 up; p 0..2 the step pattern."""
    step = (p - 1) * 3
    img.rect(x + 11 + step, y + 24, 4, 7, (50, 50, 70, 255))  # legs
    img.rect(x + 17 - step, y + 24, 4, 7, (50, 50, 70, 255))
    img.rect(x + 9, y + 14, 14, 11, body)
    img.rect(x + 6, y + 15 - step // 2, 3, 8, skin); img.rect(x + 23, y + 15 + step // 2, 3, 8, skin)
    img.ellipse(x + 16, y + 9, 8, 8, hair if d == 3 else skin)
    img.ellipse(x + 16, y + 4, 8, 4, hair)
    if d == 0:
        img.rect(x + 12, y + 9, 2, 3, eye); img.rect(x + 18, y + 9, 2, 3, eye)
    elif d in (1, 2):
        img.rect(x + (10 if d == 1 else 20), y + 9, 2, 3, eye)
        img.rect(x + (19 if d == 1 else 9), y + 5, 5, 8, hair)


def characters():
    for name, monster in (('Actor1', False), ('Evil', True)):
        img = Img(384, 256)
        for n in range(8):
            bx, by = n % 4 * 96, n // 4 * 128
            for d in range(4):
                for p in range(3):
                    x, y = bx + p * 32, by + d * 32
                    if monster:
                        c = hue(.7 + n * .125, .6, .5 + n % 2 * .25)
                        img.ellipse(x + 16, y + 18 + (p == 1), 12, 12, c)
                        img.poly([(x + 6 + (p - 1) * 2, y + 22), (x + 2, y + 31), (x + 12, y + 28)], c)
                        img.poly([(x + 26 - (p - 1) * 2, y + 22), (x + 30, y + 31), (x + 20, y + 28)], c)
                        eyes = {0: (11, 19), 1: (8, 13), 2: (19, 24), 3: ()}[d]
                        for ex in eyes:
                            img.rect(x + ex, y + 14, 3, 3, (255, 40, 40, 255))
                    else:
                        figure(img, x, y, d, p, CLOTHES[n], HAIR[n], SKIN, (20, 20, 40, 255))
        img.save('Graphics/Characters/' + name)
    img = Img(384, 192)
    for n in range(8):
        x, y = n % 4 * 96, n // 4 * 96
        img.rect(x, y, 96, 96, shade(CLOTHES[n], .45))
        img.ellipse(x + 48, y + 100, 38, 26, CLOTHES[n])
        img.ellipse(x + 48, y + 46, 28, 32, SKIN)
        img.ellipse(x + 48, y + 24, 30, 16, HAIR[n])
        for ex in (37, 59):
            img.ellipse(x + ex, y + 46, 4, 6, (30, 30, 50, 255))
        img.rect(x + 42, y + 64, 12, 3, (180, 80, 80, 255))
    img.save('Graphics/Faces/Actor1')


# ---------------------------------------------------------------- Tilesets
def ground(img, x, y, w, h, c, dots=None, edge=True):
    """A flat area with a light dot in every 16 px quarter tile, so any autotile shape built from
    it looks the same and scrolling shows; edge darkens the outline."""
    img.rect(x, y, w, h, c)
    dots = dots or shade(c, 1.25)
    for yy in range(y, y + h, 16):
        for xx in range(x, x + w, 16):
            img.rect(xx + 5, yy + 6, 3, 2, dots)
    if edge:
        img.frame(x, y, w, h, 2, shade(c, .6))


def autotile(img, x, y, w, h, c, dots=None):
    """An autotile block: the top 32 px row plain, the rest outlined as the shape pieces."""
    ground(img, x, y, w, 32, c, dots, edge=False)
    ground(img, x, y + 32, w, h - 32, c, dots)


def tilesets():
    img = Img(512, 384)  # A1: water, animated 3 frames 64 px apart; waterfalls at x 192 of a block
    for bi, (bx, by, c) in enumerate([(0, 0, (40, 90, 200)), (256, 0, (60, 140, 220)),
                                      (0, 192, (90, 60, 150)), (256, 192, (220, 90, 30))]):
        for kind in range(2):
            ky = by + kind * 96
            base = shade(c, 1 - kind * .25)
            for f in range(3):
                autotile(img, bx + f * 64, ky, 64, 96, base, shade(base, 1.3 + f * .15))
                for yy in range(ky, ky + 96, 16):
                    for xx in range(bx + f * 64, bx + f * 64 + 64, 16):
                        img.rect(xx + 2 + f * 4, yy + 12, 5, 1, (255, 255, 255, 255))
            for f in range(3):  # waterfall: 32 px rows that move down one row a frame
                for yy in range(ky + f * 32, ky + f * 32 + 32):
                    img.rect(bx + 192, yy, 64, 1, shade(base, 1.1 + .25 * ((yy - f * 8) // 8 % 2)))
    img.save('Graphics/Tilesets/World_A1')
    img = Img(512, 384)  # A2: ground kinds, 8 a row, 64x96 each
    a2 = [(90, 170, 70), (50, 120, 50), (150, 110, 70), (220, 200, 140), (235, 240, 250),
          (150, 150, 150), (170, 120, 70), (170, 40, 50), (90, 110, 60), (200, 80, 30),
          (120, 180, 90), (120, 100, 80), (120, 120, 130), (200, 200, 220), (60, 60, 70), (50, 70, 160)]
    for k in range(32):
        c = a2[k % 16] if k < 16 else shade(a2[k % 16], .8)
        autotile(img, k % 8 * 64, k // 8 * 96, 64, 96, c + (255,) if len(c) == 3 else c)
    img.save('Graphics/Tilesets/World_A2')
    img = Img(512, 256)  # A3: roofs (rows 0, 2) and building walls (rows 1, 3), 64x64 each
    for k in range(32):
        x, y = k % 8 * 64, k // 8 * 64
        c = hue(k * .09, .6, .6) if k // 8 % 2 == 0 else (200 - k % 8 * 10, 180 - k % 8 * 8, 150, 255)
        ground(img, x, y, 64, 64, c)
        for yy in range(y + 16, y + 64, 16):
            img.rect(x + 2, yy, 60, 1, shade(c, .7))
    img.save('Graphics/Tilesets/World_A3')
    img = Img(512, 480)  # A4: wall tops (96 high at y 0, 160, 320) and faces (64 high below them)
    for band, (y0, h) in enumerate([(0, 96), (96, 64), (160, 96), (256, 64), (320, 96), (416, 64)]):
        for k in range(8):
            top = band % 2 == 0
            c = hue(.08 + k * .04, .25, .45 if top else .7)
            if top:
                autotile(img, k * 64, y0, 64, h, c)
            else:
                ground(img, k * 64, y0, 64, h, c)
                for yy in range(y0 + 8, y0 + h, 16):
                    img.rect(k * 64 + 2, yy, 60, 1, shade(c, .6))
    img.save('Graphics/Tilesets/World_A4')
    img = Img(256, 512)  # A5: plain tiles, 8 a row; tile 0 black
    for n in range(128):
        c = (0, 0, 0, 255) if n == 0 else hue(n * .071, .35 + n % 4 * .15, .85 - n // 8 % 4 * .12)
        ground(img, n % 8 * 32, n // 8 * 32, 32, 32, c)
    img.save('Graphics/Tilesets/World_A5')
    for name, h0 in (('World_B', .3), ('World_C', .6)):  # objects; tile 0 empty
        img = Img(512, 512)
        for n in range(1, 256):
            x, y = (n % 8 + 8 * (n >= 128)) * 32, (n // 8 - 16 * (n >= 128)) * 32
            c = hue(h0 + n * .113, .6 + n % 2 * .2, .8 - n // 8 % 3 * .15)
            if n == 1:  # a tree
                img.rect(x + 13, y + 20, 6, 12, (110, 70, 30, 255)); img.ellipse(x + 16, y + 12, 13, 12, (30, 120, 40, 255))
            else:
                shape(img, x, y, 32, n % 4, shade(c, .5)); shape(img, x + 3, y + 3, 26, n % 4, c)
        img.save('Graphics/Tilesets/' + name)


# ---------------------------------------------------------------- Audio and fonts
def silence(rel, song):
    path = os.path.join(ROOT, rel + '.wav')
    os.makedirs(os.path.dirname(path), exist_ok=True)
    ch, rate, secs = (2, 44100, .25) if song else (1, 22050, .1)  # the Song encoder wants stereo 44.1 kHz
    with wave.open(path, 'wb') as w:
        w.setnchannels(ch); w.setsampwidth(2); w.setframerate(rate)
        w.writeframes(b'\0\0' * ch * int(rate * secs))
    (SONGS if song else SOUNDS).append(rel)


def fonts():
    # Latin, Latin-1 and Latin Extended-A (name input), dashes, quotes, bullet, ellipsis, arrows,
    # shapes and the note that texts use; anything else draws as the default character.
    regions = [(32, 126), (160, 383), (0x2013, 0x2014), (0x2018, 0x201D), (0x2022, 0x2022),
               (0x2026, 0x2026), (0x2190, 0x2193), (0x25A0, 0x25A1), (0x25CB, 0x25CF),
               (0x2605, 0x2606), (0x266A, 0x266A)]
    regs = ''.join('      <CharacterRegion><Start>&#%d;</Start><End>&#%d;</End></CharacterRegion>\n' % r
                   for r in regions)
    for name in ('VL Gothic', 'DejaVu Sans'):
        for size in (14, 24, 48):
            rel = 'Graphics/Font/%s_%d' % (name, size)
            os.makedirs(os.path.join(ROOT, 'Graphics/Font'), exist_ok=True)
            with open(os.path.join(ROOT, rel + '.spritefont'), 'w') as f:
                f.write('<?xml version="1.0" encoding="utf-8"?>\n'
                        '<!-- Placeholder: drawn from DejaVu Sans (Debian fonts-dejavu-core). -->\n'
                        '<XnaContent xmlns:Graphics="Microsoft.Xna.Framework.Content.Pipeline.Graphics">\n'
                        '  <Asset Type="Graphics:FontDescription">\n'
                        '    <FontName>DejaVu Sans</FontName>\n    <Size>%d</Size>\n    <Spacing>0</Spacing>\n'
                        '    <UseKerning>true</UseKerning>\n    <Style>Regular</Style>\n'
                        '    <DefaultCharacter>?</DefaultCharacter>\n    <CharacterRegions>\n%s'
                        '    </CharacterRegions>\n  </Asset>\n</XnaContent>\n' % (size, regs))
            FONTS.append(rel)


def mgcb():
    out = ['# Written by make_placeholders.py.', '/outputDir:bin/$(Platform)', '/intermediateDir:obj/$(Platform)',
           '/platform:DesktopGL', '/config:', '/profile:Reach', '/compress:False', '']
    for rel in PNGS:
        out += ['#begin %s.png' % rel, '/importer:TextureImporter', '/processor:TextureProcessor',
                '/processorParam:ColorKeyEnabled=False', '/processorParam:GenerateMipmaps=False',
                '/processorParam:PremultiplyAlpha=True', '/processorParam:ResizeToPowerOfTwo=False',
                '/processorParam:MakeSquare=False', '/processorParam:TextureFormat=Color', '/build:%s.png' % rel, '']
    for rel, proc in [(r, 'SongProcessor') for r in SONGS] + [(r, 'SoundEffectProcessor') for r in SOUNDS]:
        out += ['#begin %s.wav' % rel, '/importer:WavImporter', '/processor:' + proc,
                '/processorParam:Quality=Best', '/build:%s.wav' % rel, '']
    for rel in FONTS:
        out += ['#begin %s.spritefont' % rel, '/importer:FontDescriptionImporter',
                '/processor:FontDescriptionProcessor', '/processorParam:PremultiplyAlpha=True',
                '/processorParam:TextureFormat=Color', '/build:%s.spritefont' % rel, '']
    with open(os.path.join(ROOT, 'Content.mgcb'), 'w') as f:
        f.write('\n'.join(out))


if __name__ == '__main__':
    window(); move2(); iconset(); system_screens(); titles(); battle(); characters(); tilesets()
    for n in ('Theme1', 'Battle1', 'The_Launch_byComposer'):
        silence('Audio/BGM/' + n, True)
    for n in ('Victory1', 'Gameover1'):
        silence('Audio/ME/' + n, False)
    for n in ('Cursor1', 'Decision1', 'Cancel1', 'Buzzer1', 'Equip1', 'Save', 'Load', 'Battle1', 'Escape',
              'Attack3', 'Damage3', 'Collapse1', 'Recovery', 'Shop', 'Item3', 'Darkness8'):
        silence('Audio/SE/' + n, False)
    fonts(); mgcb()
