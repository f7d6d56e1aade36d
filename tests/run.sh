#!/usr/bin/env bash
# Builds the solution, then runs the tests inside a network namespace of their own (as root): only `lo` is up
# and the host name is `localhost`, so FindCalneRex's scan sees 127.0.0.0/24 and nothing else.
# SSHCommand's test logs in to an SSH server (openssh-server) started on 127.0.0.1 in that namespace and
# stopped when the tests end; its account, calnerextest / calnerex-test-pw, is made by .ci/run.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build CalneRexTools.sln
exec unshare --net --uts bash -euo pipefail -c '
hostname localhost
ip link set lo up
mkdir -p /run/sshd
ssh-keygen -A
/usr/sbin/sshd -o ListenAddress=127.0.0.1 -o PasswordAuthentication=yes -o PidFile=/run/sshd-calnerex-tests.pid
trap "kill \$(cat /run/sshd-calnerex-tests.pid)" EXIT
dotnet test CalneRexTools.sln --no-build
'
