#!/usr/bin/env python3
# Copies protogen.sh output into src/Generated, cutting out the top-level classes and enums that
# the part already defines in src/ (its own Reflection and message classes stay as they are).
# Usage (from the project root): python3 g3ls-managed/prune_generated.py OUT_DIR
import os, re, sys
here = os.path.dirname(os.path.abspath(__file__))
src, dst = os.path.join(here, "src"), os.path.join(here, "src", "Generated")
decl = re.compile(r"^\s*(?:public|internal)\s+(?:sealed\s+|static\s+|partial\s+)*(?:class|enum)\s+(\w+)")
have = set()
for root, _, files in os.walk(src):
    if root.startswith(dst) or "G3LS_Plugin" in root:
        continue
    for f in files:
        if f.endswith(".cs"):
            have |= {m.group(1) for m in map(decl.match, open(os.path.join(root, f))) if m and not m.group(0).startswith("    ")}
for f in ["TorbeniaG3LsCore.cs", "TorbeniaG3LsEol.cs", "TorbeniaG3lsRpcGrpc.cs"]:
    lines, out, i = open(os.path.join(sys.argv[1], f)).read().split("\n"), [], 0
    while i < len(lines):
        m = decl.match(lines[i]) if lines[i].startswith("  ") and not lines[i].startswith("   ") else None
        if m and m.group(1) in have:
            while out and (out[-1].startswith("  ///") or out[-1].startswith("  [")):
                out.pop()
            while lines[i] != "  }":
                i += 1
            i += 1
            if i < len(lines) and lines[i] == "":
                i += 1
            continue
        out.append(lines[i])
        i += 1
    open(os.path.join(dst, f), "w").write("\n".join(out))
