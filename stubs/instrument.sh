#!/bin/sh
# Stand-in for the scanner on a serial port: runs instrument.py behind a pseudo-terminal that socat
# links as $INSTRUMENT_PORT (default /dev/ttyUSB7; Mono lists /dev/ttyUSB* as serial ports). The
# arguments go to instrument.py. socat is started again whenever the program closes the port.
port=${INSTRUMENT_PORT:-/dev/ttyUSB7}
here=$(cd "$(dirname "$0")" && pwd)
trap 'kill $pid 2>/dev/null; rm -f "$port"; exit 0' INT TERM
command="python3 -u $here/instrument.py"
[ $# -gt 0 ] && command="$command $*"
while :; do
    socat PTY,link="$port",raw,echo=0 EXEC:"$command" &
    pid=$!
    wait $pid
    sleep 0.2
done
