#!/usr/bin/env bash
# Builds and starts EVTANEX under Mono.
set -eu
cd "$(dirname "$0")"
dotnet build src -nologo -v q
mono src/bin/Debug/net48/EVTANEX.exe
