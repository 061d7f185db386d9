#!/usr/bin/env bash
# Installs Mono and MariaDB when they are missing.
if ! command -v mono >/dev/null || ! command -v mariadbd >/dev/null; then
  apt-get update
  DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete mariadb-server
fi
