#!/usr/bin/env bash
# Builds Dtm and its tests, runs them under Xvfb with Mono, and ends with "N passed, N failed".
set -euo pipefail
cd "$(dirname "$0")/.."
export MONO_IOMAP=all
# No X input method under Xvfb: libX11's input-method code has crashed a GUI test there.
export MONO_WINFORMS_XIM_STYLE=disabled
dotnet build tests/Dtm.Tests.csproj -nologo -v q -clp:ErrorsOnly
runner="$(find "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48" -name xunit.console.exe | head -1)"
result="$(mktemp)"
status=0
# The tests' files go to a temporary folder of this run, and the platform's file dialogs keep their last
# folder under a home of this run: a dialog that opened a folder of thousands of files failed to draw
# its list (BadAlloc) under Xvfb.
scratch="$(mktemp -d)"
trap 'rm -rf "$scratch"' EXIT
mkdir "$scratch/home" "$scratch/tmp"
HOME="$scratch/home" TMPDIR="$scratch/tmp" xvfb-run -a -s "-screen 0 1280x1024x24" mono "$runner" tests/bin/Debug/net48/Dtm.Tests.dll -noappdomain -nologo -parallel none -xml "$result" || status=$?
python3 - "$result" <<'PY'
import sys, xml.etree.ElementTree as ET
a = ET.parse(sys.argv[1]).getroot().find('assembly')
print("%s passed, %s failed" % (a.get('passed'), int(a.get('failed')) + int(a.get('errors', 0))))
PY
exit $status
