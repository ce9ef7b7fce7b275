#!/usr/bin/env bash
# End-to-end checks: starts run.sh, drives the site with curl, stops it.
cd "$(dirname "$0")/.."
base=http://127.0.0.1:8080
tmp=$(mktemp -d)
jar=$tmp/cookies
db=src/MvcApplication5/App_Data/Database1.sqlite
run=e2e$$
pass=0 fail=0

# get PATH [curl args]: the body, then "<status> <redirect url>"
get() { page=$(curl -s -m 120 -b "$jar" -c "$jar" -w '\n%{http_code} %{redirect_url}' "$base$1" "${@:2}"); }
ok() { if "${@:2}"; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAIL: $1"; fi; }
has() { ok "$1" grep -q -- "$2" <<<"$page"; }
lacks() { ok "$1" test -z "$(grep -- "$2" <<<"$page")"; }
# form PATH: get, and keep the page's anti-forgery field in $token
form() { get "$1"; token=$(grep -m1 -o 'Token" type="hidden" value="[^"]*' <<<"$page"); token=__RequestVerificationToken=${token##*\"}; }

set -m
./run.sh > "$tmp/site.log" 2>&1 &
site=$!
stop() {
    kill -- -$site
    sqlite3 $db "DELETE FROM Game_Info WHERE name LIKE '$run%'; DELETE FROM UserProfile WHERE UserName = '$run';
        DELETE FROM webpages_Membership WHERE UserId NOT IN (SELECT UserId FROM UserProfile)"
    rm -rf "$tmp" $(grep -ls $run src/MvcApplication5/Uploads/*)
}
trap stop EXIT
for i in $(seq 300); do curl -sf -o /dev/null "$base/" && break; sleep 1; done

get /
has "home page welcomes" "Welcome to flash games.com"
get /Home/About
has "about page" "^200"
get /Home/Contact
has "contact page" "^200"

get "/Game/Play?gamename=$run&src=/$run.swf"
has "play shows the name" "<h1>$run</h1>"
has "play embeds the swf" "<embed src=\"/$run.swf\""
get /Game/ViewImages
has "images page" "^200"

get /Admin
has "admin sends a visitor to log in" "^302 .*/Account/Login"
form /Account/Register
get /Account/Register -d "userName=$run&password=pw-$run&$token"
has "register goes to admin" "^302 .*/Admin"
get /Admin
has "registered user reaches admin" "^200"
form /Account/Register
get /Account/Register -d "userName=$run&password=other&$token"
has "a taken name is refused" "already taken"
rm "$jar"
form /Account/Login
get /Account/Login -d "userName=$run&password=wrong&$token" -D -
has "a wrong password is refused" "password is wrong"
lacks "a wrong password sets no cookie" "ASPXAUTH"
get "/Account/Login?ReturnUrl=%2fAdmin" -d "userName=$run&password=pw-$run&$token"
get /Admin
has "login reaches admin" "^200"

echo $run image > $tmp/$run.png
echo $run game > $tmp/$run.swf
form /Admin/InsertNewGame
get /Admin/Save -F $token -F name=$run-new -F category=Action -F files=@$tmp/$run.png -F files=@$tmp/$run.swf
has "a game with both files is added" "^200"
echo $run other > $tmp/$run.png
get /Admin/Save -F $token -F name=$run-two -F category=Puzzle -F files=@$tmp/$run.png -F files=@$tmp/$run.swf
id=$(sqlite3 $db "SELECT Id FROM Game_Info WHERE name = '$run-new'")
get "$(sqlite3 $db "SELECT src_img FROM Game_Info WHERE Id = $id")"
has "the image is served as uploaded, though another has its name" "^$run image"
get /Admin/Save -F $token -F name=$run-one -F category=Action -F files=@$tmp/$run.png
has "one file goes back to the form" "^302 .*/Admin/InsertNewGame"
get /Admin/Save -F $token -F name=$run-swf -F category=Action -F files=@$tmp/$run.swf -F files=@$tmp/$run.swf
has "a game file is refused as the image" "^415"
get "/Game/ViewGames?category=1"
has "Action lists its game" "$run-new"
lacks "Action leaves out the Puzzle game" "$run-two"
get "/Game/ViewGames?category=9"
lacks "unknown category lists no game" "$run-"
get /Admin/ViewAllGames
has "all games lists the added game" "DeleteGame?id=$id"
lacks "one file adds no game" "$run-one"
get "/Admin/SearchResult?SearchVal=Action"
has "search finds the game" "\"name\":\"$run-new\""
form "/Admin/UpdateGame?id=$id"
has "edit form" "value=\"$run-new\""
get /Admin/searchGame
has "search form" "SearchResult"
get "/Admin/UpdateConfirm?Id=$id&name=$run-edit"
has "an edit link changes nothing" "^404"
get /Admin/UpdateConfirm -d "Id=$id&name=$run-edit&category=Sport&$token"
get "/Game/ViewGames?category=2"
has "edit moves the game to Sport under its new name" "$run-edit"
get "/Admin/DeleteGame?id=$id"
has "a delete link deletes nothing" "^404"
form /Admin/ViewAllGames
get "/Admin/DeleteGame?id=$id" -d "$token"
get /Admin/ViewAllGames
lacks "delete removes the game" "$run-edit"

[ "$fail" -eq 0 ] || tail -n 20 "$tmp/site.log"
echo "$pass passed, $fail failed"
[ "$fail" -eq 0 ]
