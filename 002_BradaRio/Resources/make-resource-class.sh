#!/bin/sh
# Makes src/Resources/Resource.designer.cs (BradaRio.Resource, BradaRio.Droid.Resource) as the Android
# build would: aapt's R.java for AndroidManifest.xml and Resources/ (apt-get install aapt
# android-framework-res). Android file names are lowercase; a field keeps the casing the code uses.
set -e
cd "$(dirname "$0")/.."
tmp=$(mktemp -d)
trap 'rm -rf "$tmp"' EXIT
cp -r Resources "$tmp/res"
rm "$tmp/res/make-resource-class.sh"
# aapt refuses the Java keyword "short" as a name: stage it as short_
mv "$tmp/res/raw/short.wav" "$tmp/res/raw/short_.wav"
aapt package -f -m -J "$tmp" -M AndroidManifest.xml -S "$tmp/res" -I /usr/share/android-framework-res/framework-res.apk
grep -rhoE '(Android\.)?Resources?\.[A-Z][a-z]*\.[A-Za-z0-9_]+' src --include=*.cs | grep -v '^Android' | sort -u > "$tmp/names"
out=src/Resources/Resource.designer.cs
mkdir -p src/Resources
awk '
BEGIN { kind["anim"] = "Animation"; kind["attr"] = "Attribute"; kind["drawable"] = "Drawable"; kind["id"] = "Id";
    kind["layout"] = "Layout"; kind["menu"] = "Menu"; kind["raw"] = "Raw"; kind["xml"] = "Xml"; kind["string"] = "String" }
FNR == NR { split($0, p, "."); name[p[2] "." tolower(p[3])] = p[3]; next }
FNR == 1 {
    print "// Made by Resources/make-resource-class.sh from aapt'"'"'s R.java for AndroidManifest.xml and Resources/;"
    print "// run it again after changing them. Fields take the casing the code uses."
    print "namespace BradaRio\n{\n    public partial class Resource\n    {"
}
/public static final class/ { c = kind[$5]; printf "%s        public partial class %s\n        {\n", (n++ ? "\n" : ""), c }
/public static final int / { split($5, f, "[=;]"); sub(/_$/, "", f[1]); k = c "." tolower(f[1]);
    printf "            public const int %s = %s;\n", (k in name ? name[k] : f[1]), f[2] }
/^    }/ { print "        }" }
END { print "    }\n}\n\nnamespace BradaRio.Droid\n{\n    public class Resource : global::BradaRio.Resource\n    {\n    }\n}" }
' "$tmp/names" "$tmp/nl/evvazo/android/bradario/R.java" > "$out"
