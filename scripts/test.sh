#!/usr/bin/env bash
# Installs what is missing (Mono, MariaDB), starts MariaDB, builds, and runs all tests.
set -e
cd "$(dirname "$0")/.."
bash scripts/install.sh
source scripts/db.sh
mariadb --socket="$DB_SOCKET" -uroot -e "DROP DATABASE IF EXISTS mediaprotect_test; CREATE DATABASE mediaprotect_test;"
export umbracoDbDSN="Server=127.0.0.1;Port=$DB_PORT;User ID=mediaprotect;Password=mediaprotect;Database=mediaprotect_test"
dotnet build MediaProtect.slnx
dotnet test MediaProtect.slnx --no-build
