#!/bin/bash
# Starts ./run.sh, runs the page's cases over HTTP, stops what it started and prints "N passed, N failed".
cd "$(dirname "$0")"
rm -f src/App_Data/ErrorLog.txt
./run.sh > /tmp/netnetsso-run.log 2>&1 &
trap "kill $!" EXIT
page=http://127.0.0.1:8080/NetNetSSO.aspx
for i in $(seq 180); do curl -sf -o /dev/null --max-time 60 $page && break; sleep 1; done
pass=0 fail=0
check() { if eval "$2"; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAILED: $1"; fi; }
rows() { python3 -c 'import sqlite3; [print(*r, sep="|") for r in sqlite3.connect("stubs/WebAdmin.db").execute("SELECT sUserId, sSessionId, sGroupId FROM WADietSession")]'; }
sign_in() { before=$(rows | wc -l); response=$(curl -s -i "$page?$1"); added=$(rows | tail -n +$((before + 1))); }
redirected() { grep -q '^HTTP/1.1 302' <<< "$response" && grep -q $'^Location: /NetNetAllied.aspx?MenuId=201&SubMenuId=\r$' <<< "$response"; }

sign_in 'UserId=U1001&tkn=tkn-1001'
cookie=$(grep -o 'ASP.NET_SessionId=[0-9A-Z]*' <<< "$response" | cut -d= -f2)
check 'a good token redirects to the menu page' redirected
check 'a good token stores the sign-in with the group and the session id' '[[ $added =~ ^U1001\|$cookie[0-9]{6}\|ADMIN$ ]]'

sign_in 'UserId=U1001&tkn=wrong'
check 'a wrong token shows the message of the service and stores nothing' 'grep -q ">Invalid token</span>" <<< "$response" && [ -z "$added" ]'

sign_in 'UserId=U1001'
check 'a link without tkn shows Error in Login' 'grep -q ">Error in Login</span>" <<< "$response"'

sign_in 'UserId=U2002&tkn=tkn-2002'
check 'a user whom the database lacks is signed in with an empty group' 'redirected && [[ $added =~ ^U2002\|[0-9A-Z]+[0-9]{6}\|$ ]]'

pkill -f stubs/sqlserver.py
sign_in 'UserId=U1001&tkn=tkn-1001'
check 'without the database the page shows Error in Login and logs the error' 'grep -q ">Error in Login</span>" <<< "$response" && grep -q WASetSessionID src/App_Data/ErrorLog.txt'

echo "$pass passed, $fail failed"
[ $fail = 0 ] || { tail -20 /tmp/netnetsso-run.log; exit 1; }
