#!/usr/bin/env bash
# Builds PatchInstaller, its stand-ins and its tests, and runs the tests under Mono with xunit's
# console runner.
set -euo pipefail
cd "$(dirname "$0")"
source stubs/env.sh
# The tests that run inside the runner use a registry of their own; each installer run gets another.
export MONO_REGISTRY_PATH=$(mktemp -d)
dotnet build tests/PatchInstaller.Tests -c Release --nologo -v q
packages=${NUGET_PACKAGES:-$HOME/.nuget/packages}
log=$(mktemp)
status=0
mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
  tests/PatchInstaller.Tests/bin/Release/net48/PatchInstaller.Tests.dll "$@" | tee "$log" || status=$?
# The summary again as the plain closing line: N passed, N failed.
sed -n 's/.*Total: \([0-9]*\), Errors: \([0-9]*\), Failed: \([0-9]*\), Skipped: \([0-9]*\).*/\1 \2 \3 \4/p' "$log" |
  while read -r total errors failed skipped; do
    echo "$((total - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"
  done
rm -f "$log"
exit "$status"
