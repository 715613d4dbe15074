#!/usr/bin/env bash
# Starts the local PostgreSQL (Debian's cluster 15/main, as root) and loads the OSM address
# database that SABITLER.getOsmAdres reads through the OSM connection string of App.config.
set -euo pipefail
cd "$(dirname "$0")"
pg_ctlcluster 15 main start 2>/dev/null || pg_ctlcluster 15 main status >/dev/null
su postgres -c "psql -qc \"ALTER USER postgres PASSWORD 'postgres'\""
su postgres -c "psql -tAc \"SELECT 1 FROM pg_database WHERE datname='OSM'\"" | grep -q 1 || su postgres -c 'createdb OSM'
PGOPTIONS=--client-min-messages=warning PGPASSWORD=postgres psql -q -h 127.0.0.1 -U postgres -d OSM -v ON_ERROR_STOP=1 -f osm.sql
