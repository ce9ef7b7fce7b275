#!/usr/bin/env bash
# End-to-end checks: starts the site with run.sh, drives it with curl as a browser would, stops it.
cd "$(dirname "$0")/.."
base=http://127.0.0.1:8080
tmp=$(mktemp -d)
jar=$tmp/cookies
pass=0 fail=0

# get PATH [curl args]: the answer's body, then a last line "<status> <redirect url>"
get() { page=$(curl -s -m 120 -b "$jar" -c "$jar" -w '\n%{http_code} %{redirect_url}' "$base$1" "${@:2}"); }
has() { if grep -q -- "$2" <<<"$page"; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAIL: $1"; fi; }
lacks() { if grep -q -- "$2" <<<"$page"; then fail=$((fail + 1)); echo "FAIL: $1"; else pass=$((pass + 1)); fi; }

setsid ./run.sh > "$tmp/site.log" 2>&1 &
site=$!
trap 'kill -- -$site; rm -rf "$tmp"' EXIT
for i in $(seq 180); do curl -sf -o /dev/null "$base/" && break; sleep 1; done

get /
has "home page welcomes" "Welcome to flash games.com"
get /Home/About
has "about page" "^200"
get /Home/Contact
has "contact page" "^200"

echo "$pass passed, $fail failed"
[ "$fail" -eq 0 ]
