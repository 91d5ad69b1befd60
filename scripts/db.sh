#!/usr/bin/env bash
# Starts the project's private MariaDB (own data folder .run/db, 127.0.0.1, a free port) unless it runs,
# creates the database tallavel, loads db/schema.sql and prints the connection string for TALLAVEL_DB.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
dir=$root/.run/db
mkdir -p "$dir"
if [ -f "$dir/port" ] && mariadb-admin --no-defaults -h127.0.0.1 -P"$(cat "$dir/port")" -uroot ping >/dev/null 2>&1; then
  port=$(cat "$dir/port")
else
  [ -d "$dir/data/mysql" ] || mariadb-install-db --no-defaults --datadir="$dir/data" --user=root \
    --auth-root-authentication-method=normal >"$dir/install.log" 2>&1
  port=$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
  echo "$port" >"$dir/port"
  mariadbd --no-defaults --user=root --datadir="$dir/data" --socket="$dir/sock" --pid-file="$dir/pid" \
    --bind-address=127.0.0.1 --port="$port" --log-error="$dir/error.log" >/dev/null 2>&1 &
  for _ in $(seq 60); do
    mariadb-admin --no-defaults -h127.0.0.1 -P"$port" -uroot ping >/dev/null 2>&1 && break
    sleep 0.5
  done
fi
mariadb --no-defaults -h127.0.0.1 -P"$port" -uroot <<SQL
DROP DATABASE IF EXISTS tallavel;
CREATE DATABASE tallavel CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'tallavel'@'127.0.0.1' IDENTIFIED BY 'tallavel';
GRANT ALL ON tallavel.* TO 'tallavel'@'127.0.0.1';
SQL
[ -f "$root/db/schema.sql" ] && mariadb --no-defaults -h127.0.0.1 -P"$port" -uroot tallavel <"$root/db/schema.sql"
echo "Server=127.0.0.1;Port=$port;Database=tallavel;User ID=tallavel;Password=tallavel;"
