#!/bin/bash
# Builds and starts the service on a database loaded fresh from db/ and tests/data/, then runs the tests over HTTP.
set -e
cd "$(dirname "$0")"
./start.sh --fresh
for f in tests/data/base.sql $(ls tests/data/*.sql | grep -v tests/data/base.sql); do mysql synolia < "$f"; done
# pytest: the one python3 has, else Debian's
PYTHON=python3
$PYTHON -m pytest --version >/dev/null 2>&1 || PYTHON=/usr/bin/python3
$PYTHON -m pytest --version >/dev/null 2>&1 || { apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq python3-pytest >/dev/null; }
$PYTHON -m pytest -q -p no:cacheprovider tests "$@"
