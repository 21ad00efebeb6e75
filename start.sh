#!/usr/bin/env bash
# Запуск PelneVan под Mono с заменителем счетчика (stubs/) на виртуальном порту /dev/ttyUSB0.
set -e
cd "$(dirname "$0")"
dotnet build PelneVan.slnx --nologo -v q
socat pty,raw,echo=0,link=/dev/ttyUSB0 EXEC:"mono stubs/Meter/bin/Debug/net48/Meter.exe 1 stubs/meter.txt" &
meter=$!
trap 'kill $meter' EXIT
while [ ! -e /dev/ttyUSB0 ]; do sleep 0.1; done
LD_PRELOAD=$PWD/stubs/bin/libptyfix.so mono src/PelneVan/bin/Debug/net48/PelneVan.exe
