#!/usr/bin/env bash
# Stand-in for the USB token: a test certificate with its RSA key in Mono's CurrentUser My store, its
# subject carrying the tax code (UID=MST:...). Made only when the store holds none with an MST marker.
# Also makes the registry key folder that Windows always has (HKCU\...\CurrentVersion\Run).
# Usage: stubs/token.sh [tax code]   (default 0101234567)
set -e
mkdir -p ~/.mono/registry/CurrentUser/software/microsoft/windows/currentversion/run
if certmgr -list -c My 2>/dev/null | grep -q 'MST:'; then exit 0; fi
mst=${1:-0101234567}
dir=$(mktemp -d)
openssl req -x509 -newkey rsa:2048 -nodes -days 1095 -keyout "$dir/key.pem" -out "$dir/cert.pem" \
  -subj "/UID=MST:$mst/O=Công ty TNHH Thử Nghiệm/CN=Công ty TNHH Thử Nghiệm" -utf8 2>/dev/null
openssl pkcs12 -export -in "$dir/cert.pem" -inkey "$dir/key.pem" -out "$dir/token.pfx" -passout pass:token \
  -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1
openssl x509 -in "$dir/cert.pem" -outform DER -out "$dir/token.cer"
certmgr -importKey -c -p token My "$dir/token.pfx" >/dev/null
certmgr -add -c My "$dir/token.cer" >/dev/null
rm -rf "$dir"
