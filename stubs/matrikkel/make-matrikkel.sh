#!/bin/sh
# Makes the cadastre stand-in: an SQLite file with the tables of matrikkel.sql (beside this
# script), optionally followed by SQL files with rows (INSERT statements).
# Usage: make-matrikkel.sh <out.sqlite> [rows.sql ...]
# Uses the sqlite3 command if there is one, else Python 3's sqlite3 module.
set -e
[ $# -ge 1 ] || { echo "usage: $0 <out.sqlite> [rows.sql ...]" >&2; exit 2; }
out=$1; shift
here=$(cd "$(dirname "$0")" && pwd)
rm -f "$out"
if command -v sqlite3 >/dev/null 2>&1; then
  cat "$here/matrikkel.sql" "$@" | sqlite3 "$out"
else
  python3 - "$out" "$here/matrikkel.sql" "$@" <<'PY'
import sqlite3, sys
con = sqlite3.connect(sys.argv[1])
for f in sys.argv[2:]:
    with open(f, encoding="utf-8") as h:
        con.executescript(h.read())
con.commit()
con.close()
PY
fi
echo "$out"
