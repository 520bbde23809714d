#!/usr/bin/env bash
# Builds Norvedex.sln and runs every test project under Mono; ends with "N passed, N failed".
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Norvedex.sln -nologo -v q -clp:ErrorsOnly || { echo "build failed"; echo "0 passed, 1 failed"; exit 1; }
packages=$(dotnet nuget locals global-packages -l | sed -E 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
passed=0; failed=0
for proj in $(grep -oE 'tests[\\/][^"]+\.csproj' Norvedex.sln | tr '\\' /); do
  name=$(basename "$proj" .csproj); dll="$(dirname "$proj")/bin/Debug/net48/$name.dll"
  out=$(mono "$runner" "$dll" -noshadow 2>&1); code=$?
  echo "$out" | grep -vE '^\s*$'
  line=$(echo "$out" | grep -E 'Total: [0-9]+' | tail -1)
  if [ -z "$line" ]; then failed=$((failed + 1)); continue; fi
  total=$(echo "$line" | sed -E 's/.*Total: ([0-9]+).*/\1/')
  bad=$(echo "$line" | sed -E 's/.*Errors: ([0-9]+), Failed: ([0-9]+).*/\1+\2/')
  skipped=$(echo "$line" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
  failed=$((failed + bad)); passed=$((passed + total - bad - skipped))
  [ $code -ne 0 ] && [ "$((bad))" -eq 0 ] && failed=$((failed + 1))
done
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
