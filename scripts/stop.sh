#!/usr/bin/env bash
# Stops what scripts/start.sh started: nginx, fastcgi-mono-server4 and MariaDB.
ROOT=$(cd "$(dirname "$0")/.." && pwd)
VAR=$ROOT/var
[ -f "$VAR/nginx/nginx.pid" ] && kill "$(cat "$VAR/nginx/nginx.pid")" 2> /dev/null
[ -f "$VAR/fastcgi.pid" ] && pkill -P "$(cat "$VAR/fastcgi.pid")" 2> /dev/null; kill "$(cat "$VAR/fastcgi.pid" 2> /dev/null)" 2> /dev/null
pkill -f "fastcgi-mono-server4.exe /applications=/:$ROOT/003_WebService" 2> /dev/null
[ -f "$VAR/mysqld.pid" ] && kill "$(cat "$VAR/mysqld.pid")" 2> /dev/null
for i in $(seq 30); do [ -f "$VAR/mysqld.pid" ] || break; sleep 1; done
rm -f "$VAR/fastcgi.pid"
exit 0
