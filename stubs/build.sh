#!/usr/bin/env bash
# Builds the stand-ins in stubs/ and makes (once) the SAP stand-in's certificate, trusted by the system and by Mono.
set -euo pipefail
cd "$(dirname "$0")"
for p in */*.csproj; do dotnet build -nologo -v q "$p" > /dev/null || dotnet build -nologo -v q "$p"; done
[ -f SapService/bin/sap.pfx ] || sh SapService/makecert.sh "$PWD/SapService/bin/sap.pfx" > /dev/null 2>&1
