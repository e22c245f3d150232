#!/usr/bin/env bash
# Builds once, then runs each test in a process of its own: every test starts the app as a new
# process would (the app keeps process-wide state, as on a phone).
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build Velromex.sln
dll=tests/Velromex.Tests/bin/Debug/net10.0/Velromex.Tests.dll
passed=0; failed=0
for test in $(dotnet test "$dll" --list-tests | sed -n 's/^    //p'); do
  if dotnet test "$dll" --filter "FullyQualifiedName=$test" >"/tmp/velromex-test.log" 2>&1; then
    passed=$((passed + 1))
  else
    failed=$((failed + 1)); echo "FAILED: $test"; tail -20 /tmp/velromex-test.log
  fi
done
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
