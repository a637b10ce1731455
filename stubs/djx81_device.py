#!/usr/bin/env python3
"""Stand-in for the DJX81 board (RX610) at the far end of the serial cable.

Usage: python3 stubs/djx81_device.py PORT [IMAGE]

Opens a pseudo-terminal, links its slave at PORT and serves until killed. It models the
board's 1 MB flash at FFF00000-FFFFFFFF, starting not erased (all 00).
Command mode: a CR-terminated line ending in AL~FLASHDR gets CT and switches to flash mode.
Flash mode: 1033-byte packets FF FE, two command letters, 1028 bytes, checksum (low byte of
the sum of bytes 2 to 1031). BE erases the listed blocks, PG programs 1 KB at an address,
ED ends flash mode and writes the flash to IMAGE when one is given.
"""
import os
import sys
import tty

FLASH_TOP = 0xFFF00000
PACKET_LEN = 1033


def read_exact(fd, n):
    data = b""
    while len(data) < n:
        data += os.read(fd, n - len(data))
    return data


def flash_packet(pkt, flash, image):
    """Answers one flash-mode packet: the reply, and whether the board stays in flash mode."""
    if sum(pkt[2:1032]) & 0xFF != pkt[1032]:
        return b"NG\r\n", True
    cmd, body = pkt[2:4], pkt[4:1032]
    if cmd == b"BE":
        for i in range(0, len(body), 4):
            adr = int.from_bytes(body[i:i + 4], "big")
            if adr == 0xFFFFFFFF:
                break
            size = 0x10000 if adr < 0xFFFF0000 else 0x2000
            flash[adr - FLASH_TOP:adr - FLASH_TOP + size] = b"\xFF" * size
        return b"BE\r\n", True
    if cmd == b"PG":
        ofs = int.from_bytes(body[0:4], "big") - FLASH_TOP
        if flash[ofs:ofs + 1024] != b"\xFF" * 1024:
            return b"NG\r\n", True
        flash[ofs:ofs + 1024] = body[4:1028]
        return b"PG\r\n", True
    if cmd == b"ED":
        if image:
            with open(image, "wb") as f:
                f.write(flash)
        return b"ED\r\n", False
    return b"NG\r\n", True


def main():
    port = sys.argv[1]
    image = sys.argv[2] if len(sys.argv) > 2 else None
    master, slave = os.openpty()
    tty.setraw(slave)
    if os.path.lexists(port):
        os.remove(port)
    os.symlink(os.ttyname(slave), port)
    flash = bytearray(0x100000)
    print("ready", flush=True)
    line, flash_mode = b"", False
    while True:
        if flash_mode:
            reply, flash_mode = flash_packet(read_exact(master, PACKET_LEN), flash, image)
            os.write(master, reply)
            continue
        line += os.read(master, 1)
        if line.endswith(b"\r"):
            if line.endswith(b"AL~FLASHDR\r"):
                os.write(master, b"CT\r\n")
                flash_mode = True
            line = b""


if __name__ == "__main__":
    main()
