#!/usr/bin/env bash
# Installs what a new machine lacks (Mono, libgdiplus, MariaDB), starts MariaDB with the elbenor
# database made afresh from db/schema.sql, then builds and starts the SQL Server stand-in (stubs/)
# on 127.0.0.1:1433 and waits until it answers.
set -euo pipefail
cd "$(dirname "$0")"
if ! dpkg -s mono-complete libgdiplus mariadb-server >/dev/null 2>&1; then
	apt-get update -qq
	DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete libgdiplus mariadb-server >/dev/null
fi
mysqladmin ping >/dev/null 2>&1 || service mariadb start >/dev/null
until mysqladmin ping >/dev/null 2>&1; do sleep 1; done
mysql -e "DROP DATABASE IF EXISTS elbenor; CREATE DATABASE elbenor;
	CREATE USER IF NOT EXISTS elbenor@localhost IDENTIFIED BY 'elbenor'; GRANT ALL ON elbenor.* TO elbenor@localhost;"
mysql elbenor < db/schema.sql
if ! (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null; then
	dotnet build stubs -o stubs/bin/out -v q -nologo
	nohup dotnet stubs/bin/out/SqlServerStandIn.dll > stubs/bin/out/log 2>&1 &
	until (exec 3<>/dev/tcp/127.0.0.1/1433) 2>/dev/null; do sleep 1; done
fi
