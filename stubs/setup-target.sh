#!/usr/bin/env bash
# Stand-in for an installed ODMS 6.2.0.0 (the target of stubs/example): makes INSTALL_DIR with the
# DictationCore.dll that the example patch replaces and the companion programs Notification.exe and
# UpdateManager.exe (stubs/companion.sh), writes the Install keys (Path, Version) that AppODMSDM and
# AppODMSTM read and the setting the example patch changes, and installs the services UA_Service and
# Minoza DVR Service, running, in the advapi32 stand-in's state. Mono keeps the registry in files:
# under $MONO_REGISTRY_PATH when that is set. The pause at the end lets the timer thread that Mono's
# registry starts to save each key settle before csharp exits; were it aborted while sorting its
# timers, csharp would crash.
set -euo pipefail
source "$(dirname "$0")/env.sh"
dir=${1:?usage: stubs/setup-target.sh INSTALL_DIR}
mkdir -p "$dir"
dir=$(cd "$dir" && pwd)
printf 'DictationCore 6.2.0.0\n' > "$dir/DictationCore.dll"
cp "$stubs/companion.sh" "$dir/Notification.exe"
cp "$stubs/companion.sh" "$dir/UpdateManager.exe"

key='HKEY_LOCAL_MACHINE\SOFTWARE\MINOZA\ODMSR6'
csharp -e "
foreach (string module in new[] { \"Dictation Module\", \"Transcription Module\" }) {
    Microsoft.Win32.Registry.SetValue(@\"$key\\\" + module + @\"\\Install\", \"Path\", \"$dir\");
    Microsoft.Win32.Registry.SetValue(@\"$key\\\" + module + @\"\\Install\", \"Version\", \"6.2.0.0\");
}
Microsoft.Win32.Registry.SetValue(@\"$key\\Dictation Module\\Settings\", \"UploadMode\", 0);
System.Threading.Thread.Sleep(200);
"
mkdir -p "$PATCH_STANDIN_STATE/services"
echo 4 > "$PATCH_STANDIN_STATE/services/UA_Service"
echo 4 > "$PATCH_STANDIN_STATE/services/Minoza DVR Service"
echo "ODMS 6.2.0.0 stand-in installed in $dir; stand-in state in $PATCH_STANDIN_STATE"
