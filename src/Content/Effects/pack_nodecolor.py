#!/usr/bin/env python3
"""Packs NodeColor.vert and NodeColor.frag into NodeColor.xnb, an MGFX effect (version 10,
OpenGL profile) as MonoGame 3.8.1.303's DesktopGL EffectReader and Shader reader take it.
Parameters: nodeTexture, colorRegionTexture (Texture2D), PlayerColor (Vector4), World, View,
Projection (Matrix); one technique with one pass."""
import os, struct, zlib

HERE = os.path.dirname(os.path.abspath(__file__))


def i32(v):
    return struct.pack('<i', v)


def s(text):
    data = text.encode('utf-8')
    n, out = len(data), b''
    while n >= 0x80:
        out += bytes([n & 0x7f | 0x80])
        n >>= 7
    return out + bytes([n]) + data


def param(cls, kind, name, rows, cols, data=()):
    # class, type, name, semantic, annotations, rows, columns, elements, struct members, values
    return (bytes([cls, kind]) + s(name) + s('') + i32(0) + bytes([rows, cols]) + i32(0) + i32(0)
            + b''.join(struct.pack('<f', v) for v in data))


def shader(vertex, code, samplers, cbuffers, attributes):
    out = bytes([vertex]) + i32(len(code)) + code + bytes([len(samplers)])
    for slot, name, index in samplers:
        # Sampler2D, texture slot, sampler slot, no sampler state, uniform name, parameter
        out += bytes([0, slot, slot, 0]) + s(name) + bytes([index])
    out += bytes([len(cbuffers)] + cbuffers) + bytes([len(attributes)])
    for name, usage, location in attributes:
        out += s(name) + bytes([usage, 0]) + struct.pack('<h', location)
    return out


def read(name):
    with open(os.path.join(HERE, name), 'rb') as f:
        return f.read()


identity = [1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1]
NODE_TEXTURE, COLOR_REGION, PLAYER_COLOR, WORLD, VIEW, PROJECTION = range(6)

body = i32(2)  # constant buffers: name, size, (parameter, offset) pairs
body += s('vs_uniforms_vec4') + struct.pack('<h', 192) + i32(3)
body += b''.join(i32(p) + struct.pack('<H', o) for p, o in ((WORLD, 0), (VIEW, 64), (PROJECTION, 128)))
body += s('ps_uniforms_vec4') + struct.pack('<h', 16) + i32(1) + i32(PLAYER_COLOR) + struct.pack('<H', 0)
body += i32(2)
# Vertex attributes: Position 0, Normal 3, TextureCoordinate 2 (VertexElementUsage).
body += shader(1, read('NodeColor.vert'), [], [0], [('vs_v0', 0, 0), ('vs_v1', 3, 1), ('vs_v2', 2, 2)])
body += shader(0, read('NodeColor.frag'), [(0, 'ps_s0', NODE_TEXTURE), (1, 'ps_s1', COLOR_REGION)], [1], [])
body += i32(6)
body += param(3, 7, 'nodeTexture', 0, 0) + param(3, 7, 'colorRegionTexture', 0, 0)
body += param(1, 3, 'PlayerColor', 1, 4, [1, 1, 1, 1])
body += b''.join(param(2, 3, name, 4, 4, identity) for name in ('World', 'View', 'Projection'))
# One technique with one pass: vertex shader 0, pixel shader 1, no blend/depth/rasterizer state.
body += i32(1) + s('NodeColor') + i32(0) + i32(1) + s('P0') + i32(0) + i32(0) + i32(1) + bytes([0, 0, 0])

key = zlib.crc32(body) - (1 << 31)
mgfx = b'MGFX' + bytes([10, 0]) + i32(key) + body + b'MGFX'

# XNB container: DesktopGL, version 5, HiDef, uncompressed; one type reader, no shared resources.
content = s('Microsoft.Xna.Framework.Content.EffectReader') + i32(0) + bytes([0, 1]) + i32(len(mgfx)) + mgfx
xnb = b'XNBd' + bytes([5, 1]) + i32(10 + 1 + len(content)) + bytes([1]) + content
with open(os.path.join(HERE, 'NodeColor.xnb'), 'wb') as f:
    f.write(xnb)
