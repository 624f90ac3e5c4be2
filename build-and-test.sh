#!/usr/bin/env bash
# Installs what a fresh Debian machine lacks, builds every part in FF.slnx and runs the tests
# under Mono on a virtual display.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null || ! command -v xauth >/dev/null; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete xvfb xauth >/dev/null
fi
export MONO_IOMAP=all
dotnet build FF.slnx -nologo -v q
xvfb-run -a -s "-screen 0 1280x1024x24" dotnet test FF.slnx --no-build -nologo
