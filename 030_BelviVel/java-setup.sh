#!/bin/sh
# Makes this machine's Java and Debian's apktool reachable the way the Android parser add-in (030) looks
# for them: Java registered in the (Mono) registry as a Java installation registers itself
# (HKLM\SOFTWARE\JavaSoft\Java Runtime Environment: CurrentVersion, <version>\JavaHome), and apktool.jar
# next to BelviVel.dll (a jar naming Debian's apktool classes).
# Needs: apt-get install apktool default-jdk-headless (java, jar, jarsigner, keytool).
set -e
bin="$(cd "$(dirname "$0")/.." && pwd)/bin"
mkdir -p "$bin"
home=$(dirname "$(dirname "$(readlink -f "$(command -v java)")")")
version=$(java -XshowSettings:properties -version 2>&1 | sed -n 's/^ *java.specification.version = //p')
case "$version" in *.*) ;; *) version="$version.0" ;; esac
tmp=$(mktemp -d)
cat > "$tmp/reg.cs" <<CS
class Reg { static void Main() {
    var k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\JavaSoft\Java Runtime Environment");
    k.SetValue("CurrentVersion", "$version");
    k.CreateSubKey("$version").SetValue("JavaHome", "$home");
    k.Close();
} }
CS
mcs -out:"$tmp/reg.exe" "$tmp/reg.cs" >/dev/null && mono "$tmp/reg.exe"
{ echo "Main-Class: brut.apktool.Main"; echo "Class-Path: ."; for j in /usr/share/apktool/*.jar; do echo "  file:$j"; done; } > "$tmp/manifest"
jar cfm "$bin/apktool.jar" "$tmp/manifest"
rm -rf "$tmp"
echo "Java $version at $home registered; $bin/apktool.jar written"
