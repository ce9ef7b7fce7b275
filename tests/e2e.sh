#!/usr/bin/env bash
# End-to-end checks: starts the site with run.sh, drives it with curl as a browser would, stops it.
cd "$(dirname "$0")/.."
base=http://127.0.0.1:8080
tmp=$(mktemp -d)
jar=$tmp/cookies
db=src/MvcApplication5/App_Data/Database1.sqlite
run=e2e$$
pass=0 fail=0

# get PATH [curl args]: the answer's body, then a last line "<status> <redirect url>"
get() { page=$(curl -s -m 120 -b "$jar" -c "$jar" -w '\n%{http_code} %{redirect_url}' "$base$1" "${@:2}"); }
has() { if grep -q -- "$2" <<<"$page"; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAIL: $1"; tail -c 3000 <<<"$page"; fi; }
lacks() { if grep -q -- "$2" <<<"$page"; then fail=$((fail + 1)); echo "FAIL: $1"; else pass=$((pass + 1)); fi; }

set -m
./run.sh > "$tmp/site.log" 2>&1 &
site=$!
stop() {
    kill -- -$site
    sqlite3 $db "DELETE FROM Game_Info WHERE name LIKE '$run%'; DELETE FROM webpages_Membership WHERE UserId IN
        (SELECT UserId FROM UserProfile WHERE UserName = '$run'); DELETE FROM UserProfile WHERE UserName = '$run'"
    rm -rf "$tmp"
}
trap stop EXIT
for i in $(seq 180); do curl -sf -o /dev/null "$base/" && break; sleep 1; done

get /
has "home page welcomes" "Welcome to flash games.com"
get /Home/About
has "about page" "^200"
get /Home/Contact
has "contact page" "^200"

sqlite3 $db "INSERT INTO Game_Info (name, category, src_img, src_swf) VALUES
    ('$run-action', 'Action', '/$run.png', '/$run-a.swf'), ('$run-sport', 'Sport', '/$run.png', '/$run-s.swf')"
get "/Game/ViewGames?category=1"
has "Action lists its game" "$run-action"
lacks "Action leaves out the Sport game" "$run-sport"
get "/Game/ViewGames?category=9"
lacks "unknown category lists no game" "$run-"
get "/Game/Play?gamename=$run-action&src=/$run-a.swf"
has "play shows the name" "<h1>$run-action</h1>"
has "play embeds the swf" "<embed src=\"/$run-a.swf\""
get /Game/ViewImages
has "images page" "^200"

get /Admin
has "admin sends a visitor to log in" "^302 .*/Account/Login"
get /Account/Register -d "userName=$run&password=pw-$run"
has "register goes to admin" "^302 .*/Admin"
get /Admin
has "registered user reaches admin" "^200"
get /Account/Register -d "userName=$run&password=other"
has "a taken name is refused" "already taken"
rm "$jar"
get /Account/Login -d "userName=$run&password=wrong" -D -
has "a wrong password is refused" "password is wrong"
lacks "a wrong password sets no cookie" "ASPXAUTH"
get "/Account/Login?ReturnUrl=%2fAdmin" -d "userName=$run&password=pw-$run"
get /Admin
has "login reaches admin" "^200"

echo "$pass passed, $fail failed"
[ "$fail" -eq 0 ]
