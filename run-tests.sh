#!/usr/bin/env bash
# Builds SmartQC and runs every test from a clean checkout on Debian:
# installs and starts what the tests need, then runs the solution's tests.
set -e
cd "$(dirname "$0")"
export DEBIAN_FRONTEND=noninteractive DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1
dotnet test SmartQC.sln
