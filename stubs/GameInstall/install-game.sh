#!/bin/sh
# Stand-in for the game's own installer. The game is a Windows program that can't be installed
# here, so this leaves what its installer would leave for ObsaRo to find: the values language, sku
# and installdir under HKLM\SOFTWARE\DORBETOR\DORBETOR Rally (...\DORBETOR Rally Revo with
# --revo), written into Mono's registry folder $MONO_REGISTRY_PATH, and the install folder holding
# a placeholder for the game executable. Without INSTALLDIR no installdir value is written; with it,
# installdir ends with a backslash as a Windows installer's does.
# Usage: MONO_REGISTRY_PATH=DIR install-game.sh [--revo] LANGUAGE SKU [INSTALLDIR]
set -e
key="dorbetor rally"
exe="DORBETOR Rally.exe"
if [ "$1" = "--revo" ]; then
    key="dorbetor rally revo"
    exe="DORBETOR Rally Revo.exe"
    shift
fi
if [ -z "$MONO_REGISTRY_PATH" ] || [ $# -lt 2 ]; then
    echo "usage: MONO_REGISTRY_PATH=DIR $0 [--revo] LANGUAGE SKU [INSTALLDIR]" >&2
    exit 2
fi
value() {
    printf '  <value name="%s" type="string">%s</value>\n' "$1" \
        "$(printf '%s' "$2" | sed 's/&/\&amp;/g; s/</\&lt;/g; s/>/\&gt;/g')"
}
dir="$MONO_REGISTRY_PATH/LocalMachine/software/dorbetor/$key"
mkdir -p "$dir"
{
    echo '<values>'
    value language "$1"
    value sku "$2"
    if [ -n "$3" ]; then
        mkdir -p "$3"
        installdir="$(cd "$3" && pwd)"
        echo "placeholder for the game executable" > "$installdir/$exe"
        value installdir "$installdir\\"
    fi
    echo '</values>'
} > "$dir/values.xml"
echo "installed $exe ($1, $2) under $dir"
