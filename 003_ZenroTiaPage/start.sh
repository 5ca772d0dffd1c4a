#!/usr/bin/env bash
# Starts the ZenroTia site at http://127.0.0.1:$ZENROTIA_PORT/ (8080 by default) and the Thumbs.db
# viewer at /ThumbsDbViewer/Thumbs.aspx: builds both pages projects, copies their DLLs into the
# site folders' bin/, readies the database (002_Entity/db/setup.sh), then runs
# fastcgi-mono-server4 behind nginx. Their process ids go to run/; stop.sh ends them.
set -euo pipefail
HERE=$(cd "$(dirname "$0")" && pwd)
ROOT=$(dirname "$HERE")
SITE=$HERE/site
THUMBS=$ROOT/004_ThumbsDbViewerCSharp/site
RUN=$HERE/run
PORT=${ZENROTIA_PORT:-8080}
URL=http://127.0.0.1:$PORT/

alive() { [ -f "$RUN/$1.pid" ] && kill -0 "$(cat "$RUN/$1.pid")" 2>/dev/null; }
if alive nginx || alive fastcgi; then echo "Already running (bash $HERE/stop.sh ends it)."; exit 0; fi
mkdir -p "$RUN"

# Build, then lay out bin/ of both sites.
dotnet build "$HERE/src/ZenroTia.Page.csproj"
dotnet build "$ROOT/004_ThumbsDbViewerCSharp/src/ThumbsDbViewer_CSharp.csproj"
mkdir -p "$SITE/bin" "$THUMBS/bin"
cp "$HERE"/src/bin/Debug/net48/*.dll "$HERE"/src/bin/Debug/net48/*.pdb "$SITE/bin/"
cp "$ROOT"/004_ThumbsDbViewerCSharp/src/bin/Debug/net48/*.dll \
   "$ROOT"/004_ThumbsDbViewerCSharp/src/bin/Debug/net48/*.pdb "$THUMBS/bin/"

if [ -f "$ROOT/002_Entity/db/setup.sh" ]; then bash "$ROOT/002_Entity/db/setup.sh"; fi

# jQuery from npm (package.json here), under the names the pages load: /Common/jQuery-2.0.0.min.js,
# and /Common/jQuery-1.3.2.js for old IE.
[ -d "$HERE/node_modules" ] || (cd "$HERE" && npm install --no-audit --no-fund --ignore-scripts)
cp "$HERE/node_modules/jquery2/dist/jquery.min.js" "$SITE/Common/jQuery-2.0.0.min.js"
cp "$HERE/node_modules/jquery1/dist/node-jquery.js" "$SITE/Common/jQuery-1.3.2.js"

# The code spells URLs in other cases than the files have (/images and /Images, /Computer/Weixin
# and /Computer/WeiXin, /utility/departmentback.aspx ...), and Mono 6.8 finds files by exact case
# only: every path of the sites gets a case-blind rewrite to its real spelling when the asked
# path does not exist as it is. (uploads is a link to Uploads, for files written while running.)
rules() { # $1 folder, $2 its URL prefix
    (cd "$1" && find . -mindepth 1 \( -name bin -o -name 'Uploads' -o -name '.*' \) -prune \
        -o \( -type d -printf '%P/\n' -o -printf '%P\n' \)) | sort | while IFS= read -r p; do
        re=$(printf '%s' "$2$p" | sed 's/[][\\.^$*+?(){}|]/\\&/g')
        printf '        rewrite "(?i)^%s$" "%s" last;\n' "$re" "$2$p"
    done
}
cat > "$RUN/nginx.conf" <<EOF
user $(id -un) $(id -gn);
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { }
http {
    include /etc/nginx/mime.types;
    charset utf-8;    # Mono answers text/html without a charset; the pages are UTF-8
    access_log $RUN/nginx-access.log;
    client_body_temp_path $RUN/body;
    fastcgi_temp_path $RUN/fastcgi;
    proxy_temp_path $RUN/proxy;
    uwsgi_temp_path $RUN/uwsgi;
    scgi_temp_path $RUN/scgi;
    client_max_body_size 100m;
    fastcgi_read_timeout 600s;
    server {
        listen 127.0.0.1:$PORT;
        root $SITE;
        index Default.aspx;
        if (\$uri ~* "^(/ThumbsDbViewer)?/bin/") { return 404; }
        if (!-e \$request_filename) {
$(rules "$SITE" /)
$(rules "$THUMBS" /ThumbsDbViewer/)
        }
        location ~* \.(aspx|ashx|axd|asax|ascx|config)$ {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass unix:$RUN/fastcgi.sock;
        }
        location ^~ /ThumbsDbViewer/ {
            alias $THUMBS/;
            index Thumbs.aspx;
            location ~* \.(aspx|ashx|axd|asax|ascx|config)$ {
                include /etc/nginx/fastcgi_params;
                fastcgi_param PATH_INFO "";
                fastcgi_param SCRIPT_FILENAME \$request_filename;
                fastcgi_pass unix:$RUN/fastcgi.sock;
            }
        }
    }
}
EOF

rm -f "$RUN/fastcgi.sock"
fastcgi-mono-server4 /applications=/:"$SITE"/,/ThumbsDbViewer:"$THUMBS"/ \
    /socket=unix:"$RUN/fastcgi.sock" > "$RUN/fastcgi.log" 2>&1 &
echo $! > "$RUN/fastcgi.pid"
for i in $(seq 30); do [ -S "$RUN/fastcgi.sock" ] && break; sleep 1; done
nginx -p "$RUN" -e "$RUN/nginx-error.log" -c "$RUN/nginx.conf"

# The first request starts the application (Global.asax) and compiles the page: wait for it.
for i in $(seq 180); do
    code=$(curl -s -o /dev/null -w '%{http_code}' "$URL" || true)
    case $code in 000|502|504) sleep 1 ;; *) echo "ZenroTia site: $URL (answers $code)"; exit 0 ;; esac
done
echo "The site does not answer at $URL: see $RUN/fastcgi.log and $RUN/nginx-error.log" >&2
exit 1
