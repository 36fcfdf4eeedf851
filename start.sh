#!/bin/bash
# Builds the program and starts it under Mono.
set -e
cd "$(dirname "$0")"
dotnet build 003_GaltetroUIPlatform/GaltetroUIPlatform.csproj -nologo -v q
cd 003_GaltetroUIPlatform/bin/Debug
MONO_IOMAP=all exec mono Galtetro.exe "$@"
