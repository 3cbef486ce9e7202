#!/usr/bin/env bash
# Starts and stops the SQL Server stand-in on 127.0.0.1:14333 with fresh databases in stubs/data
# (DortatiaConfig with Schema.sql and the sample data, IconDb1 and IconDb2 with Schema.sql), and
# runs the program against it. Needs the build (bash build.sh).
#   bash stubs/standin.sh start
#   bash stubs/standin.sh stop
#   bash stubs/standin.sh run <icon folder>
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
data=$here/data
standin="dotnet $here/SqlServerStandIn/bin/Debug/net10.0/SqlServerStandIn.dll"
schema=$here/../001_IconFinder/db/Schema.sql

stop() {
    if [ -f "$data/standin.pid" ]; then
        kill "$(cat "$data/standin.pid")" 2>/dev/null || true
        rm -f "$data/standin.pid"
    fi
}

start() {
    stop
    rm -rf "$data"
    $standin load "$data" DortatiaConfig "$schema" "$here/sample/SampleData.sql"
    $standin load "$data" IconDb1 "$schema"
    $standin load "$data" IconDb2 "$schema"
    $standin serve 14333 "$data" > "$data/standin.log" 2>&1 &
    echo $! > "$data/standin.pid"
    for _ in $(seq 100); do
        grep -q Listening "$data/standin.log" && return 0
        sleep 0.2
    done
    cat "$data/standin.log" >&2
    exit 1
}

case "${1:-}" in
    start) start ;;
    stop) stop ;;
    run)
        [ $# -eq 2 ] || { echo "usage: bash stubs/standin.sh run <icon folder>" >&2; exit 2; }
        folder=$(realpath "$2")
        start
        trap stop EXIT
        # MAINDIR as the program reads it on a 64-bit process: the folder that holds DortatiaEvolution/Bin/DBSettings.xml
        csharp -e "var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"SOFTWARE\\Wow6432Node\\NZEvolution\"); key.SetValue(\"MAINDIR\", \"$here/sample\"); key.Close();"
        cd "$here/../001_IconFinder/src/FilesDetailsFinder/bin/Debug/net48"
        xvfb-run -a mono FilesDetailsFinder.exe "$folder"
        ;;
    *) echo "usage: bash stubs/standin.sh start | stop | run <icon folder>" >&2; exit 2 ;;
esac
