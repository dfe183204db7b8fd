/*
 * Builds a minimal spreadsheet package from sheet names and rows of text, saves it at a path in
 * the web service's folder and returns that full path. Workbook writes each package part into a
 * fresh temporary folder, zips the folder to the target file, then removes the folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using NUnit.Framework;

namespace BackEnd.Tests
{
    public static class Workbooks
    {
        // a workbook where the spreadsheet imports look for it: the path they name, as a file name in the site's folder
        public static string Workbook(string path, params (string Sheet, string[][] Rows)[] sheets)
        {
            // A new GUID per call keeps concurrent calls from sharing a folder; the "N" format
            // gives 32 hex digits with no hyphens.
            string folder = Path.Combine(Path.GetTempPath(), "workbook-" + Guid.NewGuid().ToString("N"));
            // File.WriteAllText creates no directories, so every folder must exist before its
            // parts are written.
            Directory.CreateDirectory(Path.Combine(folder, "_rels"));
            Directory.CreateDirectory(Path.Combine(folder, "xl", "_rels"));
            Directory.CreateDirectory(Path.Combine(folder, "xl", "worksheets"));
            string ns = "xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"";
            string rels = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            // Each sheet gets one override, numbered from 1, so two sheets declare sheet1.xml and
            // sheet2.xml.
            File.WriteAllText(Path.Combine(folder, "[Content_Types].xml"), "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>"
                + string.Concat(sheets.Select((s, i) => "<Override PartName=\"/xl/worksheets/sheet" + (i + 1) + ".xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/>")) + "</Types>");
            File.WriteAllText(Path.Combine(folder, "_rels", ".rels"), "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"" + rels + "/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
            // Sheet i gets sheetId i+1 and r:id "rId(i+1)", which must match the relationship ids
            // written in the next file.
            File.WriteAllText(Path.Combine(folder, "xl", "workbook.xml"), "<workbook " + ns + " xmlns:r=\"" + rels + "\"><sheets>"
                + string.Concat(sheets.Select((s, i) => "<sheet name=\"" + s.Sheet + "\" sheetId=\"" + (i + 1) + "\" r:id=\"rId" + (i + 1) + "\"/>")) + "</sheets></workbook>");
            File.WriteAllText(Path.Combine(folder, "xl", "_rels", "workbook.xml.rels"), "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                + string.Concat(sheets.Select((s, i) => "<Relationship Id=\"rId" + (i + 1) + "\" Type=\"" + rels + "/worksheet\" Target=\"worksheets/sheet" + (i + 1) + ".xml\"/>")) + "</Relationships>");
            // Cells are inline strings, so no shared-strings part is needed;
            // SecurityElement.Escape encodes characters such as & and < in the values.
            for (int i = 0; i < sheets.Length; i++)
                File.WriteAllText(Path.Combine(folder, "xl", "worksheets", "sheet" + (i + 1) + ".xml"), "<worksheet " + ns + "><sheetData>"
                    + string.Concat(sheets[i].Rows.Select(row => "<row>" + string.Concat(row.Select(v => "<c t=\"inlineStr\"><is><t>" + SecurityElement.Escape(v) + "</t></is></c>")) + "</row>")) + "</sheetData></worksheet>");

            string file = SiteFile(path);
            // CreateFromDirectory throws if the target already exists, so any earlier file is
            // deleted first; File.Delete does not throw when the file is absent.
            File.Delete(file);
            // This overload names entries relative to the folder, without the folder itself.
            ZipFile.CreateFromDirectory(folder, file);
            Directory.Delete(folder, true);
            return file;
        }

        // a file in the site's folder, where the service's relative paths lead
        public static string SiteFile(string path) => Path.Combine(TestContext.CurrentContext.TestDirectory, "..", "..", "..", "..", "..", "003_WebService", path);
    }
}
