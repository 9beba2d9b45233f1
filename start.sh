#!/usr/bin/env bash
# Starts the device stand-ins (stubs/Devices), then the app on the stand-in phone with the
# environment they print. The stand-ins stop when the app ends. Its arguments go to the stand-ins
# ([folder] [--model N], README).
set -eu -o pipefail
cd "$(dirname "$0")"
env_file=$(mktemp)
set -m
# The stand-ins run until their standard input closes.
sleep infinity | dotnet run --project stubs/Devices -- "$@" >"$env_file" &
trap 'kill %1 2>/dev/null; rm -f "$env_file"' EXIT
until grep -q '^export ' "$env_file"; do
    kill -0 %1 2>/dev/null || { cat "$env_file"; echo "the device stand-ins did not start" >&2; exit 1; }
    sleep 1
done
sleep 1
eval "$(grep '^export ' "$env_file")"
dotnet run --project Modbusbutton3.Droid
