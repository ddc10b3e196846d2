// Stands in for Microsoft.Reporting.NETCore (the RDL report viewer, not served here): it does not lay out the
// report definition; Render("PDF") writes a plain PDF listing the parameters and every data row.
using System.Data;
using System.Globalization;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Reporting.NETCore;

public sealed class ReportDataSource
{
    public ReportDataSource(string name, DataTable value)
    {
        Name = name;
        Value = value;
    }

    public string Name { get; set; }

    public DataTable Value { get; set; }
}

public sealed class ReportParameter
{
    public ReportParameter(string name, string value)
    {
        Name = name;
        Values = [value];
    }

    public string Name { get; set; }

    public List<string> Values { get; }
}

public sealed class LocalReport
{
    private XDocument? definition;
    private readonly List<ReportParameter> parameters = [];

    /// <summary>
    /// Here the value is stored but never read. The real viewer uses it to allow images loaded from
    /// external paths when rendering.
    /// </summary>
    public bool EnableExternalImages { get; set; }

    public IList<ReportDataSource> DataSources { get; } = new List<ReportDataSource>();

    /// <summary>Reads the RDL (XML); its ReportParameter names are the ones SetParameters accepts.</summary>
    public void LoadReportDefinition(Stream stream) => definition = XDocument.Load(stream);

    /// <summary>As the real viewer, rejects a parameter the definition does not declare.</summary>
    public void SetParameters(IEnumerable<ReportParameter> values)
    {
        XDocument report = definition ?? throw new InvalidOperationException("No report definition is loaded.");
        HashSet<string> declared = report.Descendants().Where(e => e.Name.LocalName == "ReportParameter")
            .Select(e => (string?)e.Attribute("Name") ?? "").ToHashSet(StringComparer.Ordinal);
        foreach (ReportParameter parameter in values)
        {
            if (!declared.Contains(parameter.Name))
                throw new ArgumentException($"The report parameter '{parameter.Name}' is not declared in the report definition.");
            parameters.RemoveAll(p => p.Name == parameter.Name);
            parameters.Add(parameter);
        }
    }

    public byte[] Render(string format)
    {
        // The real LocalReport also renders other formats, such as Excel and Word, whereas this
        // stub throws for anything but PDF.
        if (!string.Equals(format, "PDF", StringComparison.OrdinalIgnoreCase))
            throw new NotSupportedException($"Only PDF is rendered here, not {format}.");
        if (definition == null)
            throw new InvalidOperationException("No report definition is loaded.");
        List<string> lines = [(string?)definition.Descendants().FirstOrDefault(e => e.Name.LocalName == "Description") ?? "Report", ""];
        lines.AddRange(parameters.Select(p => $"{p.Name}: {string.Join(", ", p.Values)}"));
        foreach (ReportDataSource source in DataSources)
        {
            lines.Add("");
            lines.Add(source.Name);
            lines.Add(string.Join(" | ", source.Value.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
            lines.AddRange(source.Value.Rows.Cast<DataRow>().Select(row =>
                string.Join(" | ", row.ItemArray.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)))));
        }
        return Pdf(lines);
    }

    /// <summary>A minimal PDF 1.4: A4 pages of 60 lines of 10 pt Helvetica.</summary>
    private static byte[] Pdf(List<string> lines)
    {
        List<string[]> pages = lines.Chunk(60).ToList();
        List<string> objects = ["<< /Type /Catalog /Pages 2 0 R >>", "", "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"];
        List<string> kids = [];
        foreach (string[] page in pages)
        {
            StringBuilder text = new("BT /F1 10 Tf 12 TL 40 800 Td\n");
            foreach (string line in page)
                text.Append('(').Append(Escape(line)).Append(") Tj T*\n");
            text.Append("ET");
            objects.Add($"<< /Length {text.Length} >>\nstream\n{text}\nendstream");
            objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {objects.Count} 0 R >>");
            kids.Add($"{objects.Count} 0 R");
        }
        objects[1] = $"<< /Type /Pages /Kids [{string.Join(" ", kids)}] /Count {kids.Count} >>";
        StringBuilder pdf = new("%PDF-1.4\n");
        List<int> offsets = [];
        for (int i = 0; i < objects.Count; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        int xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
        foreach (int offset in offsets)
            pdf.Append($"{offset:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }

    /// <summary>Printable ASCII only (the text is written as single bytes); ( ) \ escaped.</summary>
    private static string Escape(string line) =>
        new string(line.Select(c => c is >= ' ' and <= '~' ? c : '?').ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
}
