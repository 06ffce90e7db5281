#!/bin/sh
# Runs COMMAND... beside the servers it talks to, started for this run only and stopped after it:
# - Debian's dovecot-imapd as the IMAP mailbox (user reports@pogo.example, the sample e-mails of
#   tests/data in its Maildir), with a self-signed certificate for localhost that Mono trusts for this
#   run only;
# - the update service's stand-in on 127.0.0.1:8477 (App.config's AppUpdateUri), offering version
#   $POGOLT_UPDATE_VERSION (default 2.0.0.0, this version: no update).
# Installs nothing (.ci/run and README say what to install).
#   stubs/run.sh dotnet test PogoLT.slnx
#   stubs/run.sh mono src/bin/Debug/net48/PogoLT.exe imap localhost reports@pogo.example pogo-imap-pass "Ralrora Report" 2026-11-01 2026-11-30 reports
set -e
ROOT=$(cd "$(dirname "$0")/.." && pwd)
T=$(mktemp -d) && chmod 755 "$T"
PIDS=
trap 'kill $PIDS 2>/dev/null; dovecot -c "$T/dovecot.conf" stop 2>/dev/null; rm -rf "$T"' EXIT
wait_for_port() {
    until python3 -c "import socket; socket.create_connection(('127.0.0.1', $1))" 2>/dev/null; do sleep 0.2; done
}
export POGOLT_IMAP_SERVER=localhost POGOLT_IMAP_USER=reports@pogo.example POGOLT_IMAP_PASSWORD=pogo-imap-pass

# Mono trusts certificates from this folder's store for this run only; app data (log, tokens) lives here too
export XDG_CONFIG_HOME="$T/config" XDG_DATA_HOME="$T/data"
openssl req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=localhost -addext subjectAltName=DNS:localhost \
    -keyout "$T/key.pem" -out "$T/cert.pem" 2>/dev/null
cert-sync --quiet --user "$T/cert.pem"

# IMAP: dovecot with its own config, one user, the sample e-mails as delivered mail
MAILDIR="$T/mail/$POGOLT_IMAP_USER/Maildir"
mkdir -p "$MAILDIR/cur" "$MAILDIR/new" "$MAILDIR/tmp"
n=0
for f in "$ROOT"/tests/data/*.eml; do n=$((n + 1)); cp "$f" "$MAILDIR/cur/$n.M0P0.pogolt:2,S"; done
chown -R 65534:65534 "$T/mail"
echo "$POGOLT_IMAP_USER:{PLAIN}$POGOLT_IMAP_PASSWORD" > "$T/users" && chmod 644 "$T/users"
cat > "$T/dovecot.conf" <<CONF
base_dir = $T/run
state_dir = $T/state
log_path = $T/dovecot.log
protocols = imap
listen = 127.0.0.1
ssl = required
ssl_cert = <$T/cert.pem
ssl_key = <$T/key.pem
auth_mechanisms = plain login
passdb {
  driver = passwd-file
  args = scheme=PLAIN username_format=%u $T/users
}
userdb {
  driver = static
  args = uid=65534 gid=65534 home=$T/mail/%u
}
mail_location = maildir:~/Maildir
service imap-login {
  inet_listener imap {
    port = 0
  }
  inet_listener imaps {
    address = 127.0.0.1
    port = 993
    ssl = yes
  }
}
CONF
dovecot -c "$T/dovecot.conf"

# Update service
python3 "$ROOT/stubs/update-standin/server.py" --port 8477 --version "${POGOLT_UPDATE_VERSION:-2.0.0.0}" \
    --uri https://updates.pogo.example/pogolt/PogoLT.application > "$T/update.log" 2>&1 &
PIDS="$PIDS $!"
wait_for_port 8477

cd "$ROOT"
"$@"
