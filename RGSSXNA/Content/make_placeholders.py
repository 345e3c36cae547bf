#!/usr/bin/env python3
"""Writes the placeholder art (PNG), silent audio (WAV), SpriteFont descriptions and Content.mgcb
under this folder. Standard library only; the output is deterministic, so running it again
gives the same files. Each picture has the size and cell grid the code cuts it into (Tilemap,
Window, Input, Sprite_*); every cell is one flat colour, and neighbouring cells differ."""
import colorsys, os, struct, wave, zlib

ROOT = os.path.dirname(os.path.abspath(__file__))
SW, SH = 960, 640  # screen size named by RpgmGame.StartUp
PNGS, SONGS, SOUNDS, FONTS = [], [], [], []
WHITE = (255, 255, 255, 255)


class Img:
    def __init__(s, w, h):
        s.w, s.h, s.px = w, h, bytearray(4 * w * h)

    def rect(s, x, y, w, h, c):
        for yy in range(y, y + h):
            s.px[4 * (yy * s.w + x):4 * (yy * s.w + x + w)] = bytes(c) * w

    def save(s, rel):
        path = os.path.join(ROOT, 'Graphics', rel + '.png')
        os.makedirs(os.path.dirname(path), exist_ok=True)
        raw = b''.join(b'\0' + bytes(s.px[4 * s.w * y:4 * s.w * (y + 1)]) for y in range(s.h))
        chunk = lambda t, d: struct.pack('>I', len(d)) + t + d + struct.pack('>I', zlib.crc32(t + d))
        with open(path, 'wb') as f:
            f.write(b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', s.w, s.h, 8, 6, 0, 0, 0))
                    + chunk(b'IDAT', zlib.compress(raw, 9)) + chunk(b'IEND', b''))
        PNGS.append('Graphics/' + rel)


def hue(n, v=.9, a=255):  # colour n of a row: the hue steps by the golden ratio, so near numbers differ
    return tuple(int(c * 255) for c in colorsys.hsv_to_rgb(n * .618034 % 1, .6, v)) + (a,)


def cell(n, i, j, k=2):  # colour n for cell (i, j): light and dark alternate (over k), so neighbours differ
    return hue(n, (.95, .7, .5)[(i + j) % k])


