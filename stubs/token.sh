#!/usr/bin/env bash
# Stand-in for the USB token: a test certificate with its RSA key in Mono's CurrentUser My store, its
# subject carrying the tax code (UID=MST:...). Made only when the store holds none with an MST marker.
# The key is made again while its d, dp, dq or qinv is shorter than full length: Mono's btls drops such a key.
# Also makes the registry key folder that Windows always has (HKCU\...\CurrentVersion\Run).
# Usage: stubs/token.sh [tax code]   (default 0101234567)
set -e
mkdir -p ~/.mono/registry/CurrentUser/software/microsoft/windows/currentversion/run
if certmgr -list -c My 2>/dev/null | grep -q 'MST:'; then exit 0; fi
mst=${1:-0101234567}
dir=$(mktemp -d)
while openssl genrsa -traditional -out "$dir/key.pem" 2048 2>/dev/null && openssl asn1parse -in "$dir/key.pem" |
  awk '{ split($0, f, "l="); l = f[3] + 0 } NR == 5 && l < 256 || NR >= 8 && NR <= 10 && l < 128 { short = 1 } END { exit !short }'
do :; done
openssl req -x509 -new -key "$dir/key.pem" -days 1095 -out "$dir/cert.pem" \
  -subj "/UID=MST:$mst/O=Công ty TNHH Thử Nghiệm/CN=Công ty TNHH Thử Nghiệm" -utf8 2>/dev/null
openssl pkcs12 -export -in "$dir/cert.pem" -inkey "$dir/key.pem" -out "$dir/token.pfx" -passout pass:token \
  -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1
openssl x509 -in "$dir/cert.pem" -outform DER -out "$dir/token.cer"
certmgr -importKey -c -p token My "$dir/token.pfx" >/dev/null
certmgr -add -c My "$dir/token.cer" >/dev/null
rm -rf "$dir"
