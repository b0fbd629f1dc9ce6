#!/usr/bin/env bash
# Builds the native stand-ins and every project, then runs the tests under Mono (and Xvfb).
set -e
cd "$(dirname "$0")"
make -s -C stubs
export LD_LIBRARY_PATH="$PWD/stubs/lib${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
dotnet build Security.sln
xvfb-run -a dotnet test Security.sln --no-build
