#!/usr/bin/env bash
# Builds and starts EVTANEX under Mono, with the device stand-in answering on 127.0.0.1:5005 from
# stubs/DeviceStandIn/data for as long as the program runs.
set -eu
cd "$(dirname "$0")"
dotnet build src -nologo -v q
dotnet build stubs/DeviceStandIn -nologo -v q
mono stubs/DeviceStandIn/bin/Debug/net48/DeviceStandIn.exe 5005 stubs/DeviceStandIn/data &
trap "kill $!" EXIT
inventory="$HOME/EVTANEX/Inventory"
mkdir -p "$inventory"
[ -f "$inventory/wireless device list.csv" ] || printf '127.0.0.1,5005\r\n' > "$inventory/wireless device list.csv"
mono src/bin/Debug/net48/EVTANEX.exe
