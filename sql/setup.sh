#!/usr/bin/env bash
# Starts MariaDB if it is not answering, creates the database and its user, loads sql/ and the example's rows.
set -eu
cd "$(dirname "$0")/.."
if ! mariadb-admin ping >/dev/null 2>&1; then
  service mariadb start >/dev/null
  for i in $(seq 30); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
fi
mariadb -e "create database if not exists erp; create user if not exists 'erp'@'localhost' identified by 'erp'; grant all on erp.* to 'erp'@'localhost';"
mariadb erp < sql/schema.sql
mariadb erp < example/erp.sql
