#!/usr/bin/env bash
# The start: builds, starts the server stand-in unless one answers on its port, and the game with it.
# The server goes on running when the game quits, as a phone game's server does, so a later start
# (of this game, or of a second one with its own TENNIS_DATA) joins it. Type the player's input on
# standard input (see README.md); the game's errors and the log viewer's output go to
# $TENNIS_DATA/game-errors.log.
set -euo pipefail
cd "$(dirname "$0")/.."
dotnet build Tennis.sln -nologo -v q > /dev/null
export TENNIS_DATA="${TENNIS_DATA:-$HOME/.tennis}"
mkdir -p "$TENNIS_DATA"
# Given its TENNIS_LOCAL_SERVER and SSL_CERT_FILE, the game joins that server (one started alone).
[ -z "${TENNIS_LOCAL_SERVER:-}" ] || exec dotnet run/bin/Debug/net10.0/Run.dll 2>> "$TENNIS_DATA/game-errors.log"
export GAMESERVER_HTTP_PORT="${GAMESERVER_HTTP_PORT:-4040}" GAMESERVER_SOCKET_PORT="${GAMESERVER_SOCKET_PORT:-4041}"
server="${TMPDIR:-/tmp}/tennis-gameserver-$GAMESERVER_HTTP_PORT"
export GAMESERVER_CERT_FILE="$server/cert.pem"
export SSL_CERT_FILE="$GAMESERVER_CERT_FILE"
export TENNIS_LOCAL_SERVER="http://127.0.0.1:$GAMESERVER_HTTP_PORT/"
if ! (exec 3<> "/dev/tcp/127.0.0.1/$GAMESERVER_HTTP_PORT") 2> /dev/null; then
	mkdir -p "$server"
	rm -f "$GAMESERVER_CERT_FILE"
	setsid dotnet stubs/GameServer/bin/Debug/net10.0/GameServer.dll < /dev/null > "$server/server.log" 2>&1 &
	until [ -s "$GAMESERVER_CERT_FILE" ]; do kill -0 $! 2>/dev/null || { cat "$server/server.log"; exit 1; }; sleep 0.2; done
fi
exec dotnet run/bin/Debug/net10.0/Run.dll 2>> "$TENNIS_DATA/game-errors.log"
