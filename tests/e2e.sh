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
ok() { if "${@:2}"; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAIL: $1"; fi; }
has() { ok "$1" grep -q -- "$2" <<<"$page"; }
lacks() { ok "$1" test -z "$(grep -- "$2" <<<"$page")"; }

set -m
./run.sh > "$tmp/site.log" 2>&1 &
site=$!
stop() {
    kill -- -$site
    sqlite3 $db "DELETE FROM Game_Info WHERE name LIKE '$run%'; DELETE FROM UserProfile WHERE UserName = '$run';
        DELETE FROM webpages_Membership WHERE UserId NOT IN (SELECT UserId FROM UserProfile)"
    rm -rf "$tmp" $run.png $run.swf
}
trap stop EXIT
for i in $(seq 300); do curl -sf -o /dev/null "$base/" && break; sleep 1; done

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

echo image > $tmp/$run.png
echo game > $tmp/$run.swf
get /Admin/Save -F name=$run-new -F category=Action -F files=@$tmp/$run.png -F files=@$tmp/$run.swf
has "a game with both files is added" "^200"
ok "both files are saved" test -f $run.png -a -f $run.swf
get /Admin/Save -F name=$run-one -F category=Action -F files=@$tmp/$run.png
has "one file goes back to the form" "^302 .*/Admin/InsertNewGame"
id=$(sqlite3 $db "SELECT Id FROM Game_Info WHERE name = '$run-new'")
get /Admin/ViewAllGames
has "all games lists the added game" "DeleteGame?id=$id"
lacks "one file adds no game" "$run-one"
get "/Game/ViewGames?category=1"
has "Action lists the added game" "$run-new"
get "/Admin/SearchResult?SearchVal=Action"
has "search finds the game" "\"name\":\"$run-new\""
has "search counts the games" "\"count\":$(grep -o '"Id":' <<<"$page" | wc -l)}"
get /Admin/InsertNewGame
has "add form" 'name="files"'
get "/Admin/UpdateGame?id=$id"
has "edit form" "value=\"$run-new\""
get /Admin/searchGame
has "search form" "SearchResult"
get /Admin/UpdateConfirm -d "Id=$id&name=$run-edit&category=Sport"
get "/Game/ViewGames?category=2"
has "edit moves the game to Sport under its new name" "$run-edit"
get "/Admin/DeleteGame?id=$id"
get /Admin/ViewAllGames
lacks "delete removes the game" "$run-edit"

[ "$fail" -eq 0 ] || tail -n 20 "$tmp/site.log"
echo "$pass passed, $fail failed"
[ "$fail" -eq 0 ]
