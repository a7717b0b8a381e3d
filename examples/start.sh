#!/bin/bash
# The start: builds, runs the score server stand-in on 127.0.0.1, points the game's score-server
# setting at it, plays the named scene (default MainMenu) with commands from standard input, and
# stops the server after.   examples/start.sh [Scene] [map folder]
# The game keeps its settings and data under $GAME_HOME (default $HOME)/.local/share/game.
set -e
cd "$(dirname "$0")/.."
dotnet build Scripts.slnx -v quiet -nologo >/dev/null
PORT=${PORT:-8765}
mono stubs/ScoreServer/bin/Debug/net48/ScoreServer.exe "$PORT" >/dev/null 2>&1 &
SERVER=$!
trap 'kill $SERVER 2>/dev/null' EXIT
GAME_HOME=${GAME_HOME:-$HOME}
mkdir -p "$GAME_HOME"
HOME="$GAME_HOME" SCORE_SERVER="http://127.0.0.1:$PORT/scores/" mono examples/Host/bin/Debug/net48/Host.exe "$@"
