#!/usr/bin/env bash
# The start: builds, starts the stand-in game server on 127.0.0.1, plays the game on the stand-in player
# (typed commands on stdin), and stops the server when the game ends.
set -e
cd "$(dirname "$0")"
dotnet build host/Host.csproj -nologo -v q >&2
dotnet build stubs/GameServer/GameServer.csproj -nologo -v q >&2
port=${GAME_SERVER_PORT:-5080}
export GAME_SAVE_DIR=${GAME_SAVE_DIR:-$PWD/save}
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --urls "http://127.0.0.1:$port" "$GAME_SAVE_DIR/server" >/dev/null 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 100); do (echo >/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.1; done
http_proxy="http://127.0.0.1:$port" dotnet host/bin/Debug/net10.0/Host.dll
