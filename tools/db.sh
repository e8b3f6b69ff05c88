#!/usr/bin/env bash
# Starts PostgreSQL 15 (Debian's cluster) and creates the tenant databases.
# Usage: tools/db.sh            -> prints nothing on success
# Connection string the programs use: Server=localhost,5432;Database=<db>;User ID=postgres;Password=ixletor
set -eu
DBS="${IXLETOR_DATABASES:-ixletor ixletor_test}"
if ! command -v pg_ctlcluster >/dev/null; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq postgresql-15 >/dev/null
fi
pg_lsclusters -h | grep -q '^15 *main' || pg_createcluster 15 main >/dev/null
pg_lsclusters -h | grep -q '^15 *main .*online' || pg_ctlcluster 15 main start
for i in $(seq 1 30); do runuser -u postgres -- pg_isready -q -h localhost -p 5432 && break; sleep 1; done
runuser -u postgres -- psql -q -v ON_ERROR_STOP=1 -c "ALTER USER postgres PASSWORD 'ixletor'" >/dev/null
for db in $DBS; do
  runuser -u postgres -- psql -tAc "SELECT 1 FROM pg_database WHERE datname='$db'" | grep -q 1 \
    || runuser -u postgres -- createdb -E UTF8 -T template0 "$db"
done
