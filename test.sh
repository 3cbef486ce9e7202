#!/usr/bin/env bash
# Builds (installing what is missing), starts the SQL Server stand-in and runs every test under Mono
# and Xvfb. Ends non-zero when a test fails.
set -euo pipefail
cd "$(dirname "$0")"
bash build.sh
runner="$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
bash stubs/standin.sh start
trap 'bash stubs/standin.sh stop' EXIT
status=0
xvfb-run -a mono "$runner" \
    001_IconFinder/tests/IconFinder.Tests/bin/Debug/net48/IconFinder.Tests.dll \
    002_DortatiaIOManager/tests/Dortatia.IOManager.Tests/bin/Debug/net48/Dortatia.IOManager.Tests.dll | tee test-results.log || status=$?
awk '/Total: [0-9]+, Errors/ { gsub(",", ""); total += $3; errors += $5; failed += $7 } END { printf "tests: %d passed, %d failed\n", total - errors - failed, errors + failed }' test-results.log
exit $status
