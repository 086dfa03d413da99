#!/usr/bin/env bash
# Makes the database ready on this machine: installs PostgreSQL where it is missing, starts it,
# gives the user named in src/App.config its password, and creates dbwork from
# src/Database/schema.sql only when dbwork does not exist yet. Runs as root (or through sudo).
set -euo pipefail
[ "$(id -u)" = 0 ] || exec sudo bash "$0" "$@"
cd "$(dirname "$0")"

conn=$(grep -o 'connectionString="[^"]*"' src/App.config)
setting() { echo "$conn" | grep -o "$1=[^;\"]*" | cut -d= -f2; }
user=$(setting Username); password=$(setting Password); database=$(setting Database)

if ! ls /usr/lib/postgresql/*/bin/postgres >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql
fi
if [ -z "$(pg_lsclusters -h)" ]; then
    pg_createcluster "$(ls /usr/lib/postgresql | sort -n | tail -1)" main
fi
pg_lsclusters -h | while read -r version cluster _; do
    pg_ctlcluster "$version" "$cluster" status >/dev/null || pg_ctlcluster "$version" "$cluster" start
done

pg() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -qtA "$@"; }
if [ -z "$(pg -c "SELECT 1 FROM pg_roles WHERE rolname = '$user'")" ]; then
    pg -c "CREATE ROLE \"$user\" LOGIN"
fi
pg -c "ALTER ROLE \"$user\" PASSWORD '$password'"

if [ -z "$(pg -c "SELECT 1 FROM pg_database WHERE datname = '$database'")" ]; then
    pg -c "CREATE DATABASE \"$database\" OWNER \"$user\""
    if ! PGPASSWORD="$password" psql -v ON_ERROR_STOP=1 -q -1 -h localhost -U "$user" -d "$database" \
            -f src/Database/schema.sql; then
        pg -c "DROP DATABASE \"$database\""
        exit 1
    fi
fi
# Пароли хранятся хешами bcrypt; в базе, созданной раньше, открытые пароли заменяются хешами.
pg -d "$database" -c "CREATE EXTENSION IF NOT EXISTS pgcrypto" \
    -c "ALTER TABLE customer ALTER COLUMN password TYPE varchar(60)" \
    -c "UPDATE customer SET password = crypt(password, gen_salt('bf')) WHERE password NOT LIKE '\$2a\$%'"
echo "База $database готова."
