#!/usr/bin/env bash
# Starts the game server stand-in and the game against it, as the seasoned player; more settings may follow
# (for example --player someone for a new player). Ports: HTTP 8080, chat 8081.
set -e
cd "$(dirname "$0")/.."
dotnet build stubs/GameServer/GameServer.csproj -nologo -v q
dotnet build example/Example.csproj -nologo -v q
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll --port 8080 --chat-port 8081 --seasoned captain > "${TMPDIR:-/tmp}/game-server.log" 2>&1 &
trap "kill $!" EXIT
until (exec 3<>/dev/tcp/127.0.0.1/8080) 2>/dev/null; do sleep 0.2; done
dotnet example/bin/Debug/net10.0/Example.dll --server http://127.0.0.1:8080/ --chat 127.0.0.1:8081 --player captain "$@"
