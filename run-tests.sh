#!/bin/bash
# Builds the solution and runs every test under Mono + Xvfb against the stand-ins in stubs/,
# from the reader stand-in's folder (Mono opens COM7 as ./COM7; the database goes to Data/ there),
# with a fresh HOME (settings, Mono user registry); prints "N passed, N failed". Arguments go to
# xunit.console (e.g. -class TagManager.Tests.ReaderJobTests). After the build, the tests run in their
# own network namespace (loopback only), so the WiFi discovery broadcast stays on this machine.
set -e
cd "$(dirname "$0")"
root=$PWD
if [ -z "$TM_NETNS" ]; then
  dotnet build TagManager.slnx -nologo -v q -clp:ErrorsOnly
  exec unshare -n env TM_NETNS=1 bash "$0" "$@"
fi
ip link set lo up
runner=~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
run=$(mktemp -d /tmp/tagmanager-tests.XXXXXX)
pids=()
trap 'kill ${pids[*]} 2>/dev/null; wait; rm -rf "$run"' EXIT
wait_for() { for _ in $(seq 100); do [ -e "$1" ] && return; sleep 0.1; done; echo "no $1"; exit 1; }

# Stand-ins: start each in the background and wait until it is ready
python3 stubs/reader/reader_standin.py --dir "$run" --quiet & pids+=($!); wait_for "$run/reader.env"

. "$run/reader.env"   # exports MONO_REGISTRY_PATH, MONO_CONFIG; cd to the stand-in's folder
export HOME=$run/home XDG_DATA_HOME=$run/home/.local/share XDG_CONFIG_HOME=$run/home/.config
mkdir -p "$XDG_DATA_HOME" "$XDG_CONFIG_HOME"
rm -f "$root/results.xml"
timeout -k 10 1200 xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" "$root/tests/TagManager.Tests/bin/Debug/net48/TagManager.Tests.dll" \
  -parallel none -noshadow -verbose -xml "$root/results.xml" "$@" 2>&1 | tee "$run/xunit.log" | grep -v '\[STARTING\]\|\[FINISHED\]' || true
# Counts from results.xml; if the process died after the last test (a finalizer while the test
# domain unloads) and left none, from the runner's log.
python3 -c "
import os, re, sys, xml.etree.ElementTree as E
if os.path.exists(sys.argv[1]):
    a=list(E.parse(sys.argv[1]).getroot().iter('assembly'))
    p,f=(sum(int(x.get(k,0)) for x in a for k in ks) for ks in (['passed'],['failed','errors']))
else:
    log=open(sys.argv[2],errors='replace').read()
    f=len(re.findall(r'\[FAIL\]',log)); p=len(re.findall(r'\[FINISHED\]',log))-f
    if 'Finished:' not in log: f+=1
print('%d passed, %d failed' % (p, f))
sys.exit(1 if f or not p else 0)" "$root/results.xml" "$run/xunit.log"
