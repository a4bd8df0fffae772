#!/bin/bash
# Builds and starts the service on a database loaded fresh from db/ and tests/data/, then runs the tests over HTTP.
set -e
cd "$(dirname "$0")"
./start.sh --fresh
for f in tests/data/base.sql $(ls tests/data/*.sql | grep -v tests/data/base.sql); do mysql synolia < "$f"; done
python3 -m pytest -q -p no:cacheprovider tests "$@"
