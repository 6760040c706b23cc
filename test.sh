#!/usr/bin/env bash
# Installs what is needed, builds and starts the service in its host (start.sh), runs all tests and stops
# the service. The client tests call it on 127.0.0.1:8480, as example/TrackIt.Core.FileStorage.config says.
set -euo pipefail
cd "$(dirname "$0")"
log=$(mktemp)
FILESTORAGE_PORT=8480 bash start.sh > "$log" 2>&1 &
host=$!
trap 'kill $host 2>/dev/null; wait $host 2>/dev/null || true' EXIT
until curl -sf -o /dev/null http://127.0.0.1:8480/FileStorageWebService.asmx?wsdl; do
    kill -0 $host 2>/dev/null || { cat "$log"; exit 1; }
    sleep 1
done
dotnet test tests/TrackIt.Core.FileStorage.Tests
dotnet test tests/TrackIt.Core.FileStorage.ClientTests
