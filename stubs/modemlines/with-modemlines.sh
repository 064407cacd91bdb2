#!/usr/bin/env bash
# Runs the command it is given with the modem-lines stand-in (modemlines.c beside this script)
# preloaded, so that Mono's SerialPort can open a pseudo-terminal. Builds it with gcc when missing.
set -e
here=$(cd "$(dirname "$0")" && pwd)
lib="$here/bin/libmodemlines.so"
if [ ! -f "$lib" ]; then
  mkdir -p "$here/bin"
  gcc -shared -fPIC -O2 -o "$lib" "$here/modemlines.c" -ldl
fi
LD_PRELOAD="$lib${LD_PRELOAD:+:$LD_PRELOAD}" exec "$@"
