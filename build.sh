#!/usr/bin/env bash
# Builds every part (Parts.sln, into bin/) and runs every test assembly under tests/ with the xunit console
# runner under Mono with an Xvfb display. Installs what a new machine lacks. Ends with "N passed, N failed".
set -u
cd "$(dirname "$0")"

need=()
command -v mono >/dev/null || need+=(mono-complete)
command -v xvfb-run >/dev/null || need+=(xvfb xauth)
command -v apktool >/dev/null || need+=(apktool)
command -v jarsigner >/dev/null && command -v jar >/dev/null || need+=(default-jdk-headless)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null || exit 1
fi

dotnet build Parts.sln -nologo -clp:ErrorsOnly -p:WarningLevel=0 || { echo "build failed"; exit 1; }

# Java and apktool where the Android parser (030) looks for them.
bash 030_BelviVel/java-setup.sh >/dev/null || exit 1

# Servers some tests talk to, on 127.0.0.1 (installed from Debian when missing).
bash tests/038_DnFTPExportTarget.Tests/servers.sh || exit 1

# One X server for all the tests (Windows Forms windows).
displayfile=$(mktemp)
Xvfb -displayfd 3 -screen 0 1280x1024x24 -nolisten tcp 3>"$displayfile" >/dev/null 2>&1 &
xvfb=$!
trap 'kill $xvfb 2>/dev/null; rm -f "$displayfile"' EXIT
for i in $(seq 50); do [ -s "$displayfile" ] && break; sleep 0.1; done
export DISPLAY=":$(head -1 "$displayfile")"

runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
passed=0; failed=0
for dll in tests/*/bin/*.Tests.dll; do
  out=$(MONO_IOMAP=all timeout 900 mono "$runner" "$dll" -noshadow 2>&1)
  summary=$(echo "$out" | grep -E "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+" | tail -1)
  if [ -z "$summary" ]; then
    echo "$out" | tail -20; echo "$dll: no result"; failed=$((failed + 1)); continue
  fi
  read -r total errors fails skipped <<<"$(echo "$summary" | sed -E 's/.*Total: ([0-9]+), Errors: ([0-9]+), Failed: ([0-9]+), Skipped: ([0-9]+).*/\1 \2 \3 \4/')"
  [ $((errors + fails)) -gt 0 ] && echo "$out" | grep -E "\[FAIL\]|^\s+(Assert|System|PassHost)" | head -40
  echo "$summary"
  passed=$((passed + total - errors - fails - skipped)); failed=$((failed + errors + fails))
done
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
