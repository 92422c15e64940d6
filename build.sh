#!/usr/bin/env bash
# Builds every part into out/ and runs all tests under Mono: ./build.sh
# ./build.sh build  builds only.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
for project in tests/*/*.csproj; do
  dotnet build "$project" -nologo -v q -clp:NoSummary
done
[ "${1:-test}" = build ] && exit 0

runner=$(ls ~/.nuget/packages/xunit.runner.console/*/tools/net48/xunit.console.exe | tail -n 1)
run=(mono "$runner")
if [ -z "${DISPLAY:-}" ] && command -v xvfb-run >/dev/null; then run=(xvfb-run -a "${run[@]}"); fi
status=0
"${run[@]}" out/*.Tests.dll -noshadow | tee out/test.log || status=$?
# The runner's summary as one plain line: N passed, N failed
awk '/Total: [0-9]+, Errors/ { gsub(",", ""); t += $3; e += $5; f += $7; s += $9 }
     END { printf "tests: %d passed, %d failed, %d skipped\n", t - e - f - s, e + f, s }' out/test.log
exit $status
