#!/usr/bin/env python3
"""Writes the placeholder sources that Content.mgcb builds: single-colour opaque PNGs,
silent WAVs and box models (OBJ). Run from anywhere; files go beside this script."""
import os, struct, zlib

ROOT = os.path.dirname(os.path.abspath(__file__))
W = (255, 255, 255)

# name: (width, height, colour). White ones are tinted by the code that draws them.
TEXTURES = {
    'WhitePixel': (1, 1, W),
    'MenuButton': (300, 50, (60, 60, 70)), 'MenuButtonHovered': (300, 50, (100, 100, 120)),
    'PauseButton': (32, 32, (90, 90, 90)), 'PauseButtonHovered': (32, 32, (140, 140, 140)),
    'buttons/ScanButton': (32, 32, (0, 110, 190)), 'buttons/ScanButtonHovered': (32, 32, (60, 160, 240)),
    'buttons/ZDEButton': (32, 32, (170, 0, 0)), 'buttons/ZDEButtonHovered': (32, 32, (230, 60, 60)),
    'buttons/VirusBoosterButton': (32, 32, (190, 110, 0)),
    'buttons/VirusBoosterButtonHovered': (32, 32, (240, 160, 40)),
    'Scan': (256, 256, (0, 110, 190)), 'ZeroDayExploit': (256, 256, (170, 0, 0)),
    'VirusBooster': (256, 256, (190, 110, 0)),
    'StatusBar': (1024, 64, (35, 35, 40)), 'ProgressBar': (128, 32, W),
    'Balken': (100, 20, (80, 80, 80)), 'Slider': (15, 20, (200, 200, 200)),
    'CheckboxChecked': (20, 20, (0, 170, 0)), 'CheckboxUnchecked': (20, 20, (70, 70, 70)),
    'ToolTipCornerLeft': (4, 4, W), 'ToolTipCornerRight': (4, 4, W),
    'ToolTipLineTop': (4, 4, W), 'ToolTipLineLeft': (4, 4, W),
    'GameBackground': (1024, 768, (15, 15, 25)), 'LoadingScreen': (1024, 768, (25, 25, 35)),
    'Logo2': (500, 450, (24, 24, 40)), 'anonymous': (64, 64, (90, 90, 90)),
    'NodeSelection': (64, 64, W),
    'destkopicon': (32, 32, W), 'laptopicon': (32, 32, W),
    'servericon': (32, 32, W), 'smartphoneicon': (32, 32, W),
    'Virus': (32, 32, W), 'Virus_win': (32, 32, W), 'Virus_apple': (32, 32, W),
    # A strip of 25 frames (Virus.Die makes a 25-frame Sprite), 32x32 each.
    'VirusExplosion': (25 * 32, 32, (255, 140, 0)),
}
for node in ('Desktop', 'Laptop', 'Server', 'Smartphone'):
    for os_name in ('Apple', 'Linux', 'Windows'):
        TEXTURES['ModelTextures/' + node + os_name] = (64, 64, (150, 150, 150))
    # Fully marked: the whole node shows its owner's colour.
    TEXTURES['ModelTextures/' + node + 'ColorRegion'] = (64, 64, W)

SOUNDS = ['DesktopSound', 'ErrorSound', 'Explosion', 'LaptopSound', 'LostSound', 'ScanSound',
          'ServerSound', 'SmartphoneSound', 'VirusBoosterSound', 'WarningSound',
          'WinningSoundFirework', 'WinningSoundTada', 'WriteTextSound', 'ZeroDayExploitSound',
          'electricity'] + ['Campaign/Campaign' + n for n in (
              '1Anonymous1', '2Intro1', '2Intro3', '2Intro4', '2Intro5', '2Outro1',
              '3Intro1', '3Intro2', '3Outro1')]
SONGS = ['MainMenu', 'Titel3', 'Titel4']

