#!/usr/bin/env bash
# Starts SignUSBToken as its users run it, with the stand-ins of stubs/ for what this machine lacks
# (see README). Safe to run again: what is already prepared or running is left as it is.
set -e
cd "$(dirname "$0")"
dotnet build -v q --nologo src/SignUSBToken.csproj >/dev/null
dotnet build -v q --nologo stubs/Stubs/Stubs.csproj >/dev/null
# The USB token's stand-in certificate and the registry key Windows always has.
bash stubs/token.sh
listening() { (exec 3<>/dev/tcp/127.0.0.1/"$1") 2>/dev/null; }
mkdir -p run
for server in "portal 44380" "lookup 44381"; do
  set -- $server
  listening "$2" || nohup mono stubs/Stubs/bin/Debug/net48/Stubs.exe "$1" "$2" > "run/$1.log" 2>&1 &
done
for i in $(seq 100); do listening 44380 && listening 44381 && break; sleep 0.2; done
# The lookup sites' stand-in made its test CA when it first started: trust it for the program.
cert-sync --quiet --user ~/.local/share/stubs-lookup/ca.pem
if listening 44332; then echo "SignUSBToken is already running (port 44332)"; exit 0; fi
export http_proxy=http://127.0.0.1:44381 no_proxy=127.0.0.1,localhost
exec mono src/bin/Debug/net48/SignUSBToken.exe
