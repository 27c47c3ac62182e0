#!/usr/bin/env bash
# Builds the library, the example and the tests, then runs the tests under Mono (see README).
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build tests/PostProcess.Tests/PostProcess.Tests.csproj -c Release -v q -nologo
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
xvfb-run -a mono "$runner" tests/PostProcess.Tests/bin/Release/net48/PostProcess.Tests.dll -noappdomain -parallel none "$@"
