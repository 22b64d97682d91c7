#!/usr/bin/env bash
# Builds the three parts, the tests, the example and the stand-ins in stubs/ for net48, then runs under Mono:
#   bash build.sh test           runs the tests, under an Xvfb screen of 2560x1440 at 144 dpi that it starts
#   bash build.sh example TEXT   runs the example on TEXT
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all

mkdir -p stubs/bin
gcc -shared -fPIC -O2 -o stubs/bin/MozCompressor.dll stubs/MozCompressor.c -llz4
gcc -shared -fPIC -O2 -o stubs/bin/libgdi32.so stubs/gdi32.c -lX11
for project in tests/Melraria.Tests.csproj example/Melraria.Example.csproj; do
  dotnet build "$project" -c Release -nologo -v quiet
  cp stubs/bin/MozCompressor.dll stubs/bin/libgdi32.so "$(dirname "$project")/bin/Release/net48/"
done

case "${1:-test}" in
  example)
    shift
    exec mono example/bin/Release/net48/Melraria.Example.exe "$@"
    ;;
  test)
    display=99
    while [ -e "/tmp/.X11-unix/X$display" ]; do display=$((display + 1)); done
    Xvfb ":$display" -screen 0 2560x1440x24 -dpi 144 -nolisten tcp &
    xvfb=$!
    trap 'kill $xvfb' EXIT
    for _ in $(seq 50); do [ -e "/tmp/.X11-unix/X$display" ] && break; sleep 0.1; done
    packages=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
    DISPLAY=":$display" mono "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
      tests/bin/Release/net48/Melraria.Tests.exe -appdomains denied
    ;;
  *)
    echo "usage: bash build.sh [test | example TEXT]" >&2
    exit 2
    ;;
esac
