#!/usr/bin/env bash
# Starts the site: builds what is not built, runs the SQL Server stand-in (stubs/SqlServer),
# fastcgi-mono-server4 and nginx on 127.0.0.1, prints the address, and stops them all when stopped.
# DATA_DIR (default ./data) holds the database and the servers' files; a new DATA_DIR starts from the seed data.
set -eu
cd "$(dirname "$0")"
ROOT=$PWD
SITE_PORT=${SITE_PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
SQL_PORT=$(grep -o '127\.0\.0\.1,[0-9]*' src/Web.config | cut -d, -f2)
DATA_DIR=$(mkdir -p "${DATA_DIR:-data}" && cd "${DATA_DIR:-data}" && pwd)
mkdir -p "$DATA_DIR/tmp"

[ -f src/bin/Site.dll ] && [ -z "$(find src -name '*.cs' -newer src/bin/Site.dll -not -path 'src/obj/*' | head -1)" ] \
  || dotnet build src/Site.csproj -nologo -v q >&2
[ -f stubs/SqlServer/bin/SqlServer.dll ] && [ -z "$(find stubs/SqlServer -name '*.cs' -newer stubs/SqlServer/bin/SqlServer.dll -not -path '*/obj/*' | head -1)" ] \
  || dotnet build stubs/SqlServer/SqlServer.csproj -nologo -v q -o stubs/SqlServer/bin >&2

pids=()
trap 'kill "${pids[@]}" 2>/dev/null; wait 2>/dev/null' EXIT
trap 'exit 0' INT TERM

dotnet stubs/SqlServer/bin/SqlServer.dll --port "$SQL_PORT" --db "$DATA_DIR/site.db" \
  --init src/App_Data/schema.sql --init src/App_Data/seed.sql > "$DATA_DIR/sqlserver.log" 2>&1 &
pids+=($!)
for i in $(seq 100); do (echo > /dev/tcp/127.0.0.1/$SQL_PORT) 2>/dev/null && break; sleep 0.2; done

fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:$FCGI_PORT > "$DATA_DIR/fastcgi.log" 2>&1 &
pids+=($!)

cat > "$DATA_DIR/nginx.conf" <<CONF
daemon off;
pid $DATA_DIR/nginx.pid;
error_log $DATA_DIR/nginx-error.log;
events {}
http {
  include /etc/nginx/mime.types;
  access_log off;
  client_max_body_size 20m;
  client_body_temp_path $DATA_DIR/tmp/body;
  fastcgi_temp_path $DATA_DIR/tmp/fastcgi;
  proxy_temp_path $DATA_DIR/tmp/proxy;
  uwsgi_temp_path $DATA_DIR/tmp/uwsgi;
  scgi_temp_path $DATA_DIR/tmp/scgi;
  server {
    listen 127.0.0.1:$SITE_PORT;
    root $ROOT/src;
    index default.aspx;
    location / {
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
    }
  }
}
CONF
nginx -c "$DATA_DIR/nginx.conf" &
pids+=($!)

echo "Site: http://127.0.0.1:$SITE_PORT/"
wait -n "${pids[@]}"
