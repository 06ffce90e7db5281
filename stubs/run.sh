#!/bin/sh
# Runs COMMAND... beside the servers it talks to, started for this run only and stopped after it:
# - Debian's dovecot-imapd as the IMAP mailbox (user reports@pogo.example, the sample e-mails of
#   tests/data in its Maildir), with a self-signed certificate for localhost that Mono trusts for this
#   run only;
# - the Google stand-in (stubs/google-standin) on 127.0.0.1:443 for Google's sign-in and Gmail hosts,
#   which the command sees mapped to 127.0.0.1 through a hosts file bind-mounted over /etc/hosts in
#   its own mount namespace, with a certificate from a CA made for this run that Mono trusts for this
#   run only; the Gmail user reports@pogo.example holds the same sample e-mails, and the app's token
#   folder holds an expired token with a refresh token, as an earlier consent would have left it;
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
export POGOLT_GMAIL_USER=reports@pogo.example

# Mono trusts certificates from this folder's store for this run only; app data (log, tokens) lives here too
export XDG_CONFIG_HOME="$T/config" XDG_DATA_HOME="$T/data"
GOOGLE_HOSTS="accounts.google.com oauth2.googleapis.com www.googleapis.com gmail.googleapis.com"
openssl req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=localhost -addext subjectAltName=DNS:localhost \
    -keyout "$T/key.pem" -out "$T/cert.pem" 2>/dev/null
openssl req -x509 -newkey rsa:2048 -nodes -days 2 -subj "/CN=Pogo LT run CA" -keyout "$T/ca.key" -out "$T/ca.pem" 2>/dev/null
openssl req -newkey rsa:2048 -nodes -subj /CN=accounts.google.com -keyout "$T/google.key" -out "$T/google.csr" 2>/dev/null
echo "subjectAltName=DNS:$(echo $GOOGLE_HOSTS | sed 's/ /,DNS:/g')" > "$T/google.ext"
openssl x509 -req -in "$T/google.csr" -CA "$T/ca.pem" -CAkey "$T/ca.key" -CAcreateserial -days 2 \
    -extfile "$T/google.ext" -out "$T/google.pem" 2>/dev/null
cat "$T/cert.pem" "$T/ca.pem" > "$T/trust.pem"
cert-sync --quiet --user "$T/trust.pem"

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

# Google: the stand-in, the hosts file, and the token of an earlier consent (expired: it is refreshed)
REFRESH_TOKEN="1//standin-seed-$(od -An -N12 -tx1 /dev/urandom | tr -d ' \n')"
python3 "$ROOT/stubs/google-standin/server.py" --cert "$T/google.pem" --key "$T/google.key" --mail-dir "$ROOT/tests/data" \
    --user "$POGOLT_GMAIL_USER" --refresh-token "$REFRESH_TOKEN" > "$T/google.log" 2>&1 &
PIDS="$PIDS $!"
cp /etc/hosts "$T/hosts" && echo "127.0.0.1 $GOOGLE_HOSTS" >> "$T/hosts"
mkdir -p "$XDG_DATA_HOME/pogolt/token.json"
cat > "$XDG_DATA_HOME/pogolt/token.json/Google.Apis.Auth.OAuth2.Responses.TokenResponse-user" <<TOKEN
{"access_token":"ya29.expired","token_type":"Bearer","expires_in":3599,"refresh_token":"$REFRESH_TOKEN",
 "scope":"https://www.googleapis.com/auth/gmail.readonly","Issued":"2026-01-01T00:00:00Z","IssuedUtc":"2026-01-01T00:00:00Z"}
TOKEN
wait_for_port 443

# Update service
python3 "$ROOT/stubs/update-standin/server.py" --port 8477 --version "${POGOLT_UPDATE_VERSION:-2.0.0.0}" \
    --uri https://updates.pogo.example/pogolt/PogoLT.application > "$T/update.log" 2>&1 &
PIDS="$PIDS $!"
wait_for_port 8477

cd "$ROOT"
unshare -m sh -c 'mount --bind "$0" /etc/hosts && exec "$@"' "$T/hosts" "$@"
