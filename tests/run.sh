#!/usr/bin/env bash
# Builds the library and runs its tests. Installs the Debian packages they need, maps the test
# host names to 127.0.0.1 in /etc/hosts, and runs the test RTMP server (nginx with its RTMP
# module, playing tests/data on 127.0.0.1:19350) for the length of the run. Run as root.
set -eu
cd "$(dirname "$0")/.."

packages="mono-devel libgdiplus rtmpdump nginx libnginx-mod-rtmp"
if ! dpkg -s $packages >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $packages
fi

for host in www.google.com www.vimeo.com www.youtube.com www.youporn.com; do
    grep -q "^127.0.0.1 $host\$" /etc/hosts || echo "127.0.0.1 $host" >> /etc/hosts
done

rtmp=$(mktemp -d)
cat > "$rtmp/nginx.conf" <<CONF
load_module /usr/lib/nginx/modules/ngx_rtmp_module.so;
daemon off;
pid $rtmp/nginx.pid;
events {}
rtmp { server { listen 127.0.0.1:19350; application play { play $PWD/tests/data; } } }
CONF
nginx -e "$rtmp/error.log" -p "$rtmp" -c "$rtmp/nginx.conf" &
trap 'kill $! 2>/dev/null; rm -rf "$rtmp"' EXIT
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/19350) 2>/dev/null && break; sleep 0.2; done

dotnet test tests/Program.Tests
