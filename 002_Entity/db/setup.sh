#!/usr/bin/env bash
# Starts Debian's Firebird 3 server on 127.0.0.1:3050 when it is not running, creates the user
# ZENROTIA when missing and the database from schema.sql when missing (ZENROTIA owns the tables).
# Run as root: reads SYSDBA's password from /etc/firebird/3.0/SYSDBA.password.
set -euo pipefail
DB=${ZENROTIA_DB:-/var/lib/firebird/3.0/data/zenrotia.fdb}
up() { (exec 3<>/dev/tcp/127.0.0.1/3050) 2>/dev/null; }
if ! up; then
    /etc/init.d/firebird3.0 start
    for i in $(seq 30); do up && break; sleep 1; done
fi
. /etc/firebird/3.0/SYSDBA.password
sysdba() { ISC_USER=SYSDBA ISC_PASSWORD="$ISC_PASSWORD" isql-fb -q -b "$@"; }
NEW=0
if [ ! -f "$DB" ]; then
    echo "CREATE DATABASE '127.0.0.1:$DB' DEFAULT CHARACTER SET UTF8;" | sysdba
    NEW=1
fi
sysdba "127.0.0.1:$DB" <<'SQL'
SET TERM ^;
EXECUTE BLOCK AS BEGIN
  IF (NOT EXISTS(SELECT 1 FROM SEC$USERS WHERE SEC$USER_NAME = 'ZENROTIA')) THEN
    EXECUTE STATEMENT 'CREATE USER ZENROTIA PASSWORD ''zenrotia''';
END^
SET TERM ;^
GRANT CREATE TABLE TO USER ZENROTIA;
GRANT CREATE SEQUENCE TO USER ZENROTIA;
SQL
if [ $NEW = 1 ]; then
    isql-fb -q -b -u ZENROTIA -p zenrotia -i "$(dirname "$0")/schema.sql" "127.0.0.1:$DB"
fi
echo "Firebird ready: 127.0.0.1:3050 $DB (user ZENROTIA)"
