#!/usr/bin/env bash
# Builds every part into out/ and runs all tests under Mono: ./build.sh
# ./build.sh build  builds only.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
# The stand-in for the native QuaneRiaAPI library, beside the assemblies that load it.
mkdir -p out
g++ -std=c++17 -O2 -Wall -shared -fPIC -pthread -Wl,-soname,libQuaneRiaAPI.so -o out/libQuaneRiaAPI.so stubs/QuaneRiaAPI/*.cpp
# Its feed adapter library, which ELRARIO loads by path (FeedAdapterPath).
g++ -std=c++17 -O2 -Wall -shared -fPIC -Wl,-rpath,'$ORIGIN' -o out/QuaneRiaFeedAdapters.dll \
  stubs/QuaneRiaAPI/FeedAdapters/FeedAdapters.cpp -Lout -lQuaneRiaAPI
for project in tests/*/*.csproj examples/*/*.csproj; do
  dotnet build "$project" -nologo -v q -clp:NoSummary
done
[ "${1:-test}" = build ] && exit 0

# The wizard's Generate Keys loads ELRARIO.dll from ELRARIO_HOME by a backslash path
# (MONO_IOMAP=all); from there ELRARIO.dll finds its packages and the native stand-in in out/.
export ELRARIO_HOME="$PWD/out" MONO_PATH="$PWD/out" LD_LIBRARY_PATH="$PWD/out"
runner=$(ls ~/.nuget/packages/xunit.runner.console/*/tools/net48/xunit.console.exe | tail -n 1)
run=(mono "$runner")
if [ -z "${DISPLAY:-}" ] && command -v xvfb-run >/dev/null; then run=(xvfb-run -a "${run[@]}"); fi
status=0
: > out/test.log
# One runner process per test assembly: Mono is unsteady with several AppDomains in one process.
for tests in out/*.Tests.dll; do
  "${run[@]}" "$tests" -noshadow -appdomains denied | tee -a out/test.log || {
    status=$?; echo "$tests: the runner exited with $status" | tee -a out/test.log; }
done
# The runner's summary as one plain line: N passed, N failed
awk '/Total: [0-9]+, Errors/ { gsub(",", ""); t += $3; e += $5; f += $7; s += $9 }
     /the runner exited/ { r++ }
     END { printf "tests: %d passed, %d failed, %d skipped%s\n", t - e - f - s, e + f, s,
           r ? ", " r " runner(s) failed" : "" }' out/test.log
exit $status
