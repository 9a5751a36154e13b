# Sourced by run.sh, test.sh and stubs/setup-target.sh: builds the stand-ins that need it and puts
# them where Mono and the program look: libuser32.so, libadvapi32.so and libkernel32.so on the
# library path, regsvr32.exe on PATH. They keep their state in $PATCH_STANDIN_STATE.
stubs=$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)
mkdir -p "$stubs/bin"
for lib in user32 advapi32 kernel32; do
  if [ ! "$stubs/bin/lib$lib.so" -nt "$stubs/$lib.c" ]; then
    gcc -shared -fPIC -O2 -o "$stubs/bin/lib$lib.so" "$stubs/$lib.c"
  fi
done
export LD_LIBRARY_PATH="$stubs/bin${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
export PATH="$stubs:$PATH"
export PATCH_STANDIN_STATE="${PATCH_STANDIN_STATE:-/tmp/patchinstaller-standins}"
export MONO_IOMAP=all
mkdir -p "$PATCH_STANDIN_STATE"
