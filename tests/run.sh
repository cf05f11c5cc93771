#!/usr/bin/env bash
# Builds everything and runs all the tests under Xvfb, with HOME set to a fresh folder.
set -eu
cd "$(dirname "$0")/.."
dotnet build tests -nologo -v q
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)
home=$(mktemp -d)
HOME=$home timeout 900 xvfb-run -a mono "$runner" tests/bin/Debug/net48/EVTANEX.Tests.dll
