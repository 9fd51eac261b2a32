#!/usr/bin/env python3
"""Builds ../Excel.bytes, the meta workbooks the patch view reads: each <name>.tsv here (first row the header, as
LoadStream skips it) becomes a one-sheet workbook <name>.bytes, all zipped with the client's ConfigKey.
A cell that reads as a number is written as a number; one starting with ' is written as text without it.
Run: python3 pack.py (needs the zip command)."""
import glob, os, re, subprocess, tempfile, zipfile
from xml.sax.saxutils import escape

HERE = os.path.dirname(os.path.abspath(__file__))
NUMBER = re.compile(r'^-?\d+(\.\d+)?$')
PARTS = {
    '[Content_Types].xml': '<Types xmlns="http://schemas.openxmlformats.org/package/2006/content-types"><Default Extension="rels" ContentType="application/vnd.openxmlformats-package.relationships+xml"/><Default Extension="xml" ContentType="application/xml"/><Override PartName="/xl/workbook.xml" ContentType="application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml"/><Override PartName="/xl/worksheets/sheet1.xml" ContentType="application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml"/></Types>',
    '_rels/.rels': '<Relationships xmlns="http://schemas.openxmlformats.org/package/2006/relationships"><Relationship Id="rId1" Type="http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument" Target="xl/workbook.xml"/></Relationships>',
    'xl/workbook.xml': '<workbook xmlns="http://schemas.openxmlformats.org/spreadsheetml/2006/main" xmlns:r="http://schemas.openxmlformats.org/officeDocument/2006/relationships"><sheets><sheet name="Sheet1" sheetId="1" r:id="rId1"/></sheets></workbook>',
    'xl/_rels/workbook.xml.rels': '<Relationships xmlns="http://schemas.openxmlformats.org/package/2006/relationships"><Relationship Id="rId1" Type="http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet" Target="worksheets/sheet1.xml"/></Relationships>',
}


def column(i):
    name = ''
    i += 1
    while i:
        i, r = divmod(i - 1, 26)
        name = chr(65 + r) + name
    return name


def cell(ref, value):
    if value == '':
        return ''
    if NUMBER.match(value):
        return '<c r="%s"><v>%s</v></c>' % (ref, value)
    if value.startswith("'"):
        value = value[1:]
    return '<c r="%s" t="inlineStr"><is><t xml:space="preserve">%s</t></is></c>' % (ref, escape(value))


def sheet(path):
    rows = []
    with open(path, encoding='utf-8') as f:
        for r, line in enumerate(f.read().splitlines(), 1):
            cells = ''.join(cell(column(c) + str(r), v) for c, v in enumerate(line.split('\t')))
            rows.append('<row r="%d">%s</row>' % (r, cells))
    return '<worksheet xmlns="http://schemas.openxmlformats.org/spreadsheetml/2006/main"><sheetData>%s</sheetData></worksheet>' % ''.join(rows)


with tempfile.TemporaryDirectory() as tmp:
    names = []
    for path in sorted(glob.glob(os.path.join(HERE, '*.tsv'))):
        name = os.path.basename(path)[:-4] + '.bytes'
        with zipfile.ZipFile(os.path.join(tmp, name), 'w', zipfile.ZIP_DEFLATED) as book:
            for part, xml in PARTS.items():
                book.writestr(part, '<?xml version="1.0" encoding="UTF-8" standalone="yes"?>' + xml)
            book.writestr('xl/worksheets/sheet1.xml', '<?xml version="1.0" encoding="UTF-8" standalone="yes"?>' + sheet(path))
        names.append(name)
    target = os.path.join(HERE, '..', 'Excel.bytes')
    if os.path.exists(target):
        os.remove(target)
    subprocess.run(['zip', '-q', '-P', '111111', os.path.abspath(target)] + names, cwd=tmp, check=True)
