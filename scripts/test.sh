#!/usr/bin/env bash
# Builds everything, starts the service on a fresh database (as scripts/start.sh does),
# runs the NUnit tests of tests/BackEnd.Tests against it, stops what it started and
# prints the closing line "N passed, N failed".
ROOT=$(cd "$(dirname "$0")/.." && pwd)
cd "$ROOT"
dotnet build BackEnd.slnx -nologo -v q || exit 1
dotnet build tests/BackEnd.Tests/BackEnd.Tests.csproj -nologo -v q || exit 1

bash scripts/stop.sh
FRESH=1 bash scripts/start.sh || { bash scripts/stop.sh; exit 1; }

CONSOLE=$(ls ~/.nuget/packages/nunit.consolerunner/3.16.3/tools/nunit3-console.exe)
mono "$CONSOLE" tests/BackEnd.Tests/bin/Debug/net48/BackEnd.Tests.dll --noheader --inprocess \
  --result="$ROOT/var/TestResult.xml" --work="$ROOT/var"
bash scripts/stop.sh

python3 - "$ROOT/var/TestResult.xml" <<'PY'
import sys, xml.etree.ElementTree as ET
run = ET.parse(sys.argv[1]).getroot()
passed, failed = int(run.get("passed")), int(run.get("failed"))
print("%d passed, %d failed" % (passed, failed))
sys.exit(0 if failed == 0 and passed > 0 else 1)
PY
