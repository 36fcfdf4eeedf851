#!/bin/bash
# Builds the program and starts it under Mono.
set -e
cd "$(dirname "$0")"
dotnet build 003_GaltetroUIPlatform/GaltetroUIPlatform.csproj -nologo -v q
cd 003_GaltetroUIPlatform/bin/Debug
# FC_LANG makes fontconfig answer Chinese fonts for the system font (SystemFonts.MenuFont), which
# the chart renderers draw their labels with.
MONO_IOMAP=all FC_LANG=zh-cn exec mono Galtetro.exe "$@"
