#!/usr/bin/env bash
# Regenerates the game's placeholder content in 003_AdventureRPG/Content. The outputs are committed, so the game and CI
# never run this; run it only to change the placeholders.
# Fonts: the MonoGame content builder (dotnet-mgcb, a local tool in .config/dotnet-tools.json) builds Content/Source/*.spritefont
# (DejaVu Sans, and DejaVu Sans Condensed from fonts-dejavu-extra, found through fontconfig) for DesktopGL into Content/Fonts.
# Everything else, and ShlopFont's line spacing: ContentBuilder.
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
content="$here/../Content"
work="$(mktemp -d)"
trap 'rm -rf "$work"' EXIT

cd "$here/../.."
dotnet tool restore
fonts=()
for font in "$content"/Source/*.spritefont; do
    fonts+=("/build:$(basename "$font")")
done
dotnet mgcb /quiet /platform:DesktopGL /workingDir:"$content/Source" /outputDir:"$work/bin" /intermediateDir:"$work/obj" \
    /importer:FontDescriptionImporter /processor:FontDescriptionProcessor "${fonts[@]}"
mkdir -p "$content/Fonts"
cp "$work"/bin/*.xnb "$content/Fonts/"

dotnet run --project "$here/ContentBuilder.csproj" -- "$content"
