#!/bin/sh
# Builds the Win32 stand-in (win32.c) into <out> (default stubs/bin) under the names Mono looks for.
set -e
here=$(cd "$(dirname "$0")" && pwd)
out=${1:-$here/bin}
mkdir -p "$out"
gcc -shared -fPIC -o "$out/libAdvapi32.so" "$here/win32.c"
for name in libadvapi32.so libKernel32.so; do ln -sf libAdvapi32.so "$out/$name"; done
