#!/usr/bin/env bash
# Starts the SNMP printer stand-in: Debian's snmpsim serving the .snmprec files of this folder on
# 127.0.0.1:${SNMPSIM_PORT:-1161}. v1/v2c community = file name (public = office printer, zebra,
# designjet); v3 user talratra, SHA auth "authpass123", AES-128 priv "privpass123" (v3 context name
# = the file's snmpsim context, see the log). Returns once the agent answers; log in $LOG.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
port="${SNMPSIM_PORT:-1161}"
LOG="${LOG:-/tmp/snmpsim-$port.log}"
command -v snmpsimd >/dev/null || { echo "snmpsimd missing: apt-get install -y snmpsim" >&2; exit 1; }
if ! python3 -c 'import socket,sys; socket.socket(socket.AF_INET, socket.SOCK_DGRAM).bind(("127.0.0.1", int(sys.argv[1])))' "$port" 2>/dev/null; then
  echo "127.0.0.1:$port is taken already (snmpsim running?)"; exit 0
fi
rm -f "$LOG"
as_user=()
if [ "$(id -u)" = 0 ]; then as_user=(--process-user=nobody --process-group=nogroup); fi
cache="$(mktemp -d /tmp/snmpsim-cache.XXXXXX)"
chmod 777 "$cache"
nohup snmpsimd --data-dir="$here" --cache-dir="$cache" --agent-udpv4-endpoint="127.0.0.1:$port" \
  --v3-user=talratra --v3-auth-key=authpass123 --v3-auth-proto=SHA --v3-priv-key=privpass123 --v3-priv-proto=AES \
  "${as_user[@]}" --logging-method=file:"$LOG" >/dev/null 2>&1 &
echo $! > "/tmp/snmpsim-$port.pid"
for _ in $(seq 1 100); do
  if grep -q "Listening at UDP/IPv4 endpoint 127.0.0.1:$port" "$LOG" 2>/dev/null; then sleep 0.5; exit 0; fi
  sleep 0.2
done
echo "snmpsim did not start, see $LOG" >&2
exit 1
