#!/usr/bin/env bash
# Runs COMMAND from the repository's root against the SQL Server stand-in (stubs/TdsServer), with
# dbserver.example mapped to 127.0.0.1 in a private mount namespace; exits with COMMAND's status.
cd "$(dirname "$0")/.." || exit 1
dotnet build stubs/TdsServer -o stubs/TdsServer/bin/run >/dev/null || { echo "stand-in did not build" >&2; exit 1; }
dotnet stubs/TdsServer/bin/run/TdsServer.dll &
pid=$!
for i in $(seq 100); do
    (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null && break
    sleep 0.2
done
hosts=$(mktemp)
{ cat /etc/hosts; echo "127.0.0.1 dbserver.example"; } > "$hosts"
unshare -m sh -c 'mount --bind "$0" /etc/hosts && exec "$@"' "$hosts" "$@"
status=$?
kill "$pid"
rm -f "$hosts"
exit $status
