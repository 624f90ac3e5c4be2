#!/bin/sh
# Stand-in for msiexec.exe: Mono runs a CLI assembly found on PATH by its bare name from the
# current folder, so the name on PATH is this script, which runs the assembly in clr/.
exec mono "$(dirname "$0")/clr/msiexec.exe" "$@"
