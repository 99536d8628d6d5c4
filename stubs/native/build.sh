#!/usr/bin/env bash
# Builds every native stand-in (*.c beside this script) into lib<name>.so in OUTDIR, where the
# dllmaps of the .dll.config files beside the assemblies find them.
set -euo pipefail
out="${1:?usage: build.sh OUTDIR}"
mkdir -p "$out"
for src in "$(dirname "$0")"/*.c; do
    gcc -shared -fPIC -O2 -Wall -Wno-unused-variable -Wno-unused-parameter -o "$out/lib$(basename "$src" .c).so" "$src"
done
