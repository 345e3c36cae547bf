#!/usr/bin/env python3
"""Packs ToneColor.vert and ToneColor.frag (GLSL) into a MonoGame 3.8.1 effect file (MGFX version
10, OpenGL profile), the format Effect(GraphicsDevice, byte[]) reads.
Usage: pack_mgfx.py OUTPUT  (default: ToneColor.ogl.mgfxo beside this script)."""
import os, struct, sys, zlib

HERE = os.path.dirname(os.path.abspath(__file__))
SCALAR, VECTOR, MATRIX, OBJECT = 0, 1, 2, 3           # EffectParameterClass
SINGLE, TEXTURE2D = 3, 7                              # EffectParameterType
POSITION, COLOR, TEXCOORD = 0, 1, 2                   # VertexElementUsage

# name, class, type, rows, columns; index = place in this list
PARAMS = [('Projection', MATRIX, SINGLE, 4, 4), ('color_flash', VECTOR, SINGLE, 1, 4),
          ('tone', VECTOR, SINGLE, 1, 4), ('opacity', SCALAR, SINGLE, 1, 1), ('Texture', OBJECT, TEXTURE2D, 0, 0)]
# uniform array name, size in bytes, [(parameter index, byte offset)]
BUFFERS = [('vs_uniforms_vec4', 64, [(0, 0)]), ('ps_uniforms_vec4', 48, [(1, 0), (2, 16), (3, 32)])]


def s(text):  # BinaryWriter.Write(string): 7-bit encoded length, then UTF-8
    b, n, out = text.encode(), len(text.encode()), b''
    while n >= 0x80:
        out += bytes([n & 0x7F | 0x80]); n >>= 7
    return out + bytes([n]) + b


def i32(*v): return struct.pack('<%di' % len(v), *v)


def shader(vertex, path, samplers, cbuffers, attributes):
    code = open(path, 'rb').read()
    out = struct.pack('<?i', vertex, len(code)) + code + bytes([len(samplers)])
    for texture_slot, name, param in samplers:  # type Sampler2D, texture and sampler slot, no state
        out += bytes([0, texture_slot, texture_slot, 0]) + s(name) + bytes([param])
    out += bytes([len(cbuffers), *cbuffers, len(attributes)])
    for name, usage, index in attributes:
        out += s(name) + bytes([usage, index]) + struct.pack('<h', 0)
    return out


def effect():
    body = i32(len(BUFFERS))
    for name, size, params in BUFFERS:
        body += s(name) + struct.pack('<hi', size, len(params)) + b''.join(struct.pack('<iH', p, o) for p, o in params)
    body += i32(2)
    body += shader(False, os.path.join(HERE, 'ToneColor.frag'), [(0, 'ps_s0', 4)], [1], [])
    body += shader(True, os.path.join(HERE, 'ToneColor.vert'), [], [0],
                   [('vs_v0', POSITION, 0), ('vs_v1', COLOR, 0), ('vs_v2', TEXCOORD, 0)])
    body += i32(len(PARAMS))
    for name, cls, typ, rows, cols in PARAMS:  # no annotations, elements or struct members
        body += bytes([cls, typ]) + s(name) + s('') + i32(0) + bytes([rows, cols]) + i32(0, 0)
        body += struct.pack('<%df' % (rows * cols), *[0.0] * (rows * cols)) if typ == SINGLE else b''
    # one technique, no annotations, one pass: vertex shader 1, pixel shader 0, no state objects
    body += i32(1) + s('ToneColor') + i32(0) + i32(1) + s('P0') + i32(0) + i32(1, 0) + bytes([0, 0, 0])
    key = struct.unpack('<i', struct.pack('<I', zlib.crc32(body)))[0]  # the device caches effects by it
    return b'MGFX' + bytes([10, 0]) + i32(key) + body + b'MGFX'  # version 10, profile 0 (OpenGL)


if __name__ == '__main__':
    out = sys.argv[1] if len(sys.argv) > 1 else os.path.join(HERE, 'ToneColor.ogl.mgfxo')
    os.makedirs(os.path.dirname(os.path.abspath(out)), exist_ok=True)
    with open(out, 'wb') as f:
        f.write(effect())
