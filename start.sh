#!/usr/bin/env bash
# Builds, starts the backend stand-in and the app on the device stand-in (text screen, commands on
# stdin), and stops the backend when the app quits. Arguments go to the device: intent data such as
# tv2vote://QA. PORT sets the backend's port (default 5080).
set -euo pipefail
cd "$(dirname "$0")"
dotnet build SELDENOR.Mobile.sln -nologo -v q -clp:ErrorsOnly
port=${PORT:-5080}
run=$(mktemp -d)
dotnet stubs/Backend/bin/Debug/net10.0/Backend.dll --port "$port" --ca "$run/ca.pem" > "$run/backend.log" 2>&1 &
backend=$!
trap 'kill $backend 2>/dev/null' EXIT
while [ ! -s "$run/ca.pem" ]; do kill -0 $backend || { cat "$run/backend.log"; exit 1; }; sleep 0.2; done
echo "[backend] 127.0.0.1:$port, log in $run/backend.log"
HTTPS_PROXY="http://127.0.0.1:$port" HTTP_PROXY="http://127.0.0.1:$port" NO_PROXY=127.0.0.1,localhost \
SSL_CERT_FILE="$run/ca.pem" dotnet stubs/Android/Device/bin/Debug/net10.0/Device.dll "$@"
