#!/usr/bin/env bash
# Starts the core stand-in and the named programs (all built ones without a name) on 127.0.0.1 and
# prints each URL; Ctrl-C stops them. Programs: the folders of out/ (built by ./test.sh or dotnet build).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
[ -d out ] || dotnet build Norvedex.sln -nologo -v q -clp:ErrorsOnly
programs=("$@")
[ ${#programs[@]} -gt 0 ] || programs=($(ls out | grep -v '^logs$'))
mkdir -p out/logs
pids=()
# The web host goes first, so that its programs reach the core stand-in while they stop.
trap 'kill ${pids[1]} 2>/dev/null; wait ${pids[1]} 2>/dev/null; kill ${pids[0]} 2>/dev/null' EXIT INT TERM
wait_port() { for _ in $(seq 100); do (echo >/dev/tcp/127.0.0.1/$1) 2>/dev/null && return; sleep 0.1; done; }
core=stubs/CoreServer/bin/Debug/net48/CoreServer.exe
mono "$core" --port 8700 > out/logs/core.log 2>&1 & pids+=($!)
wait_port 8700; echo "core stand-in: http://127.0.0.1:8700"
apps=()
for p in "${programs[@]}"; do
  [ -d "out/$p" ] || { echo "unknown program $p (not in out/)" >&2; exit 1; }
  apps+=("/$p=out/$p")
done
mono stubs/WebHost/bin/Debug/net48/WebHost.exe --port 8800 "${apps[@]}" > >(tee out/logs/webhost.log) 2>&1 & pids+=($!)
wait
