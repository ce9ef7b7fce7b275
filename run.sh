#!/usr/bin/env bash
# Builds the site and serves it on http://127.0.0.1:8080/ until stopped.
set -e
cd "$(dirname "$0")"
site=$PWD/src/MvcApplication5
dotnet build "$site" -v q -nologo
sqlite3 "$site/App_Data/Database1.sqlite" < "$site/App_Data/schema.sql"
mkdir -p .run
trap 'kill $(jobs -p) 2>/dev/null' EXIT
trap exit INT TERM
fastcgi-mono-server4 /applications=/:"$site" /socket=tcp:127.0.0.1:9000 &
nginx -e stderr -p "$PWD/.run" -c "$PWD/nginx.conf" &
wait
