#!/usr/bin/env bash
# Starts the backend stand-in on 127.0.0.1 (with the example seed) and the app on the device console, pointed at it.
# Options go to the device console: --clear (a new user), --tablet, --settle MS, --log, --pictures DIR.
set -euo pipefail
cd "$(dirname "$0")"
PORT=${SOLTANIX_PORT:-5080}
dotnet build Soltanix.sln -nologo -v q >&2
dotnet stubs/SoltanixApi/bin/Debug/net10.0/SoltanixApi.dll --urls "http://127.0.0.1:$PORT" --seed stubs/SoltanixApi/seed.json >/dev/null &
SERVER=$!
trap 'kill $SERVER' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; do sleep 0.2; done
export SOLTANIX_API_URL="http://127.0.0.1:$PORT/" SOLTANIX_OAUTH_URL="http://127.0.0.1:$PORT/oauth/"
dotnet stubs/Android/Device/bin/Debug/net10.0/Device.dll "$@"
