#!/bin/bash
# 构建全部九个部分并运行全部测试；输出以 "N passed, N failed" 一行结束。
set -eo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build VELLEREN.sln -nologo -v:q -clp:NoSummary
cd tests/bin/Debug
set +e
# -noappdomain：测试在默认域中运行；另建的测试域在结束卸载时，Mono 偶尔与计时器线程死锁，进程不退出
mono xunit.console.exe Tests.dll -noshadow -noappdomain -nologo -parallel none 2>&1 | tee xunit.log
rc=${PIPESTATUS[0]}
set -e
line=$(grep -E 'Total: [0-9]+' xunit.log | tail -1)
total=$(echo "$line" | sed -E 's/.*Total: ([0-9]+).*/\1/')
failed=$(echo "$line" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
errors=$(echo "$line" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
skipped=$(echo "$line" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
echo "$((total - failed - errors - skipped)) passed, $((failed + errors)) failed"
[ "$rc" = 0 ] && [ -n "$line" ] && [ "$((failed + errors))" = 0 ]
