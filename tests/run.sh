#!/usr/bin/env bash
# Builds the solution, then runs the tests inside a network namespace of their own (as root): only `lo` is up
# and the host name is `localhost`, so FindCalneRex's scan sees 127.0.0.0/24 and nothing else.
# An SSH server for SSHCommand's test runs on 127.0.0.1 in that namespace while the tests run.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build CalneRexTools.sln
exec unshare --net --uts bash -euo pipefail -c '
hostname localhost
ip link set lo up
dotnet test CalneRexTools.sln --no-build
'
