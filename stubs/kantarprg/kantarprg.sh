#!/usr/bin/env bash
# Stand-in for the weighbridge program (kantarprg): it sets the registry value kantarprg
# (HKCU\Software\KantarWinService, kept by Mono under ~/.mono/registry) to its folder and writes
# BAGLAN.UDL (main database) and EKBAGLAN.UDL (partner program's database) there, pointed at the
# SQL stand-in. An empty user and password write integrated-security UDL files.
#   kantarprg.sh FOLDER PORT USER PASSWORD [DB=KANTAR] [EKDB=AKILLI]
# Weighings and users are recorded as the weighbridge program does, in the database, through the
# SQL stand-in's script runner, e.g.
#   dotnet stubs/SqlServer/bin/Debug/net10.0/SqlServer.dll run --data DATA --db KANTAR --sql \
#     "INSERT INTO KNT_BASF (KODU, ADI, ADISOYAD, SICILNO, DELETED) VALUES ('1', 'operator', 'Ali Veli', '12345678901', 0)"
#   ... --sql "INSERT INTO KNT_CIKIS (MAK, PLK, TAR1, SAAT1, TAR2, SAAT2, CINS, MUS, KODU, KODU1, KODU2, KASA, ACK, TART1, TART2, NET, KULLANICIREF, GUID)
#     VALUES ('1001', '06ABC123', GETDATE(), '10:00:00', GETDATE(), '10:20:00', 'KUM', 'ALICI AS', 'satis', 'M1', 'C1', 'K1', 'S-1', 30000, 12000, 18000, '1', 'g-1001')"
# (or --file weighings.sql; a password must not contain ';' or '=', which the UDL line cannot hold).
set -euo pipefail
[ $# -ge 4 ] || { echo "usage: $0 FOLDER PORT USER PASSWORD [DB] [EKDB]" >&2; exit 2; }
dir=$(realpath -m "$1"); port=$2; user=$3; pass=$4; db=${5:-KANTAR}; ekdb=${6:-AKILLI}
mkdir -p "$dir"
reg="$HOME/.mono/registry/CurrentUser/software/kantarwinservice"
mkdir -p "$reg"
esc=$(printf '%s' "$dir" | sed 's/&/\&amp;/g; s/</\&lt;/g; s/>/\&gt;/g')
printf '<values>\n<value name="kantarprg"\ntype="string">%s</value>\n</values>\n' "$esc" > "$reg/values.xml"
udl() { # file, database: UTF-16LE with BOM and CRLF lines, as Windows writes .UDL files
    if [ -z "$user" ] && [ -z "$pass" ]; then
        line="Provider=SQLOLEDB.1;Integrated Security=SSPI;Persist Security Info=False;Initial Catalog=$2;Data Source=127.0.0.1,$port"
    else
        line="Provider=SQLOLEDB.1;Password=$pass;Persist Security Info=True;User ID=$user;Initial Catalog=$2;Data Source=127.0.0.1,$port"
    fi
    { printf '\xff\xfe'; printf '[oledb]\r\n; Everything after this line is an OLE DB initstring\r\n%s\r\n' "$line" | iconv -f UTF-8 -t UTF-16LE; } > "$dir/$1"
}
udl BAGLAN.UDL "$db"
udl EKBAGLAN.UDL "$ekdb"
echo "kantarprg: $dir (registry $reg/values.xml)"
