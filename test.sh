#!/usr/bin/env bash
# Builds the library, the example and the tests, then runs the tests under Mono (see README).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
# native stand-ins (stubs/native/NAME.c -> libNAME.so), found through the dllmaps in src/PostProcess.dll.config
for c in stubs/native/*.c; do
  [ -e "$c" ] || continue
  gcc -shared -fPIC -O2 -o "stubs/native/lib$(basename "$c" .c).so" "$c" -lm
done
export LD_LIBRARY_PATH="$PWD/stubs/native${LD_LIBRARY_PATH:+:$LD_LIBRARY_PATH}"
dotnet build tests/PostProcess.Tests/PostProcess.Tests.csproj -c Release -v q -nologo
dotnet build example/Example.csproj -c Release -v q -nologo
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
xvfb-run -a mono "$runner" tests/PostProcess.Tests/bin/Release/net48/PostProcess.Tests.dll -noappdomain -parallel none "$@"
