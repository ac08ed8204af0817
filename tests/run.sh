#!/usr/bin/env bash
# Builds both projects, then runs the install through the InstallUtil stand-in, each case in a
# fresh Mono registry, and reads the links from its values.xml files.
cd "$(dirname "$0")/.."
dotnet build src/SetupAction.csproj -v q -nologo || exit 1
dotnet build stubs/InstallUtil/InstallUtil.csproj -v q -nologo || exit 1
passed=0 failed=0
check() { if eval "$2"; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $1: $2"; fi; }
fresh() { export MONO_REGISTRY_PATH=$(mktemp -d); root=$MONO_REGISTRY_PATH/ClassesRoot; }
install() { mono stubs/InstallUtil/bin/Debug/net48/InstallUtil.exe "$@" src/bin/Debug/net48/SetupAction.dll; }
links() { grep -q '>Exec<' "$root/$1/values.xml" 2>/dev/null; }
value() { printf '<values><value name="" type="string">%s</value></values>' "$2" > "$1/values.xml"; }

fresh
install /IsTXT=1 /IsJAR=0 /IsUMD=1 /IsPDF=yes "/TargetDir=/opt/my app"
check install "[ $? = 0 ] && links .txt && links .umd && links .tbookmark && ! [ -e $root/.jar ] && ! [ -e $root/.pdf ]"
check command "grep -q '>&quot;/opt/my app//.*\.exe&quot; &quot;%1&quot;<' $root/exec/shell/open/command/values.xml"

fresh
mkdir -p "$root/.pdf" "$root/exec/shell/print"
value "$root/.pdf" Other.Document; value "$root/exec/shell/print" x
install /IsTXT=0 /IsJAR=0 /IsUMD=0 /IsPDF=1 /TargetDir=/opt
check save-reg "links .pdf && ! [ -e $root/exec/shell/print ]"

fresh
install /IsTXT=1 /IsJAR=0 /IsUMD=0 /TargetDir=/opt
check missing-flag "[ $? != 0 ] && ! [ -e $root/.txt ] && ! [ -e $root/.tbookmark ]"

echo "$passed passed, $failed failed"
[ $failed = 0 ]
