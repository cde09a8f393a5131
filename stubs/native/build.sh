#!/usr/bin/env bash
# Builds the native stand-ins (Linux, gcc) into the folder given (the one the .NET assemblies run
# from): gjppri/Cprint.dll (the print manager) and libkernel32.so (SysDllInvoke's kernel32 calls).
set -e
OUT="${1:?usage: build.sh OUTPUT_DIR}"
SRC="$(cd "$(dirname "$0")" && pwd)"
mkdir -p "$OUT/gjppri"
gcc -shared -fPIC -O2 -o "$OUT/gjppri/Cprint.dll" "$SRC/cprint.c" -ldl
gcc -shared -fPIC -O2 -o "$OUT/libkernel32.so" "$SRC/kernel32.c" -ldl
