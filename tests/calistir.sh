#!/usr/bin/env bash
# Her şeyi derler, testlerin istediği yedekleri (stubs/) başlatır, testleri Xvfb altında mono ile
# koşturur ve "N passed, N failed" satırını yazar.
set -uo pipefail
cd "$(dirname "$0")/.."
dotnet build ZenvaBex.slnx -nologo -v q || exit 1

# SQL Server yerine geçen sunucu (stubs/SqlSunucu) testler boyunca 127.0.0.1:14330'da çalışır.
export ZB_SQL_PORT="${ZB_SQL_PORT:-14330}"
dotnet stubs/SqlSunucu/bin/Debug/net10.0/SqlSunucu.dll --port "$ZB_SQL_PORT" > sqlsunucu.log 2>&1 &
sunucu=$!
# Boş bir ekran numarasını Xvfb kendisi seçer ve hazır olunca -displayfd ile yazar.
ekran=$(mktemp)
Xvfb -displayfd 3 -screen 0 1280x900x24 -nolisten tcp 3>"$ekran" 2>/dev/null &
xvfb=$!
trap 'kill $sunucu $xvfb 2>/dev/null; wait $xvfb 2>/dev/null; rm -f "$ekran"' EXIT
for _ in $(seq 1 50); do grep -q "üzerinde" sqlsunucu.log 2>/dev/null && [ -s "$ekran" ] && break; sleep 0.2; done
export DISPLAY=":$(cat "$ekran")"

konsol="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
cikti=$(mktemp)
MONO_IOMAP=all mono "$konsol" tests/ZenvaBex.Tests/bin/Debug/net48/ZenvaBex.Tests.dll -noshadow -parallel none -appdomains denied 2>&1 | tee "$cikti"
sonuc=${PIPESTATUS[0]}

ozet=$(grep -E "Total: [0-9]+" "$cikti" | tail -1)
toplam=$(sed -E 's/.*Total: ([0-9]+).*/\1/' <<<"$ozet")
hata=$(sed -E 's/.*Errors: ([0-9]+).*/\1/' <<<"$ozet")
basarisiz=$(sed -E 's/.*Failed: ([0-9]+).*/\1/' <<<"$ozet")
atlanan=$(sed -E 's/.*Skipped: ([0-9]+).*/\1/' <<<"$ozet")
rm -f "$cikti"
if [ -z "$ozet" ]; then echo "0 passed, 1 failed"; exit 1; fi
echo "$((toplam - basarisiz - atlanan - hata)) passed, $((basarisiz + hata)) failed, $atlanan skipped"
exit "$sonuc"
