#!/usr/bin/env bash
# The start: builds, starts the server stand-in and the game together, and stops the server when
# the game quits. Type the player's input on standard input (see README.md); the game's errors
# and the log viewer's output go to $TENNIS_DATA/game-errors.log.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build Tennis.sln -nologo -v q > /dev/null
export TENNIS_DATA="${TENNIS_DATA:-$HOME/.tennis}"
mkdir -p "$TENNIS_DATA"
# A second game joins a running server: given its TENNIS_LOCAL_SERVER and SSL_CERT_FILE, it starts none.
[ -z "${TENNIS_LOCAL_SERVER:-}" ] || exec dotnet run/bin/Debug/net10.0/Run.dll 2>> "$TENNIS_DATA/game-errors.log"
export GAMESERVER_HTTP_PORT="${GAMESERVER_HTTP_PORT:-4040}" GAMESERVER_SOCKET_PORT="${GAMESERVER_SOCKET_PORT:-4041}"
export GAMESERVER_CERT_FILE="$TENNIS_DATA/gameserver-cert.pem"
export SSL_CERT_FILE="$GAMESERVER_CERT_FILE"
export TENNIS_LOCAL_SERVER="http://127.0.0.1:$GAMESERVER_HTTP_PORT/"
rm -f "$GAMESERVER_CERT_FILE"
dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll < /dev/null > "$TENNIS_DATA/server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null || true' EXIT
until [ -s "$GAMESERVER_CERT_FILE" ]; do kill -0 $server 2>/dev/null || { cat "$TENNIS_DATA/server.log"; exit 1; }; sleep 0.2; done
dotnet run/bin/Debug/net10.0/Run.dll 2>> "$TENNIS_DATA/game-errors.log"
