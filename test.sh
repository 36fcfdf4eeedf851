#!/bin/bash
# Builds everything and runs the tests under Mono (DISPLAY must name an X server, e.g. Xvfb).
set -e
cd "$(dirname "$0")"
dotnet build Galtetro.sln -nologo -v q
cd tests/Galtetro.Tests/bin/Debug
# The runner is copied beside the tests: Application.StartupPath (where the table editor loads
# its cursor pictures from) is the runner's folder.
cp "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/* .
runner=./xunit.console.exe
set +e
log=$(mktemp)
MONO_IOMAP=all mono "$runner" Galtetro.Tests.dll -noshadow | tee "$log"
rc=${PIPESTATUS[0]}
total=$(grep -oE 'Total: [0-9]+' "$log" | tail -1 | grep -oE '[0-9]+')
failed=$(grep -oE 'Failed: [0-9]+' "$log" | tail -1 | grep -oE '[0-9]+')
errors=$(grep -oE 'Errors: [0-9]+' "$log" | tail -1 | grep -oE '[0-9]+')
echo "$(( ${total:-0} - ${failed:-0} )) passed, $(( ${failed:-0} + ${errors:-0} )) failed"
exit $rc
