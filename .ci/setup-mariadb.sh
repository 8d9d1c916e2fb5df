#!/usr/bin/env bash
# MariaDB for the library-database tests (tests/Helium.Dal.Core.Tests, tests/Helium.Library.Tests).
# Installs MariaDB from Debian's packages when missing, starts it on loopback without systemd,
# waits until it answers, and creates the test user. Quick and idempotent when already running.
# MariaDB runs with lower_case_table_names=1: database and table names compare case-insensitively, as
# on MySQL for Windows, which the code's mixed name case (tbldetail/tblDetail) relies on. A server
# already running without it is restarted with it.
#
# The tests read these environment variables (the MariaDB tests are skipped when
# HELIUM_TEST_MARIADB_SERVER is not set):
#   HELIUM_TEST_MARIADB_SERVER=127.0.0.1
#   HELIUM_TEST_MARIADB_PORT=3306
#   HELIUM_TEST_MARIADB_USER=helium_test
#   HELIUM_TEST_MARIADB_PASSWORD=helium_test
# The user may create and drop databases named helium_test* (each test run creates its own).
set -euo pipefail

PORT="${HELIUM_TEST_MARIADB_PORT:-3306}"
USER_NAME="${HELIUM_TEST_MARIADB_USER:-helium_test}"
USER_PASSWORD="${HELIUM_TEST_MARIADB_PASSWORD:-helium_test}"

SUDO=""
if [ "$(id -u)" -ne 0 ]; then SUDO="sudo"; fi

if [ ! -x /usr/sbin/mariadbd ]; then
  echo "setup-mariadb: installing MariaDB from Debian's packages"
  $SUDO apt-get update -qq
  $SUDO env DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server mariadb-client >/dev/null
fi

answers() { $SUDO mariadb-admin --protocol=socket -uroot ping >/dev/null 2>&1; }
lower_case() { [ "$($SUDO mariadb --protocol=socket -uroot -N -B -e 'SELECT @@lower_case_table_names')" = 1 ]; }

if answers && ! lower_case; then
  echo "setup-mariadb: restarting MariaDB with lower_case_table_names=1"
  $SUDO mariadb-admin --protocol=socket -uroot shutdown
fi

if ! answers; then
  echo "setup-mariadb: starting MariaDB on 127.0.0.1:$PORT"
  $SUDO mkdir -p /run/mysqld
  $SUDO chown mysql:mysql /run/mysqld
  if [ ! -d /var/lib/mysql/mysql ]; then
    $SUDO mariadb-install-db --user=mysql --datadir=/var/lib/mysql >/dev/null
  fi
  $SUDO setsid nohup mysqld_safe --user=mysql --bind-address=127.0.0.1 --port="$PORT" --lower-case-table-names=1 >/tmp/helium-mariadb.log 2>&1 < /dev/null &
  for i in $(seq 1 60); do
    if answers; then break; fi
    sleep 1
  done
  if ! answers; then
    echo "setup-mariadb: MariaDB did not answer within 60 s" >&2
    cat /tmp/helium-mariadb.log >&2 || true
    exit 1
  fi
fi

$SUDO mariadb --protocol=socket -uroot <<SQL
CREATE USER IF NOT EXISTS '$USER_NAME'@'127.0.0.1' IDENTIFIED BY '$USER_PASSWORD';
CREATE USER IF NOT EXISTS '$USER_NAME'@'localhost' IDENTIFIED BY '$USER_PASSWORD';
GRANT ALL PRIVILEGES ON \`helium\\_test%\`.* TO '$USER_NAME'@'127.0.0.1';
GRANT ALL PRIVILEGES ON \`helium\\_test%\`.* TO '$USER_NAME'@'localhost';
FLUSH PRIVILEGES;
SQL
echo "setup-mariadb: MariaDB answers on 127.0.0.1:$PORT (user $USER_NAME)"
