#!/usr/bin/env bash
# Build-and-test command: installs what is missing, builds the solution, runs the tests under Mono.
# Last line: "N passed, F failed"; exits non-zero on any failure or error.
set -uo pipefail
cd "$(dirname "$0")"

need=()
command -v mono >/dev/null 2>&1 || need+=(mono-complete)
command -v xvfb-run >/dev/null 2>&1 || need+=(xvfb)
command -v gcc >/dev/null 2>&1 || need+=(gcc)
command -v python3 >/dev/null 2>&1 || need+=(python3)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null || {
    echo "could not install: ${need[*]}"; echo "0 passed, 1 failed"; exit 1; }
fi

export MONO_IOMAP=all
export DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1

if ! dotnet build MicroPhocus.sln -c Release -nologo -v q -clp:ErrorsOnly; then
  echo "build failed"; echo "0 passed, 1 failed"; exit 1
fi

# The tests' user settings (user.config, kept by Mono under ~/.local/share) start from the defaults.
find ~/.local/share -maxdepth 2 -type d -name 'MicroPhocus.Tests_*' -exec rm -rf {} + 2>/dev/null

runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe 2>/dev/null)
log=$(mktemp)
# The serial-port tests open the comms device stand-in's pseudo-terminal: Mono needs the pty shim.
# A test that hangs fails the run after 25 minutes instead of holding it.
timeout 1500 xvfb-run -a env LD_PRELOAD="$PWD/stubs/CommsDevice/bin/libptyshim.so" mono "$runner" tests/bin/Release/net48/MicroPhocus.Tests.dll -noshadow -parallel none 2>&1 | tee "$log"
line=$(grep -E 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' "$log" | tail -1)
if [ -z "$line" ]; then echo "no test summary"; echo "0 passed, 1 failed"; exit 1; fi
total=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$line")
errors=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$line")
failed=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$line")
skipped=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$line")
passed=$((total - failed - skipped))
echo "$passed passed, $((failed + errors)) failed"
[ "$failed" -eq 0 ] && [ "$errors" -eq 0 ] && [ "$total" -gt 0 ]
