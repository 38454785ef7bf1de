#!/bin/bash
# 003：在站点目录中启动更新程序（Xvfb 下），官方更新服务由替身 stubs/UpdateServer 在 127.0.0.1 上应答。
#   bash 003_CyvaTor/start.sh start [站点目录]   # 默认 001_VELLEREN/src；PORT=3366、DISPLAY_NO=93、PACKS=/tmp/cyvator-packs
#   bash 003_CyvaTor/start.sh stop
set -e
cd "$(dirname "$0")/.."
PORT="${PORT:-3366}"
DISPLAY_NO="${DISPLAY_NO:-93}"
PACKS="${PACKS:-/tmp/cyvator-packs}"
RUN="/tmp/cyvator-$PORT"
OUT=003_CyvaTor/bin/Debug
export MONO_IOMAP=all
case "$1" in
start)
    SITE="$(cd "${2:-001_VELLEREN/src}" && pwd)"
    mkdir -p "$RUN" "$PACKS"
    # 更新程序在站点目录中运行：它检查 bin/VELLEREN.dll 与 web.config，补丁包解到这里
    cp "$OUT"/*.exe "$OUT"/*.dll "$OUT"/*.config "$OUT"/libuser32.so "$SITE/"
    sed -i "s#http://127.0.0.1:[0-9]*/#http://127.0.0.1:$PORT/#" "$SITE/update.exe.config"
    # 程序找的是 web.config（Windows 不分大小写）；站点中的 Web.config 以链接提供
    if [ ! -e "$SITE/web.config" ] && [ -e "$SITE/Web.config" ]; then
        ln -s Web.config "$SITE/web.config"
    fi
    # 示例补丁包：VELLEREN_9.001.telbenia（比已装版本新），内容为一个说明文件
    if ! ls "$PACKS"/*.telbenia >/dev/null 2>&1; then
        mkdir -p "$RUN/pack"
        echo "示例补丁包" > "$RUN/pack/ServicePack.txt"
        csharp -r:"$SITE/update.exe" -e "TELBENIA.TELBENIACompress.Compress(\"$RUN/pack/\", \"$PACKS/VELLEREN_9.001.telbenia\");"
    fi
    mono stubs/UpdateServer/bin/UpdateServer.exe "$PORT" "$PACKS" > "$RUN/server.log" 2>&1 &
    echo $! > "$RUN/server.pid"
    Xvfb ":$DISPLAY_NO" -screen 0 1024x768x24 -nolisten tcp > "$RUN/xvfb.log" 2>&1 &
    echo $! > "$RUN/xvfb.pid"
    sleep 2
    (cd "$SITE" && DISPLAY=":$DISPLAY_NO" mono update.exe > "$RUN/app.log" 2>&1 & echo $! > "$RUN/app.pid")
    echo "更新程序在 DISPLAY=:$DISPLAY_NO 上；截图：DISPLAY=:$DISPLAY_NO import -window root /tmp/shot.png"
    ;;
stop)
    for p in app server xvfb; do
        [ -f "$RUN/$p.pid" ] && kill "$(cat "$RUN/$p.pid")" 2>/dev/null || true
        rm -f "$RUN/$p.pid"
    done
    ;;
*)
    echo "用法：$0 start [站点目录] | stop" >&2
    exit 2
    ;;
esac
