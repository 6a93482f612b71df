#!/usr/bin/env bash
# Builds the site and serves it on http://127.0.0.1/ : the SQL Server stand-in, then
# fastcgi-mono-server4 (MONO_IOMAP=all) behind nginx. Runs until stopped (Ctrl+C).
# The tests start the same stack on other ports and folders through the variables below.
set -e
root=$(cd "$(dirname "$0")" && pwd)
PORT=${PORT:-80}
DB_PORT=${DB_PORT:-1433}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
SITE=${SITE:-$root/src}
RUN=${RUN:-$root/run}
[ "${BUILD:-1}" = 1 ] && dotnet build "$root/SelnoVex.sln"
mkdir -p "$RUN"
trap 'kill $(jobs -p) 2>/dev/null' EXIT
dotnet "$root/stubs/SqlServer/bin/SqlServer.dll" "$DB_PORT" "$RUN/selnovex.db" "$root/db/schema.sql" > "$RUN/sqlserver.log" 2>&1 &
until grep -q ready "$RUN/sqlserver.log"; do sleep 0.2; kill -0 $! || { cat "$RUN/sqlserver.log"; exit 1; }; done
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:$FASTCGI_PORT > "$RUN/fastcgi.log" 2>&1 &
sed "s|@RUN@|$RUN|g; s|@PORT@|$PORT|; s|@SITE@|$SITE|; s|@FASTCGI@|$FASTCGI_PORT|" "$root/host/nginx.conf" > "$RUN/nginx.conf"
echo "serving $SITE on http://127.0.0.1:$PORT/"
nginx -c "$RUN/nginx.conf"
