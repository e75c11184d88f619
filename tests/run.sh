#!/usr/bin/env bash
# Builds everything and runs every test under Mono and Xvfb; prints "N passed, N failed".
set -eo pipefail
root="$(cd "$(dirname "$0")/.." && pwd)"
cd "$root"
dotnet build Firestreamer.slnx -nologo -v q -clp:ErrorsOnly
runner="$(dotnet msbuild tests/Tests.csproj -nologo -t:PrintRunnerPath | tail -1 | xargs)/tools/net48/xunit.console.exe"
log="$(mktemp)"
export FIRESTREAMER_DEVICE_DIR="$(mktemp -d)"
set +e
xvfb-run -a timeout -s KILL 300 mono "$runner" tests/bin/Debug/net48/Firestreamer.Tests.dll -parallel none "$@" 2>&1 | tee "$log"
rc=${PIPESTATUS[0]}
set -e
awk '/Tests  Total:/{gsub(",","");print $3-$5-$7-$9" passed, "$7+$5" failed, "$9" skipped"}' "$log"
rm -rf "$log" "$FIRESTREAMER_DEVICE_DIR"
exit $rc
