#!/bin/bash
# 使い方: ./run.sh test   ビルドしてテストを実行
#         ./run.sh start  プログラムを起動
# どちらも MariaDB を起動してスキーマと共用APIキー(スタンドイン)を入れ、
# Selling Partner API のスタンドイン (stubs/spapi, 127.0.0.1:18080) を起動する。
set -euo pipefail
cd "$(dirname "$0")"

service mariadb start > /dev/null
mysql < src/common/schema.sql
mysql < stubs/spapi/seed.sql

dotnet build stubs/spapi -nologo -v q
dotnet stubs/spapi/bin/Debug/net10.0/spapi.dll 18080 &
trap "kill $! 2> /dev/null" EXIT
for i in $(seq 100); do (echo > /dev/tcp/127.0.0.1/18080) 2> /dev/null && break; sleep 0.2; done

# Windows Explorer のスタンドイン
export PATH="$PWD/stubs/explorer:$PATH"

case "${1:-}" in
    test)
        dotnet build tests/amazonproduct.Tests -nologo -v q
        xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/amazonproduct.Tests/bin/Debug/net48/amazonproduct.Tests.dll
        ;;
    start)
        dotnet build src/amazonproduct -nologo -v q
        if [ -n "${DISPLAY:-}" ]; then
            mono src/amazonproduct/bin/Debug/net48/amazonproduct.exe
        else
            xvfb-run -a mono src/amazonproduct/bin/Debug/net48/amazonproduct.exe
        fi
        ;;
    *)
        echo "usage: $0 test|start" >&2
        exit 2
        ;;
esac
