#!/usr/bin/env bash
# Starts the device stand-in, runs the example against the port it prints, then ends the stand-in.
# Usage: examples/run.sh [model: 6150E, 8020-30 or 3810A] [drops] [selection] [CSV path]
set -e
cd "$(dirname "$0")/.."
dotnet build -v q --nologo AddressableStrings.sln > /dev/null
coproc DEVICE { exec mono stubs/SensorStringDevice/bin/Debug/net48/SensorStringDevice.exe "${1:-6150E}" "${2:-3}"; }
trap 'kill $DEVICE_PID 2> /dev/null' EXIT
read -r port <&"${DEVICE[0]}"
stubs/modemlines/with-modemlines.sh mono examples/ReadString/bin/Debug/net48/ReadString.exe "$port" "${3:-ALL}" "${4:-${TMPDIR:-/tmp}/readings.csv}"
