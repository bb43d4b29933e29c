#!/usr/bin/env bash
# Installs what is missing (Mono), builds every project and runs the tests under mono.
# Prints "N passed, N failed" and exits non-zero when the build or a test fails.
set -uo pipefail
cd "$(dirname "$0")"
if ! command -v mono >/dev/null 2>&1 || ! command -v mcs >/dev/null 2>&1; then
    apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete >/dev/null || exit 1
fi
dotnet build -nologo -v q example/Start.csproj || exit 1
dotnet build -nologo -v q tests/Tests.csproj || exit 1
runner=$(ls "${NUGET_PACKAGES:-$HOME/.nuget/packages}"/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
mono "$runner" tests/bin/Welririx.Billing.LineItemInfoviewer.Tests.dll -noappdomain -xml tests/results.xml
status=$?
passed=$(grep -o 'passed="[0-9]*"' tests/results.xml | head -1 | grep -o '[0-9]*')
failed=$(grep -o 'failed="[0-9]*"' tests/results.xml | head -1 | grep -o '[0-9]*')
echo "${passed:-0} passed, ${failed:-0} failed"
[ "$status" -eq 0 ] && [ "${passed:-0}" -gt 0 ]
