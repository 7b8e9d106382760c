#!/usr/bin/env bash
# Builds the program and its tests, starts MariaDB and the SQL Server stand-in with the schema and the sample
# data, runs the tests under Mono in a virtual X display, then stops the two servers.
set -eo pipefail
cd "$(dirname "$0")/.."
dotnet build tests/MideRa.Tests.csproj -nologo -v q
trap 'pkill -f SqlServer.dll; pkill -f /tmp/midera-mariadb/data' EXIT
bash stubs/SqlServer/start.sh src/MideRa/Database.sql tests/Cim.sql
lPackages=$(dotnet nuget locals global-packages -l | sed 's/^[^:]*: *//')
lRc=0
xvfb-run -a mono "$lPackages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/MideRa.Tests.dll \
  -parallel none -noshadow | tee /tmp/midera-tests.log || lRc=$?
grep -oE "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+" /tmp/midera-tests.log |
  awk -F'[:,] *' '{ print $2 - $4 - $6 - $8 " passed, " $4 + $6 " failed, " $8 " skipped" }' || true
exit $lRc
