#!/usr/bin/env bash
# Installs what the project needs beside the .NET SDK: Mono, its ASP.NET FastCGI host and nginx, from
# Debian's packages.
set -euo pipefail
sudo=""
[ "$(id -u)" = 0 ] || sudo=sudo
$sudo apt-get update -qq
DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y -qq mono-runtime libmono-system-web-services4.0-cil mono-fastcgi-server4 nginx-light curl >/dev/null
