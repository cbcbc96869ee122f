#!/bin/bash
# Builds the data-access replacement, starts the SQL Server stand-in, fastcgi-mono-server4 with the page (/)
# and the SSO stand-in (/sso), and nginx on 127.0.0.1:8080; stops them all when it is stopped.
cd "$(dirname "$0")"
mkdir -p src/bin
mcs -t:library -r:System.Data -out:src/bin/Microsoft.Practices.EnterpriseLibrary.Data.dll stubs/EnterpriseLibrary.Data.cs || exit 1
trap 'kill $(jobs -p) 2>/dev/null' EXIT
trap exit INT TERM
python3 stubs/sqlserver.py src/App_Data/WebAdmin.sql stubs/WebAdmin.sample.sql stubs/WebAdmin.db &
fastcgi-mono-server4 --applications=/:src,/sso:stubs/sso --socket=tcp:127.0.0.1:9000 &
nginx -p "$PWD/" -c nginx.conf &
wait
