#!/usr/bin/env bash
# Starts MariaDB on 127.0.0.1 (port MEDIAPROTECT_DB_PORT, default 3307) with a data folder of its
# own, unless it is already running, and makes the user mediaprotect. Source it to get DB_SOCKET.
set -e
DB_PORT="${MEDIAPROTECT_DB_PORT:-3307}"
DB_DIR="${MEDIAPROTECT_DB_DIR:-/tmp/mediaprotect-mariadb-$DB_PORT}"
DB_SOCKET="$DB_DIR/mysqld.sock"
if ! mariadb-admin --socket="$DB_SOCKET" -uroot ping >/dev/null 2>&1; then
  if [ ! -d "$DB_DIR/mysql" ]; then
    mkdir -p "$DB_DIR"
    mariadb-install-db --user=root --datadir="$DB_DIR" --skip-test-db >"$DB_DIR/install.log" 2>&1
  fi
  nohup mariadbd --user=root --datadir="$DB_DIR" --bind-address=127.0.0.1 --port="$DB_PORT" \
    --socket="$DB_SOCKET" --pid-file="$DB_DIR/mysqld.pid" >"$DB_DIR/server.log" 2>&1 &
  for _ in $(seq 1 60); do
    mariadb-admin --socket="$DB_SOCKET" -uroot ping >/dev/null 2>&1 && break
    sleep 1
  done
fi
mariadb --socket="$DB_SOCKET" -uroot -e "CREATE USER IF NOT EXISTS 'mediaprotect'@'127.0.0.1' IDENTIFIED BY 'mediaprotect';
  GRANT ALL ON *.* TO 'mediaprotect'@'127.0.0.1';"
export DB_SOCKET DB_PORT
