#!/usr/bin/env python3
"""Stand-in for a smart card in a vpcd virtual reader (vsmartcard-vpcd under pcscd).

Connects to vpcd's local socket (reader 0: 127.0.0.1:35963; the port is the first argument)
and acts as a card that holds no application: it answers power and reset controls, gives
its ATR, and answers each APDU with the status word such a card gives (6A82 for SELECT,
6986 for READ BINARY, 6700 for a short command, 6D00 otherwise). While it runs the card is
in the reader; when it ends the card is removed. Standard library only.
"""
import socket
import struct
import sys
import time

ATR = bytes([0x3B, 0x80, 0x80, 0x01, 0x01])  # T=1, no historical bytes


def answer(apdu):
    if len(apdu) < 4:
        return bytes([0x67, 0x00])
    ins = apdu[1]
    if ins == 0xA4:
        return bytes([0x6A, 0x82])
    if ins == 0xB0:
        return bytes([0x69, 0x86])
    return bytes([0x6D, 0x00])


def read(sock, n):
    data = b''
    while len(data) < n:
        chunk = sock.recv(n - len(data))
        if not chunk:
            raise EOFError
        data += chunk
    return data


def main():
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 35963
    deadline = time.time() + 10
    while True:
        try:
            sock = socket.create_connection(('127.0.0.1', port))
            break
        except OSError:
            if time.time() > deadline:
                raise
            time.sleep(0.2)
    print('card inserted', flush=True)
    try:
        while True:
            (size,) = struct.unpack('>H', read(sock, 2))
            msg = read(sock, size)
            if size == 1:
                if msg[0] == 4:  # send the ATR
                    sock.sendall(struct.pack('>H', len(ATR)) + ATR)
                continue  # 0 power off, 1 power on, 2 reset: nothing to answer
            reply = answer(msg)
            sock.sendall(struct.pack('>H', len(reply)) + reply)
    except (EOFError, KeyboardInterrupt):
        pass
    finally:
        sock.close()


if __name__ == '__main__':
    main()
