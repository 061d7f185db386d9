#!/usr/bin/env bash
# Builds, starts MariaDB if needed, lays out the site (folder MEDIAPROTECT_SITE, default site/) and
# serves it with stubs/WebHost on 127.0.0.1:PORT (first argument, default 8080).
set -e
cd "$(dirname "$0")/.."
PORT="${1:-8080}"
SITE="${MEDIAPROTECT_SITE:-site}"
bash scripts/install.sh
source scripts/db.sh
mariadb --socket="$DB_SOCKET" -uroot -e "CREATE DATABASE IF NOT EXISTS mediaprotect;"
export umbracoDbDSN="Server=127.0.0.1;Port=$DB_PORT;User ID=mediaprotect;Password=mediaprotect;Database=mediaprotect"
dotnet build MediaProtect.slnx
[ -f node_modules/angular/angular.min.js ] || npm install --no-audit --no-fund
# The template only on the first layout: the plug-in's installer changes web.config once.
[ -f "$SITE/web.config" ] || { mkdir -p "$SITE"; cp -r stubs/Site/. "$SITE/"; }
mkdir -p "$SITE/bin" "$SITE/media" "$SITE/App_Plugins/mediaprotect/config" "$SITE/umbraco/lib/angular"
cp -r stubs/Site/umbraco/. MediaProtect/umbraco/. "$SITE/umbraco/"
cp node_modules/angular/angular.min.js "$SITE/umbraco/lib/angular/"
for project in Mediaprotect.Events MediaProtect.Library stubs/WebHost; do
  cp "$project"/bin/Debug/net48/*.dll "$project"/bin/Debug/net48/*.exe "$SITE/bin/" 2>/dev/null || true
done
# The plug-in's files; its settings file only when the site has none yet.
cp MediaProtect/App_Plugins/mediaprotect/package.manifest "$SITE/App_Plugins/mediaprotect/"
cp -rn MediaProtect/App_Plugins/mediaprotect/config/. "$SITE/App_Plugins/mediaprotect/config/"
echo "MediaProtect site: http://127.0.0.1:$PORT/"
exec mono stubs/WebHost/bin/Debug/net48/WebHost.exe "$SITE" "$PORT"
