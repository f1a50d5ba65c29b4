#!/bin/sh
# Builds the program, then starts the instrument stand-in and the program together; the stand-in
# stops when the program exits. The arguments go to the stand-in (stubs/instrument.py --help).
cd "$(dirname "$0")" || exit 1
mkdir -p stubs/bin
gcc -shared -fPIC -O2 -o stubs/bin/libmodemshim.so stubs/modemshim.c -ldl || exit 1
dotnet build src/RENRITIA.csproj -nologo -v q -clp:ErrorsOnly || exit 1
stubs/instrument.sh "$@" &
instrument=$!
PATH="$PWD/stubs:$PATH" LD_PRELOAD="$PWD/stubs/bin/libmodemshim.so" mono src/bin/Debug/net48/RENRITIA.exe
kill $instrument
