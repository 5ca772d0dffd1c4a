#!/usr/bin/env bash
# Stops what start.sh started: nginx and fastcgi-mono-server4, by the process ids kept in run/.
RUN=$(cd "$(dirname "$0")" && pwd)/run
for name in nginx fastcgi; do
    f=$RUN/$name.pid
    [ -f "$f" ] || continue
    pid=$(cat "$f")
    if kill "$pid" 2>/dev/null; then
        for i in $(seq 20); do kill -0 "$pid" 2>/dev/null || break; sleep 0.5; done
        echo "Stopped $name ($pid)"
    fi
    rm -f "$f"
done
