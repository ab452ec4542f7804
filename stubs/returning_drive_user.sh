#!/usr/bin/env bash
# Prepares, under the current folder, what a returning Google Drive user has: the app's client_secret.json and a
# stored token in GoogleDriveClient's FileDataStore. With MONO_IOMAP=all, the client's "c:\Program Files\UCloud\..."
# is the folder "c:/Program Files/UCloud" here. Mono reads the store's path, which mixes \ and /, both as that
# folder and as one named "c:\Program Files\UCloud\.credentials": the second is a link to the first. Google's first
# consent needs its sign-in server and a browser, which can't be had here; the token only has to reach the Drive
# stand-in, which takes any. The token is fresh: it lasts an hour.
set -eu
store="c:/Program Files/UCloud/.credentials/ucloud.json"
mkdir -p "$store"
ln -sfn "c:/Program Files/UCloud/.credentials" 'c:\Program Files\UCloud\.credentials'
cat > "c:/Program Files/UCloud/client_secret.json" <<'JSON'
{"installed":{"client_id":"ucloud.apps.googleusercontent.com","client_secret":"ucloud-secret","auth_uri":"https://accounts.google.com/o/oauth2/auth","token_uri":"https://oauth2.googleapis.com/token","redirect_uris":["http://localhost"]}}
JSON
cat > "$store/Google.Apis.Auth.OAuth2.Responses.TokenResponse-user" <<JSON
{"access_token":"ya29.$(cat /proc/sys/kernel/random/uuid)","token_type":"Bearer","expires_in":3599,"refresh_token":"1//refresh","Issued":"$(date +%FT%T)","IssuedUtc":"$(date -u +%FT%TZ)"}
JSON
