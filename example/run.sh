#!/usr/bin/env bash
# Builds the example site and serves it at http://127.0.0.1:PORT/ until stopped (Ctrl+C):
# Mono's fastcgi-mono-server4 behind nginx, both on this machine only.
# Usage: example/run.sh [port]     (default 8080)
set -euo pipefail
port="${1:-8080}"
site="$(cd "$(dirname "$0")" && pwd)"
dotnet build "$site/Example.csproj" -nologo -v q -clp:ErrorsOnly >&2

tmp="$(mktemp -d)"
cat > "$tmp/nginx.conf" <<CONF
worker_processes 1; pid $tmp/nginx.pid; error_log $tmp/nginx-error.log; daemon off; user root;
events { worker_connections 64; }
http { access_log off; client_body_temp_path $tmp; fastcgi_temp_path $tmp;
  server { listen 127.0.0.1:$port;
    location / { root $site; fastcgi_pass unix:$tmp/fastcgi.socket; include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO ""; fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name; } } }
CONF

TMPDIR="$tmp" fastcgi-mono-server4 --applications=/:"$site" --socket=unix:"$tmp/fastcgi.socket" > "$tmp/fastcgi.log" 2>&1 &
fastcgi=$!
nginx -c "$tmp/nginx.conf" &
web=$!
trap 'kill $fastcgi $web 2>/dev/null; wait; rm -rf "$tmp"' EXIT
trap 'exit 0' INT TERM
echo "Serving http://127.0.0.1:$port/ (Ctrl+C stops)"
wait
