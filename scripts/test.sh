#!/usr/bin/env bash
# Builds the library and runs the tests against the private MariaDB.
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
TALLAVEL_DB=$("$root/scripts/db.sh")
export TALLAVEL_DB
dotnet test "$root/tests/TallaVel.Tests"
