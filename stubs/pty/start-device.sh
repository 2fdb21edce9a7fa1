#!/usr/bin/env bash
# Stand-in for the cable to the device: makes a pseudo-terminal pair with socat, the program's end
# at $1 (default /dev/ttyUSB0, where mono looks for serial ports), and runs the device stand-in on
# the other end until it is stopped. Needs socat, mono and the built device stand-in
# (dotnet build stubs/Device).
port=${1:-/dev/ttyUSB0}
end=/tmp/device-end-$(basename "$port")
socat pty,raw,echo=0,link="$port" pty,raw,echo=0,link="$end" &
trap 'kill $!' EXIT
while [ ! -e "$end" ]; do sleep 0.1; done
mono "$(dirname "$0")/../Device/bin/Debug/net48/Device.exe" "$end"
