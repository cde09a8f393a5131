#!/usr/bin/env bash
# Builds the solution's libraries, the stubs and the tests, starts mosquitto on 127.0.0.1:1883 when
# nothing listens there, runs the xunit tests under Mono and prints 'N passed, N failed' last.
# ARTIFACTS=/some/dir puts every bin/obj there (so that parallel builds don't share bin/ and obj/).
set -u
cd "$(dirname "$0")/.."
CONF=Release
if [ -n "${ARTIFACTS:-}" ]; then
  dotnet build tests/MIVOVEX.Tests/MIVOVEX.Tests.csproj -c $CONF --artifacts-path "$ARTIFACTS" -v q -nologo || exit 1
  OUT="$ARTIFACTS/bin/MIVOVEX.Tests/release"
else
  dotnet build tests/MIVOVEX.Tests/MIVOVEX.Tests.csproj -c $CONF -v q -nologo || exit 1
  OUT="tests/MIVOVEX.Tests/bin/$CONF/net48"
fi
if ! (exec 3<>/dev/tcp/127.0.0.1/1883) 2>/dev/null; then
  printf 'listener 1883 127.0.0.1\nallow_anonymous true\npersistence false\n' > /tmp/mivovex-mq.conf
  mosquitto -c /tmp/mivovex-mq.conf >/tmp/mivovex-mq.log 2>&1 &
  for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/1883) 2>/dev/null && break; sleep 0.1; done
fi
RUNNER=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
export MONO_IOMAP=all
rm -f "$OUT/results.xml"
( cd "$OUT" && mono "$RUNNER" MIVOVEX.Tests.dll -nocolor -parallel none -xml results.xml ${XUNIT_ARGS:-} )
RC=$?
python3 - "$OUT/results.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    r = ET.parse(sys.argv[1]).getroot()
except Exception:
    print('0 passed, 1 failed'); sys.exit(0)
p = f = s = 0
for a in r.iter('assembly'):
    p += int(a.get('passed', 0)); f += int(a.get('failed', 0)) + int(a.get('errors', 0)); s += int(a.get('skipped', 0))
print(f'{p} passed, {f} failed' + (f', {s} skipped' if s else ''))
PY
exit $RC
