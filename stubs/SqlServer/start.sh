#!/usr/bin/env bash
# Starts, in the background, MariaDB (its own data folder, socket and port 3307, made anew each time) and the
# SQL Server stand-in on 127.0.0.1:1433, which first runs the T-SQL files named.
# Usage: bash stubs/SqlServer/start.sh src/MideRa/Database.sql [more.sql ...]
set -e
lHere=$(cd "$(dirname "$0")" && pwd)
lDir=/tmp/midera-mariadb
pkill -f "$lDir/data" || true
pkill -f "SqlServer.dll" || true
while pgrep -f "$lDir/data|SqlServer.dll" >/dev/null; do sleep 0.2; done
rm -rf "$lDir" && mkdir -p "$lDir"
mariadb-install-db --no-defaults --user=root --datadir="$lDir/data" --auth-root-authentication-method=normal >"$lDir/install.log" 2>&1
mariadbd --no-defaults --user=root --datadir="$lDir/data" --socket="$lDir/mysqld.sock" --pid-file="$lDir/mysqld.pid" \
  --port=3307 --bind-address=127.0.0.1 --lower-case-table-names=1 \
  --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci >"$lDir/mariadb.log" 2>&1 &
for i in $(seq 100); do mariadb-admin --no-defaults --socket="$lDir/mysqld.sock" ping >/dev/null 2>&1 && break; sleep 0.3; done
dotnet build "$lHere" -c Release -v q -nologo >"$lDir/build.log" || { cat "$lDir/build.log"; exit 1; }
nohup dotnet "$lHere/bin/Release/net10.0/SqlServer.dll" "$@" >"$lDir/stand-in.log" 2>&1 &
lPid=$!
until (echo >/dev/tcp/127.0.0.1/1433) 2>/dev/null; do
  kill -0 $lPid 2>/dev/null || { cat "$lDir/stand-in.log"; exit 1; }
  sleep 0.3
done
echo "MariaDB on 127.0.0.1:3307 and the SQL Server stand-in on 127.0.0.1:1433 are running (logs in $lDir)."
