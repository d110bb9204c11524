#!/bin/sh
# Makes the self-signed certificate of the SAP stand-in (127.0.0.1/localhost), writes the PFX it
# loads (no password) and trusts the certificate in the system store and in Mono's. Run as root.
# Usage: makecert.sh [pfx path, default /tmp/sapservice/sap.pfx]
set -e
pfx=${1:-/tmp/sapservice/sap.pfx}
dir=$(dirname "$pfx")
mkdir -p "$dir"
# DNS:127.0.0.1 too: Mono (BoringSSL) matches the host name only against DNS names.
openssl req -x509 -newkey rsa:2048 -nodes -days 825 -sha256 -subj "/CN=127.0.0.1" \
  -addext "subjectAltName=IP:127.0.0.1,DNS:127.0.0.1,DNS:localhost" -addext "basicConstraints=critical,CA:TRUE" \
  -addext "extendedKeyUsage=serverAuth" -keyout "$dir/sap.key" -out "$dir/sap.crt"
openssl pkcs12 -export -passout pass: -inkey "$dir/sap.key" -in "$dir/sap.crt" -out "$pfx"
cp "$dir/sap.crt" /usr/local/share/ca-certificates/kantar-sap-standin.crt
update-ca-certificates
cert-sync /etc/ssl/certs/ca-certificates.crt
