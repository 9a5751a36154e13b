#!/usr/bin/env bash
# Starts PatchInstaller on a patch folder: ./run.sh FOLDER [options], for example
#   stubs/setup-target.sh /tmp/odms && ./run.sh stubs/example /q
# The program reads PatchInfo.xml from its own folder, so the built exe is put into FOLDER. The
# stand-ins (stubs/) are built and put on the library path and PATH first.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
folder=${1:?usage: ./run.sh FOLDER [/q] [/i] [/u] [/d] [/t] [/l] [/o] [/nNNNN]}
shift
source "$here/stubs/env.sh"
dotnet build "$here/src/PatchInstaller.csproj" -c Release -o "$here/out" --nologo -v q >/dev/null
cp "$here/out/PatchInstaller.exe" "$folder/"
if [ -z "${DISPLAY:-}" ]; then
  exec xvfb-run -a mono "$folder/PatchInstaller.exe" "$@"
fi
exec mono "$folder/PatchInstaller.exe" "$@"
