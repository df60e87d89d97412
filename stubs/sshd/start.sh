#!/usr/bin/env bash
# Stand-in for the SSH relay of remote web access: Debian's OpenSSH server on 127.0.0.1 with a test
# user and key, allowing remote (-R) forwards to the relay's loopback only.
# Usage: bash stubs/sshd/start.sh [PORT (2222)] [FOLDER (/tmp/talratra-relay)] [sshd options, e.g. -D]
# The folder gets: host_key(.pub) (the relay's host key: RemoteWs:RelayHostKey), user_key (the
# private key the backend hands out as registration.json's sshPrivateKey), sshd_config, sshd.log.
# The test user is "relay" (a RemoteWs command's CompactSessionId). Needs root.
set -euo pipefail
port=${1:-2222}
dir=${2:-/tmp/talratra-relay}
shift $(( $# < 2 ? $# : 2 ))
user=relay

[ -x /usr/sbin/sshd ] || { apt-get update -qq && apt-get install -y -qq openssh-server openssh-client; }
mkdir -p "$dir" /run/sshd
# '*' (not the default '!') leaves the account usable for key logins without PAM.
id -u "$user" >/dev/null 2>&1 || useradd -m -s /bin/sh -p '*' "$user"
[ -f "$dir/host_key" ] || ssh-keygen -q -t ecdsa -b 256 -N '' -C '' -f "$dir/host_key"
[ -f "$dir/user_key" ] || ssh-keygen -q -t ed25519 -N '' -C relay -f "$dir/user_key"
cp "$dir/user_key.pub" "$dir/authorized_keys"
cat > "$dir/sshd_config" <<CONFIG
Port $port
ListenAddress 127.0.0.1
HostKey $dir/host_key
PidFile $dir/sshd.pid
AuthorizedKeysFile $dir/authorized_keys
StrictModes no
UsePAM no
PasswordAuthentication no
KbdInteractiveAuthentication no
AllowUsers $user
AllowTcpForwarding remote
GatewayPorts no
PermitTTY no
X11Forwarding no
ClientAliveInterval 10
CONFIG
echo "Relay on 127.0.0.1:$port, host key: $(cut -d' ' -f1,2 "$dir/host_key.pub"), user key: $dir/user_key"
exec /usr/sbin/sshd -f "$dir/sshd_config" -E "$dir/sshd.log" "$@"
