#!/usr/bin/env bash
# Installs the Debian packages that the build, the program and the tests need (NuGet packages come
# with the restore) and builds the whole solution.
set -euo pipefail
cd "$(dirname "$0")"
packages="mono-devel mono-csharp-shell xvfb xauth"
if ! dpkg -s $packages >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $packages
fi
dotnet build IconFinder.slnx
