#!/usr/bin/env bash
# Starts the program the way a user runs it here: builds, starts every stand-in on 127.0.0.1 with a
# fresh data folder (KANTAR_RUN, default /tmp/kantar-run), creates the databases, lets the weighbridge
# program's stand-in set the registry value and UDL files, copies the example settings beside the exe,
# points the exe's mail settings at the SMTP stand-in, and starts the program (under Xvfb without a display).
set -euo pipefail
cd "$(dirname "$0")/.."
run=${KANTAR_RUN:-/tmp/kantar-run}
bash stubs/build.sh
dotnet build -nologo -v q KantarWinService.csproj > /dev/null
rm -rf "$run" && mkdir -p "$run"/{sql,pdf,resim,log,mail,flutter,sovos}
dll() { echo "stubs/$1/bin/Debug/net10.0/$2.dll"; }
sql=$(dll SqlServer SqlServer)
dotnet "$sql" run --data "$run/sql" --db KANTAR --file sql/kantar.sql
dotnet "$sql" run --data "$run/sql" --db AKILLI --file stubs/sql/akilli.sql
dotnet "$sql" run --data "$run/sql" --db KANTAR --file stubs/run/seed.sql
bash stubs/kantarprg/kantarprg.sh "$run/kantarprg" 14330 sa Kantar.123 KANTAR AKILLI
cp stubs/SovosService/registered.txt "$run/sovos/"
trap 'kill $(jobs -p) 2>/dev/null' EXIT
start() { local name=$1; shift; dotnet "$@" > "$run/log/$name.log" 2>&1 & }
start sql "$sql" serve --port 14330 --data "$run/sql" --user sa --password Kantar.123
start sap "$(dll SapService SapService)" 8443 sapuser sappass stubs/SapService/bin/sap.pfx stubs/SapService/orders.json
start dba "$(dll DbaService DbaService)" 8081 dbauser dbapass stubs/DbaService/dba-data.json "$run/dba-state.json"
start camera "$(dll Camera Camera)" 8082 admin Kam3ra
start sovos "$(dll SovosService SovosStub)" 8083 kantar gizli 9999999999 "$run/sovos/registered.txt"
start smtp "$(dll SmtpServer SmtpStub)" 2525 "$run/mail" kantar@yandex.com Gizli123
start mobile "$(dll MobileBackend MobileBackend)" 8084 "$run/flutter" FIRMA-0001
cp stubs/run/dbKantar.txt stubs/run/eposta.txt bin/Debug/net48/
sed -i 's|<network host="[^"]*" port="[^"]*" enableSsl="[^"]*" />|<network host="127.0.0.1" port="2525" enableSsl="false" />|' bin/Debug/net48/KantarWinService.exe.config
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/14330) 2>/dev/null && break; sleep 0.2; done
export MONO_IOMAP=all
if [ -n "${DISPLAY:-}" ]; then mono bin/Debug/net48/KantarWinService.exe; else xvfb-run -a mono bin/Debug/net48/KantarWinService.exe; fi
