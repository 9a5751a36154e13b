#!/usr/bin/env bash
# Stand-in for an installed ODMS 6.2.0.0 (the target of stubs/example): makes INSTALL_DIR with the
# DictationCore.dll that the example patch replaces, and writes the Install key (Path, Version)
# that AppODMSDM reads and the setting the example patch changes. Mono keeps the registry in
# files: under $MONO_REGISTRY_PATH when that is set.
set -euo pipefail
dir=${1:?usage: stubs/setup-target.sh INSTALL_DIR}
mkdir -p "$dir"
dir=$(cd "$dir" && pwd)
printf 'DictationCore 6.2.0.0\n' > "$dir/DictationCore.dll"

key='HKEY_LOCAL_MACHINE\SOFTWARE\MINOZA\ODMSR6\Dictation Module'
csharp -e "
Microsoft.Win32.Registry.SetValue(@\"$key\\Install\", \"Path\", \"$dir\");
Microsoft.Win32.Registry.SetValue(@\"$key\\Install\", \"Version\", \"6.2.0.0\");
Microsoft.Win32.Registry.SetValue(@\"$key\\Settings\", \"UploadMode\", 0);
"
echo "ODMS 6.2.0.0 stand-in installed in $dir"
