#!/usr/bin/env bash
# Builds everything and runs all the tests under Xvfb, with HOME set to a fresh folder and the
# device stand-in answering on 127.0.0.1:15005 from a copy of its sample data and the SQL Server
# stand-in on 127.0.0.1:11433, the port src/App.config names.
set -eu
cd "$(dirname "$0")/.."
dotnet build tests -nologo -v q
dotnet build stubs/DeviceStandIn -nologo -v q
dotnet build stubs/SqlServerStandIn -nologo -v q
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
home=$(mktemp -d)
export DEVICE_PORT=15005 DEVICE_DATA=$home/device
cp -r stubs/DeviceStandIn/data "$DEVICE_DATA"
mono stubs/DeviceStandIn/bin/Debug/net48/DeviceStandIn.exe $DEVICE_PORT "$DEVICE_DATA" &
device=$!
mono stubs/SqlServerStandIn/bin/Debug/net48/SqlServerStandIn.exe 11433 sql/schema.sql &
trap "kill $device $!" EXIT
sleep 2   # lets the stand-ins bind their ports
HOME=$home timeout 900 xvfb-run -a mono "$runner" tests/bin/Debug/net48/EVTANEX.Tests.dll
