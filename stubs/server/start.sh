#!/usr/bin/env bash
# Stand-in for the game's web server: installs what is missing (MariaDB, PHP), starts MariaDB and
# PHP's built-in server on this machine when they are not running, and loads db/schema.sql.
# The address is GAME_SERVER (default http://127.0.0.1:8765).
set -eu
here=$(cd "$(dirname "$0")" && pwd)
root=$(cd "$here/../.." && pwd)
address=${GAME_SERVER:-http://127.0.0.1:8765}
address=${address#http://}

missing=()
command -v mariadbd >/dev/null || missing+=(mariadb-server)
command -v php >/dev/null || missing+=(php-cli)
php -m 2>/dev/null | grep -qx mysqli || missing+=(php-mysql)
if (( ${#missing[@]} )); then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}" >/dev/null
fi

if ! mariadb-admin ping --silent >/dev/null 2>&1; then
  # A server killed just before (with the last session) takes a moment to exit; mysqld_safe won't start beside it.
  for _ in $(seq 60); do pgrep -x mariadbd >/dev/null || break; sleep 0.5; done
  mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
  setsid mysqld_safe >/dev/null 2>&1 < /dev/null &
  for _ in $(seq 60); do mariadb-admin ping --silent >/dev/null 2>&1 && break; sleep 0.5; done
fi
# MagicOrbs is the game's database; MagicOrbs_tests is the tests' own.
mariadb -e "CREATE USER IF NOT EXISTS 'game'@'localhost' IDENTIFIED BY 'game';"
for db in MagicOrbs MagicOrbs_tests; do
  mariadb -e "CREATE DATABASE IF NOT EXISTS $db; GRANT ALL ON $db.* TO 'game'@'localhost';"
  mariadb "$db" < "$root/db/schema.sql"
done

if ! curl -sf -o /dev/null "http://$address/"; then
  setsid php -S "$address" -t "$here" >/tmp/game-server.log 2>&1 < /dev/null &
  for _ in $(seq 40); do curl -sf -o /dev/null "http://$address/" && break; sleep 0.25; done
fi
echo "server: http://$address"