# Box half-extents in model units; Node.LoadContent scales desktops by 3 and the others by 4,
# giving boxes about 20 units across, the size of Node.HitTest's 15-unit radius. Nodes stand
# on the ground (y from 0); viruses are 2-unit cubes centred on their position.
MODELS = {
    'desktop': ((10 / 3, 2, 10 / 3), False), 'laptop': ((2.5, 0.75, 2.5), False),
    'server': ((3, 2.5, 1.5), False), 'smartphone': ((1.25, 0.4, 1), False),
    'virus_win': ((1, 1, 1), True), 'virus_linux': ((1, 1, 1), True),
    'virus_apple': ((1, 1, 1), True),
}


def out(rel):
    path = os.path.join(ROOT, rel)
    os.makedirs(os.path.dirname(path), exist_ok=True)
    return path


def png(path, w, h, rgb):
    def chunk(kind, data):
        return struct.pack('>I', len(data)) + kind + data + struct.pack('>I', zlib.crc32(kind + data))
    raw = (b'\0' + bytes(rgb) * w) * h
    with open(path, 'wb') as f:
        f.write(b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', w, h, 8, 2, 0, 0, 0))
                + chunk(b'IDAT', zlib.compress(raw, 9)) + chunk(b'IEND', b''))


def wav(path, seconds, rate=22050, channels=1):
    data = b'\0\0' * int(rate * seconds) * channels
    with open(path, 'wb') as f:
        f.write(b'RIFF' + struct.pack('<I', 36 + len(data)) + b'WAVEfmt '
                + struct.pack('<IHHIIHH', 16, 1, channels, rate, rate * 2 * channels, 2 * channels, 16)
                + b'data' + struct.pack('<I', len(data)) + data)


def obj(path, half, centred):
    hx, hy, hz = half
    y0, y1 = (-hy, hy) if centred else (0, 2 * hy)
    lines = ['# box placeholder']
    faces = []
    # One face per axis direction: normal, then four corners counter-clockwise seen from outside.
    sides = [((1, 0, 0), [(1, 0, 1), (1, 0, 0), (1, 1, 0), (1, 1, 1)]),
             ((-1, 0, 0), [(0, 0, 0), (0, 0, 1), (0, 1, 1), (0, 1, 0)]),
             ((0, 1, 0), [(0, 1, 1), (1, 1, 1), (1, 1, 0), (0, 1, 0)]),
             ((0, -1, 0), [(0, 0, 0), (1, 0, 0), (1, 0, 1), (0, 0, 1)]),
             ((0, 0, 1), [(0, 0, 1), (1, 0, 1), (1, 1, 1), (0, 1, 1)]),
             ((0, 0, -1), [(1, 0, 0), (0, 0, 0), (0, 1, 0), (1, 1, 0)])]
    lines += ['vt 0 0', 'vt 1 0', 'vt 1 1', 'vt 0 1']
    for i, (n, corners) in enumerate(sides):
        lines.append('vn %d %d %d' % n)
        for c in corners:
            lines.append('v %g %g %g' % ((-hx, hx)[c[0]], (y0, y1)[c[1]], (-hz, hz)[c[2]]))
        faces.append('f ' + ' '.join('%d/%d/%d' % (4 * i + k + 1, k + 1, i + 1) for k in range(4)))
    with open(path, 'w') as f:
        f.write('\n'.join(lines + faces) + '\n')


for name, (w, h, rgb) in TEXTURES.items():
    png(out('Textures/' + name + '.png'), w, h, rgb)
for name in SOUNDS:
    wav(out('SoundEffects/' + name + '.wav'), 0.1)
for name in SONGS:
    # 44.1 kHz stereo: the builder's Vorbis encoder rejects its default bitrate for 22 kHz mono.
    wav(out('Soundtrack/' + name + '.wav'), 2.0, 44100, 2)
for name, (half, centred) in MODELS.items():
    obj(out('Models/' + name + '.obj'), half, centred)
