#!/usr/bin/env bash
# Installs what a fresh Debian machine lacks, builds every part in FF.slnx (gcc builds the C
# stand-in of the DD-services library) and runs the tests under Mono on a virtual display (Xvfb).
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v Xvfb >/dev/null || ! command -v xauth >/dev/null || ! command -v gcc >/dev/null; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete xvfb xauth gcc >/dev/null
fi
# A display of our own (the first free number from 90 on; -noreset: a server that resets when its
# last client leaves refuses the next test process meanwhile), started before the build so that it
# is up when the tests start.
n=90
while [ -e /tmp/.X$n-lock ] || [ -e /tmp/.X11-unix/X$n ]; do n=$((n + 1)); done
Xvfb :$n -screen 0 1280x1024x24 -nolisten tcp -noreset >/dev/null 2>&1 &
xvfb_pid=$!
trap 'kill $xvfb_pid 2>/dev/null || true' EXIT
dotnet build FF.slnx -nologo -v q
for _ in $(seq 300); do [ -e /tmp/.X11-unix/X$n ] && break; sleep 0.1; done
[ -e /tmp/.X11-unix/X$n ] || { echo "Xvfb did not start" >&2; exit 1; }
DISPLAY=:$n dotnet test FF.slnx --no-build -nologo
