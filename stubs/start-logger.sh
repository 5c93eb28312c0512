#!/usr/bin/env bash
# Starts the datalogger stand-in (stubs/DataloggerStandIn), or the probe stand-in
# (stubs/ProbeStandIn) when MODEL is "probe", on a pseudo-terminal pair made by socat. The
# program's end of the pair is a link that Mono's SerialPort.GetPortNames() lists.
#
#   stubs/start-logger.sh [--port PATH] [--detach] [MODEL] [stand-in options]
#   stubs/start-logger.sh [--port PATH] --stop
#
# MODEL: LC1, LC2 (default), LC2x4, LC2x16, LC3. Stand-in options: --id ID, --arrays N
# (arrays already stored), --scan SECONDS, --no-echo, --quiet.
# probe: options --model MODEL (default 6100D-M), --serial SERIAL, --probe-version X.Y,
# --reel-version X.Y, --a ZERO/FACTOR/OFFSET, --b ZERO/FACTOR/OFFSET.
# --port: the program's end (default /dev/ttyUSB0). --detach: start in the background and
# return once the logger answers; --stop ends a detached one.
# The program must run with LD_PRELOAD=<this folder>/ptyshim/libptyshim.so to open the port.
set -euo pipefail

here=$(cd "$(dirname "$0")" && pwd)
port=/dev/ttyUSB0
detach=0
stop=0
while [ $# -gt 0 ]; do
  case "$1" in
    --port) port=$2; shift 2 ;;
    --detach) detach=1; shift ;;
    --stop) stop=1; shift ;;
    *) break ;;
  esac
done
model=${1:-LC2}
[ $# -gt 0 ] && shift

name=$(basename "$port")
device=/tmp/logger-standin-$name.pty
pids=/tmp/logger-standin-$name.pids
log=/tmp/logger-standin-$name.log

stop_pids() {
  if [ -f "$pids" ]; then
    while read -r pid; do kill "$pid" 2>/dev/null || true; done < "$pids"
    rm -f "$pids"
  fi
  # a link left behind by a killed socat
  if [ -L "$port" ] && [ ! -e "$port" ]; then rm -f "$port"; fi
}

if [ $stop = 1 ]; then
  stop_pids
  exit 0
fi

# The shim (LD_PRELOAD) that lets Mono's SerialPort open a pty.
shim=$here/ptyshim/libptyshim.so
if [ ! -f "$shim" ] || [ "$here/ptyshim/ptyshim.c" -nt "$shim" ]; then
  gcc -shared -fPIC -O2 -o "$shim" "$here/ptyshim/ptyshim.c" -ldl
fi

standin=DataloggerStandIn
run="--model $model"
if [ "$model" = probe ]; then
  standin=ProbeStandIn
  run=""
fi
exe=$here/$standin/bin/Debug/net48/$standin.exe
if [ ! -f "$exe" ] || [ -n "$(find "$here/$standin" -name '*.cs' -newer "$exe" -not -path '*/obj/*')" ]; then
  dotnet build "$here/$standin/$standin.csproj" -v q -nologo >/dev/null
fi

if [ -L "$port" ] && [ ! -e "$port" ]; then rm -f "$port"; fi
if [ -e "$port" ] || [ -L "$port" ]; then
  echo "$port exists already (another stand-in? stop it with: $0 --port $port --stop)" >&2
  exit 1
fi

socat pty,raw,echo=0,link="$port" pty,raw,echo=0,link="$device" 2>>"$log" &
socat_pid=$!
for _ in $(seq 50); do
  [ -e "$port" ] && [ -e "$device" ] && break
  sleep 0.1
done
if [ ! -e "$device" ]; then
  kill $socat_pid 2>/dev/null || true
  echo "socat did not make the pty pair, see $log" >&2
  exit 1
fi

say() {
  echo "Stand-in $model on $port (log: $log)."
  [ "$model" = probe ] || echo "In LogView Mobile choose port $port in the logger's Connection settings;"
  echo "start the program with LD_PRELOAD=$shim so that it can open it."
}

if [ $detach = 1 ]; then
  : > "$log"
  mono "$exe" "$device" $run "$@" >>"$log" 2>&1 &
  standin_pid=$!
  printf '%s\n%s\n' "$standin_pid" "$socat_pid" > "$pids"
  for _ in $(seq 100); do
    grep -q 'stand-in, ' "$log" && break
    if ! kill -0 $standin_pid 2>/dev/null; then
      stop_pids
      cat "$log" >&2
      exit 1
    fi
    sleep 0.1
  done
  say
  exit 0
fi

trap 'kill $socat_pid 2>/dev/null || true' EXIT
say
mono "$exe" "$device" $run "$@" 2>&1 | tee -a "$log"
