#!/usr/bin/env bash
# Starts the server and board stand-ins and the app on the phone stand-in; type phone commands on stdin.
# ./start.sh            the technician app
# ./start.sh customer   the customer app (built from Configuration/config.customer.json)
set -e
cd "$(dirname "$0")"
flavour=() bin=bin
if [ "$1" = customer ]; then flavour=(-p:AppConfigFile=Configuration/config.customer.json) bin=bin/config.customer; fi
dotnet build Zennelix.sln -nologo -v:q >/dev/null
dotnet build host/Zennelix.Host -nologo -v:q "${flavour[@]}" >/dev/null
export ZENNELIX_SERVER_PORT=${ZENNELIX_SERVER_PORT:-5080} ZENNELIX_BOARD_PORT=${ZENNELIX_BOARD_PORT:-5555}
export ZENNELIX_SERVER_URL=http://127.0.0.1:$ZENNELIX_SERVER_PORT ZENNELIX_REMOTE=127.0.0.1:$ZENNELIX_SERVER_PORT
export ZENNELIX_BOARD_IP=127.0.0.1 ZENNELIX_DATA=${ZENNELIX_DATA:-$PWD/zennelix-data}
dotnet stubs/Server/bin/Debug/net10.0/Server.dll >server.log 2>&1 & server=$!
dotnet stubs/Board/bin/Debug/net10.0/Board.dll >board.log 2>&1 & board=$!
trap 'kill $server $board 2>/dev/null' EXIT
until grep -q "Listening on" server.log; do sleep 0.2; done
dotnet host/Zennelix.Host/$bin/Debug/net10.0/Zennelix.Host.dll
