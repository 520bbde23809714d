#!/usr/bin/env bash
# Installs what the machine lacks (as root): Mono, to run the programs and tests, and a Redis server.
set -euo pipefail
need=()
command -v mono >/dev/null 2>&1 || need+=(mono-complete)
command -v redis-server >/dev/null 2>&1 || need+=(redis-server)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y --no-install-recommends "${need[@]}"
fi
command -v dotnet >/dev/null 2>&1 || { echo "the dotnet SDK is needed on PATH" >&2; exit 1; }
