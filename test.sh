#!/usr/bin/env bash
# Installs what is missing (Mono, gcc, pkg-config; NuGet packages), builds the host, the stand-in engine, the game,
# the Player and the tests, and runs the tests under stubs/host. Usage: ./test.sh [xunit.console options]
set -euo pipefail
cd "$(dirname "$0")"

if ! pkg-config --exists mono-2 2>/dev/null || ! command -v gcc >/dev/null || ! command -v mono >/dev/null; then
    SUDO=""; [ "$(id -u)" -ne 0 ] && SUDO="sudo"
    $SUDO apt-get update -q
    DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y -q mono-devel libmono-2.0-dev pkg-config gcc make
fi

make -s -C stubs/host
dotnet build tests/Tests.csproj -v q -nologo -clp:NoSummary
dotnet build Player/Player.csproj -v q -nologo -clp:NoSummary

RUNNER="$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
stubs/host/wiihost "$RUNNER" tests/bin/Debug/net48/Tests.dll -noappdomain -noshadow "$@"
