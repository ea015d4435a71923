#!/usr/bin/env python3
"""Makes the C# Resource constants from Resources/ and AndroidManifest.xml with Debian's aapt.

What Xamarin.Android's build does for Resource.designer.cs, in its plainest form:
 1. copies Resources/ into the work folder, lower-casing the names of file resources and the
    references to them (aapt takes only [a-z0-9_.] there; the C# constants keep the case written
    in Resources/),
 2. runs `aapt package -m` there, which writes R.java,
 3. turns R.java into `partial class Resource` (namespace and class names as Xamarin names them),
    leaving out every constant the checked-in designer files already declare, so that they merge.

usage: resgen.py --aapt AAPT --framework FRAMEWORK_RES_APK --manifest AndroidManifest.xml
                 --res Resources --work OBJ_DIR --out Resource.aapt.cs --namespace NS DESIGNER.cs...
"""
import argparse, os, re, shutil, subprocess, sys

# aapt type name -> nested class name in Xamarin's Resource class
CLASSES = {"anim": "Animation", "animator": "Animator", "array": "Array", "attr": "Attribute",
           "bool": "Boolean", "color": "Color", "dimen": "Dimension", "drawable": "Drawable",
           "font": "Font", "fraction": "Fraction", "id": "Id", "integer": "Integer",
           "interpolator": "Interpolator", "layout": "Layout", "menu": "Menu", "mipmap": "Mipmap",
           "plurals": "Plurals", "raw": "Raw", "string": "String", "style": "Style",
           "styleable": "Styleable", "transition": "Transition", "xml": "Xml"}
KEYWORDS = set("""abstract as base bool break byte case catch char checked class const continue decimal
default delegate do double else enum event explicit extern false finally fixed float for foreach goto if
implicit in int interface internal is lock long namespace new null object operator out override params
private protected public readonly ref return sbyte sealed short sizeof stackalloc static string struct
switch this throw true try typeof uint ulong unchecked unsafe ushort using virtual void volatile
while""".split())


# references to file resources inside resource XML (@layout/Brick_Text), lower-cased like their files
FILE_REF = re.compile(rb"@(?:layout|menu|drawable|mipmap|anim|animator|xml|raw|font|interpolator|transition)/[A-Za-z0-9_.]+")


def copy_resources(src, dst):
    """Copies src to dst; file resources get lower-case names, and so do the references to them.
    Returns {(type, lower): Original}."""
    names = {}
    if os.path.isdir(dst):
        shutil.rmtree(dst)
    for folder in sorted(os.listdir(src)):
        if not os.path.isdir(os.path.join(src, folder)):
            continue
        os.makedirs(os.path.join(dst, folder))
        rtype = folder.split("-")[0]
        for name in sorted(os.listdir(os.path.join(src, folder))):
            target = name if rtype == "values" else name.lower()
            if os.path.exists(os.path.join(dst, folder, target)):
                sys.exit(f"resgen: {folder}/{name}: another file has the same lower-case name")
            with open(os.path.join(src, folder, name), "rb") as f:
                data = f.read()
            if name.endswith(".xml"):
                data = FILE_REF.sub(lambda m: m.group(0).lower(), data)
            with open(os.path.join(dst, folder, target), "wb") as f:
                f.write(data)
            if rtype != "values":
                stem = name.split(".")[0]
                names[(rtype, stem.lower())] = stem
    return names


def designer_names(paths):
    """Names declared per nested class in the checked-in designer files."""
    declared = {}
    for path in paths:
        cls = None
        with open(path, encoding="utf-8-sig") as f:
            for line in f:
                m = re.match(r"\s*public (?:partial |static )*class (\w+)", line)
                if m and m.group(1) != "Resource":
                    cls = m.group(1)
                    continue
                m = re.match(r"\s*public (?:const|static) int(?:\[\])? (\w+)", line)
                if m and cls:
                    declared.setdefault(cls, set()).add(m.group(1))
    return declared


def parse_r_java(path):
    """Yields (type, name, kind, value) from R.java; kind is 'int' or 'int[]'."""
    text = open(path, encoding="utf-8").read()
    text = re.sub(r"/\*.*?\*/", "", text, flags=re.S)
    for block in re.finditer(r"public static final class (\w+) \{(.*?)\n    \}", text, re.S):
        rtype, body = block.group(1), block.group(2)
        for m in re.finditer(r"public static final int\[\] (\w+)\s*=\s*\{(.*?)\};", body, re.S):
            yield rtype, m.group(1), "int[]", [v.strip() for v in m.group(2).split(",") if v.strip()]
        for m in re.finditer(r"public static final int (\w+)\s*=\s*(\w+);", body):
            yield rtype, m.group(1), "int", m.group(2)


def main():
    ap = argparse.ArgumentParser()
    for opt in ("aapt", "framework", "manifest", "res", "work", "out", "namespace"):
        ap.add_argument("--" + opt, required=True)
    ap.add_argument("designer", nargs="*")
    a = ap.parse_args()

    res = os.path.join(a.work, "res")
    gen = os.path.join(a.work, "gen")
    names = copy_resources(a.res, res)
    if os.path.isdir(gen):
        shutil.rmtree(gen)
    os.makedirs(gen)
    cmd = [a.aapt, "package", "-f", "-m", "-J", gen, "-M", a.manifest, "-S", res, "-I", a.framework]
    run = subprocess.run(cmd, capture_output=True, text=True)
    if run.returncode != 0:
        sys.stderr.write(run.stdout + run.stderr)
        sys.exit(f"resgen: aapt failed ({run.returncode}): {' '.join(cmd)}")
    r_java = [os.path.join(d, f) for d, _, fs in os.walk(gen) for f in fs if f == "R.java"]
    if len(r_java) != 1:
        sys.exit("resgen: aapt wrote no single R.java")

    declared = designer_names(a.designer)
    classes = {}
    for rtype, name, kind, value in parse_r_java(r_java[0]):
        cls = CLASSES.get(rtype)
        if cls is None:
            sys.exit(f"resgen: unknown resource type {rtype}")
        name = names.get((rtype, name), name)
        if name in declared.get(cls, ()):
            continue
        ident = "@" + name if name in KEYWORDS else name
        if kind == "int[]":
            line = f"public static int[] {ident} = new int[] {{ {', '.join(value)} }};"
        else:
            line = f"public const int {ident} = {value};"
        classes.setdefault(cls, []).append(line)

    out = ["// <auto-generated>Made by build/resgen.py from Resources/ and AndroidManifest.xml "
           "(aapt R.java); do not edit.</auto-generated>",
           "#pragma warning disable 1591", "", f"namespace {a.namespace}", "{",
           "\tpublic partial class Resource", "\t{"]
    for cls in sorted(classes):
        out += [f"\t\tpublic partial class {cls}", "\t\t{"]
        out += ["\t\t\t" + line for line in classes[cls]]
        out += ["\t\t}", ""]
    out += ["\t}", "}", ""]
    text = "\n".join(out)
    with open(a.out, "w", encoding="utf-8") as f:
        f.write(text)


if __name__ == "__main__":
    main()
