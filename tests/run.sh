#!/usr/bin/env bash
# Builds everything and runs every test under Mono and Xvfb; prints "N passed, N failed".
set -eo pipefail
root="$(cd "$(dirname "$0")/.." && pwd)"
cd "$root"
dotnet build Firestreamer.slnx -nologo -v q -clp:ErrorsOnly
runner="$(dotnet msbuild tests/Tests.csproj -nologo -t:PrintRunnerPath | tail -1 | xargs)/tools/net48/xunit.console.exe"
log="$(mktemp)"
export FIRESTREAMER_DEVICE_DIR="$(mktemp -d)"
# Mono's X input method is not safe with the device notification window's second message loop.
export MONO_WINFORMS_XIM_STYLE=disabled
set +e
for try in 1 2; do
	xvfb-run -a timeout -s KILL 300 mono "$runner" tests/bin/Debug/net48/Firestreamer.Tests.dll -parallel none "$@" 2>&1 | tee "$log"
	rc=${PIPESTATUS[0]}
	# Mono's X11 driver lets the notification window's message loop handle events of other threads' windows; a run
	# that Mono ended or stopped there, with no test failed, is run once more.
	if [ $rc = 0 ] || grep -q '\[FAIL\]' "$log"; then break; fi
	echo "Mono stopped the run (exit code $rc) with no test failed; running it again."
done
set -e
awk '/Tests  Total:/{gsub(",","");print $3-$5-$7-$9" passed, "$7+$5" failed, "$9" skipped"}' "$log"
rm -rf "$log" "$FIRESTREAMER_DEVICE_DIR"
exit $rc
