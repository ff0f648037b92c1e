#!/usr/bin/env bash
# Runs the example against the stand-ins: builds, starts the CIS stand-in on 127.0.0.1, puts the
# demo certificates into a Mono store of its own, runs the example and stops the stand-in.
set -e
cd "$(dirname "$0")/.."
port=18449 # as StatusCisServisaUrl in example/App.config
dotnet build Drabera.Fiskalizacija.slnx -nologo -v q
export XDG_CONFIG_HOME=$(mktemp -d)
mono stubs/CisStub/bin/Debug/net48/CisStub.exe $port > "$XDG_CONFIG_HOME/cisstub.log" &
stub=$!
trap 'kill $stub; rm -rf "$XDG_CONFIG_HOME"' EXIT
certmgr -add -c Trust stubs/certs/root.cer > /dev/null
certmgr -add -c -p fiskal My stubs/certs/fiskal1.pfx > /dev/null
until (echo > /dev/tcp/127.0.0.1/$port) 2> /dev/null; do kill -0 $stub; sleep 0.2; done
WININET_CHECK_HOST=127.0.0.1:$port mono example/bin/Debug/net48/Example.exe \
    http://127.0.0.1:$port/FiskalizacijaServiceTest stubs/certs/fiskal1.pfx fiskal
