#!/bin/bash
# Builds and starts TagManager under Xvfb with the stand-ins from stubs/: the reader (two demo
# sessions) on COM7, the update server on 127.0.0.1:8000 and the NLIS (8081) and NAIT (8082)
# registries. All of it runs in its own network namespace (loopback only), so the WiFi discovery
# broadcast stays on this machine. The program runs from the reader stand-in's folder (the database
# goes to Data/ there) with a fresh HOME (settings) unless TM_HOME names one to keep; then the
# run folder's Data/ links to TM_HOME/Data, so the database is kept too.
# Ctrl-C (or closing the program) stops everything. Screenshot: see the line printed at start.
set -e
cd "$(dirname "$0")"
if [ -z "$TM_NETNS" ]; then exec unshare -n env TM_NETNS=1 bash "$0" "$@"; fi
ip link set lo up
root=$PWD
dotnet build TagManager.slnx -nologo -v q -clp:ErrorsOnly
run=$(mktemp -d /tmp/tagmanager-app.XXXXXX)
pids=()
trap 'kill ${pids[*]} 2>/dev/null; wait' EXIT
start() { "$@" >> "$run/stand-ins.log" 2>&1 & pids+=($!); }
wait_for() { for _ in $(seq 100); do [ -e "$1" ] && return; sleep 0.1; done; echo "no $1"; exit 1; }

n=90; while [ -e /tmp/.X11-unix/X$n ]; do n=$((n+1)); done
start Xvfb :$n -screen 0 1280x1024x24 -nolisten tcp; wait_for /tmp/.X11-unix/X$n
export DISPLAY=:$n

# Stand-ins
start python3 stubs/reader/reader_standin.py --dir "$run" --demo; wait_for "$run/reader.env"
start python3 -m http.server --bind 127.0.0.1 --directory stubs/update-server/www 8000
start python3 stubs/nlis/nlis_standin.py --port 8081
start python3 stubs/nait/nait_standin.py --port 8082

echo "TagManager on DISPLAY=:$n; stand-ins log: $run/stand-ins.log"
echo "Screenshot:  DISPLAY=:$n import -window root /tmp/shot.png"
echo "Live tag:    echo \"982 000123456789\" > $run/reader-control"
export HOME=${TM_HOME:-$run/home}; unset XDG_DATA_HOME XDG_CONFIG_HOME; mkdir -p "$HOME"
. "$run/reader.env"   # exports MONO_REGISTRY_PATH, MONO_CONFIG; cd to the stand-in's folder
if [ -n "$TM_HOME" ]; then mkdir -p "$TM_HOME/Data"; ln -s "$TM_HOME/Data" Data; fi
mono "$root/TagManager/bin/Debug/net48/TagManager.exe"
