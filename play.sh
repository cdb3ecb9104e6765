#!/usr/bin/env bash
# Starts the game on the stand-ins, as a player runs it:
#   - the HTTP side (server list, remote resource list, reference data, resources): python3's static file server
#     on 127.0.0.1:8000 over 002_Assets/src/ServerData; the game's hard-coded hosts reach it through UNITY_HOST_MAP;
#   - the game server stand-in on 127.0.0.1:9100 (PvP 9101), answering from a reply script;
#   - the host example, which starts UpdateResource in the first scene and reads a person's actions.
# Usage: ./play.sh [reply script] [actions file]    (actions from standard input when no file is given;
#        the screen goes to standard output, the game's log to standard error)
set -euo pipefail
cd "$(dirname "$0")"
replies="${1:-stubs/GameServer/replies/sample}"
actions="${2:-}"
dotnet build stubs/UnityPlayer/UnityPlayer.csproj -nologo -v q >&2
dotnet build stubs/GameServer/GameServer.csproj -nologo -v q >&2

export UNITY_PERSISTENT_DATA_PATH="${UNITY_PERSISTENT_DATA_PATH:-$(mktemp -d)}"
export UNITY_RESOURCES="$PWD/002_Assets/src/Resources"
export UNITY_DATA_PATH="$PWD/002_Assets/src"
export UNITY_HOST_MAP="serverlist.example=127.0.0.1:8000;download.example=127.0.0.1:8000;mirror.example=127.0.0.1:8000"

python3 -m http.server 8000 --bind 127.0.0.1 --directory 002_Assets/src/ServerData >/dev/null 2>&1 &
http=$!
mono stubs/GameServer/bin/Debug/net48/GameServer.exe "$replies" 9100 9101 >&2 &
server=$!
trap 'kill $http $server 2>/dev/null' EXIT
sleep 1
mono stubs/UnityPlayer/bin/Debug/net48/UnityPlayer.exe $actions
