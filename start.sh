#!/usr/bin/env bash
# Builds the component and serves FileStorageWebService from web/ in mono-fastcgi-server4 behind nginx,
# both on 127.0.0.1: nginx on FILESTORAGE_PORT (default 8480), the FastCGI server on the port after it.
# Runs until stopped.
set -euo pipefail
cd "$(dirname "$0")"
port=${FILESTORAGE_PORT:-8480}
bash install.sh
dotnet build src -o web/bin -v quiet -nologo
web=$(pwd)/web
# The repository folders of the server's configuration.
sed -n '/<local>/,/<\/local>/s/.*value="\([^"]*\)".*/\1/p' web/TrackIt.Core.FileStorage.config | (cd web && xargs -r mkdir -p)
run=$(mktemp -d)
chmod 755 "$run"
cat > "$run/nginx.conf" <<CONF
worker_processes 1;
daemon off;
pid $run/nginx.pid;
error_log stderr;
events { }
http {
    access_log off;
    client_max_body_size 0;
    client_body_temp_path $run/body;
    fastcgi_temp_path $run/fastcgi;
    proxy_temp_path $run/proxy;
    server {
        listen 127.0.0.1:$port;
        root $web;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$((port + 1));
        }
    }
}
CONF
fastcgi-mono-server4 --applications=/:"$web" --socket=tcp:127.0.0.1:$((port + 1)) &
fastcgi=$!
nginx -p "$run" -c "$run/nginx.conf" &
nginx=$!
trap 'kill $nginx $fastcgi 2>/dev/null; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
echo "FileStorageWebService: http://127.0.0.1:$port/FileStorageWebService.asmx"
wait
