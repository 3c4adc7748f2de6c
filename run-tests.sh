#!/usr/bin/env bash
# Builds SmartQC and runs every test from a clean checkout on Debian:
# installs and starts RabbitMQ and MariaDB, then runs the solution's tests.
set -e
cd "$(dirname "$0")"
export DEBIAN_FRONTEND=noninteractive DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1

if ! command -v rabbitmq-server >/dev/null || ! command -v mariadbd >/dev/null; then
  apt-get update -q
  apt-get install -y -q rabbitmq-server mariadb-server
fi

# RabbitMQ (guest/guest on 127.0.0.1:5672)
if ! rabbitmqctl -q status >/dev/null 2>&1; then
  service rabbitmq-server start || (rabbitmq-server -detached && sleep 5)
fi
rabbitmqctl -q await_startup

# MariaDB: database smartqc, user smartqc/smartqc
if ! mysqladmin ping >/dev/null 2>&1; then
  service mariadb start
fi
for i in $(seq 1 30); do mysqladmin ping >/dev/null 2>&1 && break; sleep 1; done
mysql -e "CREATE DATABASE IF NOT EXISTS smartqc; CREATE USER IF NOT EXISTS 'smartqc'@'localhost' IDENTIFIED BY 'smartqc'; CREATE USER IF NOT EXISTS 'smartqc'@'127.0.0.1' IDENTIFIED BY 'smartqc'; GRANT ALL ON smartqc.* TO 'smartqc'@'localhost'; GRANT ALL ON smartqc.* TO 'smartqc'@'127.0.0.1';"

dotnet test SmartQC.sln