def a1(i, j):  # 64 x 32 cells; kinds of 64 x 96, in each 256 px block three animation frames, then a
    fall = i % 4 == 3 and (i > 3 or j > 5)  # still kind (first block) or a waterfall of three frames
    return hue(2 * (j // 3) + i // 4 + 8 * (i % 4 == 3), (.95, .7, .5)[j % 3 if fall else i % 4 % 3])


def a4(i, j):  # 64 x 32 cells; bands of wall tops (96 px) and wall faces (64 px), 8 kinds each
    b = 2 * (j // 5) + (j % 5 > 2)
    return cell(8 * b + i, i, b)


def window():
    img = Img(128, 128)  # the lines tiled over the back (0, 64) and the frame's middle stay clear
    img.rect(0, 0, 64, 64, (40, 60, 120, 255))  # back, tinted and stretched under the contents
    for x, y, w, h in ((64, 0, 64, 8), (64, 56, 64, 8), (64, 8, 8, 48), (120, 8, 8, 48)):  # 8 px frame
        img.rect(x, y, w, h, (230, 230, 240, 255))
    for x, y, w, h in ((88, 40, 16, 8), (80, 24, 8, 16), (104, 24, 8, 16), (88, 16, 16, 8)):  # scroll arrows
        img.rect(x, y, w, h, WHITE)
    img.rect(64, 64, 32, 32, (255, 255, 255, 96))  # cursor; (80, 80) is also pending_color
    for f in range(4):  # pause sign, four 16 px frames
        img.rect(96 + f % 2 * 16, 64 + f // 2 * 16, 16, 16, hue(f))
    palette = [(255, 255, 255), (32, 160, 224), (255, 120, 76), (102, 204, 64), (153, 204, 255),
               (204, 192, 255), (255, 255, 160), (128, 128, 128), (192, 192, 192), (32, 128, 204),
               (255, 56, 16), (0, 160, 16), (62, 154, 222), (160, 152, 255), (255, 204, 32),
               (0, 0, 0), (132, 170, 255), (255, 255, 64), (255, 32, 32), (32, 32, 64),
               (224, 128, 64), (240, 192, 64), (64, 128, 192), (64, 192, 240), (128, 255, 128),
               (192, 128, 128), (128, 128, 255), (255, 128, 255), (0, 160, 64), (0, 224, 96),
               (160, 96, 224), (192, 128, 255)]
    for n, c in enumerate(palette):  # text_color(n) reads (64 + 8 (n % 8), 96 + 8 (n / 8))
        img.rect(64 + n % 8 * 8, 96 + n // 8 * 8, 8, 8, c + (255,))
    img.save('System/Window')


def move2():  # cells of 128 px (Input.draw): pad bases (0, 2), (1, 2); the direction mark (0, 3) over
    # its pressed mark (0, 0), both turned about the cell's left middle; buttons A, B, C (1-3, 3) over
    # their pressed marks (1-3, 0). Each a square in its own colour.
    img = Img(512, 512)
    img.rect(8, 264, 112, 112, WHITE); img.rect(136, 264, 112, 112, (160, 180, 220, 255))
    img.rect(64, 32, 64, 64, (255, 230, 90, 255)); img.rect(72, 424, 48, 48, WHITE)
    for i in (1, 2, 3):
        img.rect(128 * i + 4, 4, 120, 120, hue(i, .95)); img.rect(128 * i + 14, 398, 100, 100, hue(i, .7))
    img.save('System/Move2')


PICTURES = [  # name, size, colour of cell (i, j) (none where 0) or of all, cell size (else one cell);
    # in Content.mgcb's order. Screens, battle backs and battlers are one cell each.
    ('System/Iconset', 384, 768, lambda i, j: i + j and cell(16 * j + i, i, j), 24, 24),  # icon 0 clear
    ('System/intro_1', SW, SH, (40, 40, 110, 255)), ('System/intro_2', SW, SH, (110, 40, 40, 255)),
    ('System/Telberia_Screen', SW, SH, (40, 110, 60, 255)), ('System/GameOver', SW, SH, (70, 0, 0, 255)),
    ('System/BattleStart', SW, SH, (128, 128, 128, 255)),  # a transition picture
    ('System/Balloon', 256, 320, lambda i, j: cell(j, i, j), 32, 32),  # 10 balloons of 8 frames
    ('Missing', 32, 32, 0),  # stands in for fogs, lights, pictures: clear
    ('Titles1/Title', SW, SH, (90, 140, 210, 255)), ('Titles2/Title', SW, SH, (230, 200, 120, 64)),
    ('Battlebacks1/Grassland', SW, SH, (120, 170, 90, 255)), ('Battlebacks2/Grassland', SW, SH, (40, 80, 50, 96)),
    ('Battlers/Slime', 128, 96, (80, 200, 100, 255)), ('Battlers/Bat', 160, 96, (130, 70, 160, 255)),
    ('Animations/Attack1', 960, 384, lambda i, j: cell(5 * j + i, i, j), 192, 192),
    ('Characters/Actor1', 384, 256, lambda i, j: cell(j // 4 * 4 + i // 3, i, j, 3), 32, 32),  # 4 x 2 of
    ('Characters/Evil', 384, 256, lambda i, j: cell(8 + j // 4 * 4 + i // 3, i, j, 3), 32, 32),  # 3 x 4 frames
    ('Faces/Actor1', 384, 192, lambda i, j: cell(4 * j + i, i, j), 96, 96),
    ('Tilesets/World_A1', 512, 384, a1, 64, 32),
    ('Tilesets/World_A2', 512, 384, lambda i, j: cell(8 * j + i, i, j), 64, 96),
    ('Tilesets/World_A3', 512, 256, lambda i, j: cell(8 * j + i, i, j), 64, 64),
    ('Tilesets/World_A4', 512, 480, a4, 64, 32),
    ('Tilesets/World_A5', 256, 512, lambda i, j: i + j and cell(8 * j + i, i, j) or (0, 0, 0, 255), 32, 32),
    ('Tilesets/World_B', 512, 512, lambda i, j: i + j and cell(16 * j + i, i, j), 32, 32),  # tile 0 clear
    ('Tilesets/World_C', 512, 512, lambda i, j: i + j and cell(256 + 16 * j + i, i, j), 32, 32)]


def pictures():
    window(); move2()
    for rel, w, h, colour, *size in PICTURES:
        img, (cw, ch) = Img(w, h), size or (w, h)
        for j in range(h // ch):
            for i in range(w // cw):
                c = colour(i, j) if callable(colour) else colour
                if c: img.rect(i * cw, j * ch, cw, ch, c)
        img.save(rel)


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
    pictures()
    for n in ('Theme1', 'Battle1', 'The_Launch_byComposer'):
        silence('Audio/BGM/' + n, True)
    for n in ('Victory1', 'Gameover1'):
        silence('Audio/ME/' + n, False)
    for n in ('Cursor1', 'Decision1', 'Cancel1', 'Buzzer1', 'Equip1', 'Save', 'Load', 'Battle1', 'Escape',
              'Attack3', 'Damage3', 'Collapse1', 'Recovery', 'Shop', 'Item3', 'Darkness8'):
        silence('Audio/SE/' + n, False)
    fonts(); mgcb()
