#!/bin/bash
# Builds the program and starts it under Mono.
set -e
cd "$(dirname "$0")"
dotnet build Galtetro.UI.Platform/GaltetroUIPlatform.csproj -nologo -v q
cd Galtetro.UI.Platform/bin/Debug
# FC_LANG makes fontconfig answer Chinese fonts for the system font (SystemFonts.MenuFont), which
# the chart renderers draw their labels with.
MONO_IOMAP=all FC_LANG=zh-cn exec mono Galtetro.exe "$@"
