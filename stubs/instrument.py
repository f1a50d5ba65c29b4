#!/usr/bin/env python3
"""Stand-in for the scanner itself: answers its SCPI commands, one line each, on standard input and
output (instrument.sh puts it behind a pseudo-terminal). Readings come from a file of
comma-separated readings in degrees C, one line per fetch in turn, else from a formula of time and
channel; they are given in the unit set. An open input reads above 2000."""
import argparse
import math
import sys
import time

THERMOCOUPLES = ["K", "J", "T", "E", "N", "S", "R", "B"]
VOLTAGE_RANGES = {"10mV": 10.0, "100mV": 100.0, "1V": 1.0, "10V": 10.0, "100V": 100.0}

parser = argparse.ArgumentParser(description=__doc__)
parser.add_argument("--channels", type=int, default=20, help="channel count (default 20)")
parser.add_argument("--channel-types", action="store_true", help="report a type per channel")
parser.add_argument("--readings", help="file of comma-separated readings in degrees C, one line per fetch")
args = parser.parse_args()

state = {"type": "K", "unit": "C", "fetches": 0}
channel_types = ["K"] * args.channels if args.channel_types else []
rows = []
if args.readings:
    with open(args.readings) as f:
        rows = [[float(v) for v in line.split(",")] for line in f if line.strip()]


def in_unit(celsius):
    if celsius > 2000:
        return celsius
    return {"C": celsius, "F": celsius * 9 / 5 + 32, "K": celsius + 273.15}[state["unit"]]


def reading(ch, now):
    if rows:
        row = rows[state["fetches"] % len(rows)]
        return in_unit(row[ch % len(row)])
    kind = channel_types[ch] if channel_types else state["type"]
    wave = math.sin(now / 20.0 + ch)
    if kind in VOLTAGE_RANGES:
        return VOLTAGE_RANGES[kind] * (0.5 + 0.4 * wave)
    return in_unit(25.0 + 2.0 * ch + 5.0 * wave)


def fetch():
    now = time.time()
    values = ",".join("%.4f" % reading(ch, now) for ch in range(args.channels))
    state["fetches"] += 1
    return values


def answer(line):
    command, _, value = line.strip().partition(" ")
    command = command.upper()
    if command == "*IDN?":
        return "Stand-in,SCANNER-%d,00000001,1.0" % args.channels
    if command == "CHANNEL:COUNT?":
        return str(args.channels)
    if command == "TCOUPLE:TYPE?":
        return state["type"]
    if command == "TCOUPLE:TYPE" and value in THERMOCOUPLES:
        state["type"] = value
        channel_types[:] = [value if t in THERMOCOUPLES else t for t in channel_types]
    if command == "UNIT:TEMPERATURE?":
        return state["unit"]
    if command == "UNIT:TEMPERATURE" and value in ("C", "F", "K"):
        state["unit"] = value
    if command == "CHANNEL:TYPE?":
        return ",".join(channel_types)
    if command == "CHANNEL:TYPE" and channel_types:
        number, _, kind = value.partition(",")
        if number.isdigit() and 1 <= int(number) <= args.channels and (kind in THERMOCOUPLES or kind in VOLTAGE_RANGES):
            channel_types[int(number) - 1] = kind
    if command == "FETCH?":
        return fetch()
    return None


for line in sys.stdin:
    reply = answer(line)
    if reply is not None:
        sys.stdout.write(reply + "\n")
        sys.stdout.flush()
