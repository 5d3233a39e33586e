#!/usr/bin/env bash
# Recomputes game/LeftOut.props: builds with every first-commit file in, leaves out the files with errors, repeats until clean.
set -uo pipefail
cd "$(dirname "$0")/.."
props=game/LeftOut.props
write() { { echo '<Project>'; echo '  <!-- The one list of first-commit files still left out of the build (see README.md). Made by tools/leftout.sh. -->'; echo '  <ItemGroup>'; sort -u "$1" | sed 's#.*#    <Compile Remove="&" />#'; echo '  </ItemGroup>'; echo '</Project>'; } > "$props"; }
out=$(mktemp); : > "$out.list"
write "$out.list"
for round in $(seq 1 40); do
  dotnet build game/Game.csproj -nologo -clp:NoSummary -v q > "$out" 2>&1
  errs=$(grep -E 'error CS' "$out" | grep -oE '/game/[^( ]+\.cs\(' | sed 's#^/game/##; s#($##' | sort -u)
  n=$(grep -c 'error CS' "$out")
  echo "round $round: $n errors in $(echo -n "$errs" | grep -c .) files; left out so far $(sort -u "$out.list" | wc -l)"
  if [ -z "$errs" ]; then
    if [ "$n" -gt 0 ]; then grep -E 'error' "$out" | sort -u | head -20; exit 1; fi
    break
  fi
  echo "$errs" >> "$out.list"; write "$out.list"
done
echo "left out: $(sort -u "$out.list" | wc -l) files"
rm -f "$out" "$out.list"
