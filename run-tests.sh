#!/bin/bash
# Builds the solution and runs every test under Mono + Xvfb; prints "N passed, N failed".
set -e
cd "$(dirname "$0")"
dotnet build TagManager.slnx -nologo -v q -clp:ErrorsOnly
rm -f results.xml
status=0
xvfb-run -a -s "-screen 0 1280x1024x24" mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe \
  tests/TagManager.Tests/bin/Debug/net48/TagManager.Tests.dll -parallel none -noshadow -xml results.xml || status=$?
if [ -f results.xml ]; then
  python3 -c "
import xml.etree.ElementTree as E
a=[x for x in E.parse('results.xml').getroot().iter('assembly')]
p=sum(int(x.get('passed',0)) for x in a); f=sum(int(x.get('failed',0))+int(x.get('errors',0)) for x in a); s=sum(int(x.get('skipped',0)) for x in a)
print('%d passed, %d failed' % (p, f) + (', %d skipped' % s if s else ''))"
else
  echo "0 passed, 1 failed"; status=1
fi
exit $status
