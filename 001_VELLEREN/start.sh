#!/bin/bash
# 001 站点的启动与停止：Mono 的 FastCGI ASP.NET 主机（fastcgi-mono-server4）在 nginx 之后，只听 127.0.0.1。
#   bash 001_VELLEREN/start.sh start     # 端口取 PORT（默认 8080）
#   bash 001_VELLEREN/start.sh stop
# 数据库：数据目录中没有 VELLEREN.db 时，按文件名顺序执行 App_Data/*.sql 建一个新库（CreateDb.cs）。
# DATA_DIR 可指向另一个数据目录（测试用它得到新库），默认为站点的 App_Data；经环境变量
# SqliteDataPath 交给 OleDb 替身（stubs/OleDb/DatabaseFiles.cs）。
set -e
HERE="$(cd "$(dirname "$0")" && pwd)"
SITE="$HERE/src"
PORT="${PORT:-8080}"
RUN="${RUN_DIR:-/tmp/velleren-001-$PORT}"
DATA_DIR="${DATA_DIR:-$SITE/App_Data}"
DB_FILE="$DATA_DIR/VELLEREN.db"
export MONO_IOMAP=all

stop() {
    for p in nginx fastcgi xvfb; do
        if [ -f "$RUN/$p.pid" ]; then
            kill "$(cat "$RUN/$p.pid")" 2>/dev/null || true
            rm -f "$RUN/$p.pid"
        fi
    done
    rm -f "$RUN/fcgi.sock"
}

start() {
    stop
    mkdir -p "$RUN/logs" "$RUN/tmp" "$DATA_DIR"
    if [ ! -s "$DB_FILE" ]; then
        # 经站点 bin/VELLEREN.dll 中的 OleDb 替身执行 App_Data/*.sql（见 CreateDb.cs）
        mcs -nologo -out:"$RUN/CreateDb.exe" -r:site="$SITE/bin/VELLEREN.dll" -r:System.Data "$HERE/CreateDb.cs"
        SqliteDataPath="$DATA_DIR" MONO_PATH="$SITE/bin" mono "$RUN/CreateDb.exe" \
            "Provider=SQLOLEDB;Server=127.0.0.1;Database=VELLEREN" "$SITE"/App_Data/*.sql \
            || { rm -f "$DB_FILE"; echo "建库失败" >&2; exit 1; }
    fi
    user=""
    [ "$(id -u)" = 0 ] && user="user root;"
    # 站点中每个页面、处理程序、服务文件的地址，不分大小写（nginx.conf 的 map 用）
    (cd "$SITE" && find . \( -name '*.aspx' -o -name '*.ashx' -o -name '*.asmx' \) -not -path './bin/*' -not -path './obj/*') \
        | awk '{ p = substr($0, 2); k = p; gsub(/\./, "\\.", k); print "~*^" k "$ " p ";" }' > "$RUN/site-files.conf"
    cat > "$RUN/nginx.conf" <<EOF
$user
daemon on;
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/logs/error.log;
events { worker_connections 64; }
http {
    include /etc/nginx/mime.types;
    access_log $RUN/logs/access.log;
    client_body_temp_path $RUN/tmp/body;
    fastcgi_temp_path $RUN/tmp/fastcgi;
    proxy_temp_path $RUN/tmp/proxy;
    uwsgi_temp_path $RUN/tmp/uwsgi;
    scgi_temp_path $RUN/tmp/scgi;
    map \$uri \$site_file {
        default "";
        include $RUN/site-files.conf;
    }
    client_max_body_size 40m;
    server {
        listen 127.0.0.1:$PORT;
        root $SITE;
        index Default.aspx default.aspx;
        # IIS 不分文件名的大小写，程序的链接也不分（Error.aspx 与 error.aspx、teacherleft.aspx 等）；Mono 只在
        # 页面编译过后才不分，故按站点中的页面文件改写请求的地址
        if (\$site_file) { rewrite ^ \$site_file last; }
        location ~ /(bin|obj|App_Data)/ { deny all; }
        location ~* \.config$ { deny all; }
        location / {
            fastcgi_pass unix:$RUN/fcgi.sock;
            include /etc/nginx/fastcgi_params;
            fastcgi_index Default.aspx;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_read_timeout 300;
        }
    }
}
EOF
    # 打印预览（Report/GetPreview）以 WinForms 的打印引擎画页，要有 X 显示：没有 DISPLAY 时起一个 Xvfb
    if [ -z "$DISPLAY" ] && command -v Xvfb >/dev/null; then
        rm -f "$RUN/xvfb.display"
        Xvfb -displayfd 3 -nolisten tcp 3> "$RUN/xvfb.display" > "$RUN/logs/xvfb.out" 2>&1 &
        echo $! > "$RUN/xvfb.pid"
        for i in $(seq 1 50); do [ -s "$RUN/xvfb.display" ] && break; sleep 0.1; done
        export DISPLAY=":$(cat "$RUN/xvfb.display")"
    fi
    cd "$SITE"
    # 页面的编译结果放在本次运行的目录（TMPDIR），同一站点目录上的几个站点不共用 /tmp 下的编译目录
    SqliteDataPath="$DATA_DIR" TMPDIR="$RUN/tmp" nohup fastcgi-mono-server4 /applications=/:"$SITE" /socket=unix:"$RUN/fcgi.sock" \
        /logfile="$RUN/logs/fastcgi.log" /loglevels=Standard > "$RUN/logs/fastcgi.out" 2>&1 &
    echo $! > "$RUN/fastcgi.pid"
    for i in $(seq 1 100); do [ -S "$RUN/fcgi.sock" ] && break; sleep 0.1; done
    chmod 666 "$RUN/fcgi.sock" 2>/dev/null || true
    nginx -p "$RUN" -c "$RUN/nginx.conf"
    echo "001 已启动：http://127.0.0.1:$PORT/"
}

case "$1" in
    start) start ;;
    stop) stop; echo "001 已停止" ;;
    *) echo "用法：$0 start|stop（端口取 PORT，默认 8080）" >&2; exit 2 ;;
esac
