#!/bin/sh
# Builds the solution and the serial-port shim, then runs the tests under Mono, with the shim loaded
# for the instrument stand-in. Needs an X display (DISPLAY; Xvfb will do). Ends with "N passed, N failed".
cd "$(dirname "$0")/.." || exit 1
mkdir -p stubs/bin
gcc -shared -fPIC -O2 -o stubs/bin/libmodemshim.so stubs/modemshim.c -ldl || exit 1
dotnet build RENRITIA.sln -nologo -v q -clp:ErrorsOnly || exit 1
out=$(mktemp)
LD_PRELOAD="$PWD/stubs/bin/libmodemshim.so" mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/bin/Debug/net48/RENRITIA.Tests.dll -parallel none > "$out" 2>&1
status=$?
cat "$out"
grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*, Skipped: [0-9]*' "$out" | tail -n 1 |
    awk -F'[:,] *' '{ print $2 - $4 - $6 - $8 " passed, " $4 + $6 " failed, " $8 " skipped" }'
rm -f "$out"
exit $status
