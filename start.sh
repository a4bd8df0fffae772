#!/bin/bash
# Builds the service and starts it with all it needs: MariaDB (loaded from db/), the SMTP sink,
# the Mono fastcgi host and nginx. With --fresh the database is dropped and loaded anew.
set -e
cd "$(dirname "$0")"
ROOT=$(pwd)
missing=""
for p in mono-complete mono-fastcgi-server4 nginx-light mariadb-server; do
    dpkg -s $p >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing >/dev/null
fi
dotnet build Backend.csproj -nologo -v q -clp:NoSummary
mkdir -p web/profile-photo web/invoiceImages web/pobPhotos web/imagestring web/feedback-image web/expense-type
mysqladmin ping >/dev/null 2>&1 || { service mariadb start >/dev/null 2>&1; }
if [ "$1" = "--fresh" ]; then mysql -e "DROP DATABASE IF EXISTS synolia"; fi
mysql -e "CREATE DATABASE IF NOT EXISTS synolia; CREATE USER IF NOT EXISTS 'synolia'@'localhost' IDENTIFIED BY 'synolia'; CREATE USER IF NOT EXISTS 'synolia'@'127.0.0.1' IDENTIFIED BY 'synolia'; GRANT ALL ON synolia.* TO 'synolia'@'localhost'; GRANT ALL ON synolia.* TO 'synolia'@'127.0.0.1';"
for f in db/schema.sql $(ls db/*.sql | grep -v db/schema.sql); do mysql synolia < "$f"; done
pgrep -f "smtpd -n -c DebuggingServer" >/dev/null || (nohup python3 -u -m smtpd -n -c DebuggingServer 127.0.0.1:2525 > /tmp/synolia-smtp.log 2>&1 &)
pkill -f "fastcgi-mono-server4.exe" || true
sleep 1
(cd web; nohup fastcgi-mono-server4 /applications=/:$ROOT/web/ /socket=tcp:127.0.0.1:9000 > /tmp/synolia-fastcgi.log 2>&1 < /dev/null &)
sed "s#WEBDIR#$ROOT/web#" web/nginx.conf > /tmp/synolia-nginx.conf
if [ -f /tmp/synolia-nginx.pid ] && kill -0 $(cat /tmp/synolia-nginx.pid) 2>/dev/null; then
    nginx -c /tmp/synolia-nginx.conf -s reload
else
    nginx -c /tmp/synolia-nginx.conf
fi
for i in $(seq 1 60); do
    curl -sf -o /dev/null -X POST -H "Content-Type: application/json" -d '"{}"' http://127.0.0.1:8080/Service1.svc/Master_State && break
    sleep 1
done
echo "Service running at http://127.0.0.1:8080/Service1.svc/<Operation> and http://127.0.0.1:8080/visit.svc/<Operation>"
