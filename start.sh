#!/usr/bin/env bash
# Starts the game: the Player under stubs/host, fed by an input script (default: Player/startup.input).
# Usage: ./start.sh [input script] [--frames N]   (build first with ./test.sh)
set -euo pipefail
cd "$(dirname "$0")"
make -s -C stubs/host
dotnet build Player/Player.csproj -v q -nologo -clp:NoSummary
exec stubs/host/wiihost Player/bin/Debug/net48/Player.exe "${@:-Player/startup.input}"
