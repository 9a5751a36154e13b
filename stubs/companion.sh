#!/bin/sh
# Stand-in for the target's companion programs (Notification.exe, UpdateManager.exe, SCPClient.exe):
# stubs/setup-target.sh installs it under those names. It opens the window that the real program
# has (the file $PATCH_STANDIN_STATE/windows/<window name> holding its pid, as the user32 stand-in
# reads it) and waits on the pipe <window name>.msg until a message is posted to that window; then
# it notes the message in $PATCH_STANDIN_STATE/messages.log and closes.
case "$(basename "$0")" in
  Notification.exe) name=SOLLATRANotification_R5 ;;
  UpdateManager.exe) name=SOLLATRAUpdateManager_R5 ;;
  SCPClient.exe) name=OACCLIENT_WINDOW ;;
  *) echo "$0: no window name for this program" >&2; exit 2 ;;
esac
window="${PATCH_STANDIN_STATE:?}/windows/$name"
mkdir -p "${window%/*}"
rm -f "$window.msg"
mkfifo "$window.msg"
echo $$ > "$window"
read -r message < "$window.msg"
echo "$name $message" >> "$PATCH_STANDIN_STATE/messages.log"
rm -f "$window" "$window.msg"
