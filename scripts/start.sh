#!/usr/bin/env bash
# Starts the example site: builds, copies the library into example/bin, starts the private MariaDB,
# fastcgi-mono-server4 on 127.0.0.1:9000 and nginx on 127.0.0.1:8080.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
run=$root/.run/web
mkdir -p "$run" "$root/example/bin"
dotnet build "$root/TallaVel.csproj" >"$run/build.log"
cp "$root"/bin/Debug/net48/*.dll "$root/example/bin/"
TALLAVEL_DB=$("$root/scripts/db.sh")
export TALLAVEL_DB
for p in fastcgi nginx; do
  [ -f "$run/$p.pid" ] && kill "$(cat "$run/$p.pid")" 2>/dev/null || true
done
sleep 1
fastcgi-mono-server4 /applications=/:"$root/example/" /socket=tcp:127.0.0.1:9000 >"$run/fastcgi.log" 2>&1 &
echo $! >"$run/fastcgi.pid"
cat >"$run/nginx.conf" <<CONF
daemon on;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
  access_log $run/access.log;
  client_body_temp_path $run/body;
  fastcgi_temp_path $run/fastcgi_temp;
  proxy_temp_path $run/proxy;
  uwsgi_temp_path $run/uwsgi;
  scgi_temp_path $run/scgi;
  include /etc/nginx/mime.types;
  server {
    listen 127.0.0.1:8080;
    charset utf-8;
    root $root/example;
    index Default.aspx;
    location / {
      fastcgi_pass 127.0.0.1:9000;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
nginx -c "$run/nginx.conf" -p "$run"
echo "http://127.0.0.1:8080/"
