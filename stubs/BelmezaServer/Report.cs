// Part of the server stand-in: the upload report the app can open as a PDF (failedFile), a single
// page of text lines.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BelmezaServer
{
    static class Report
    {
        /// <summary>Stores the report and gives the path the app opens it by.</summary>
        public static string Store(ServerData data, string title, IEnumerable<string> lines)
        {
            var path = $"reports/{title.Replace(' ', '-')}-{data.reports.Count + 1}.pdf";
            data.reports[path] = Pdf(title, lines);
            return path;
        }

        static byte[] Pdf(string title, IEnumerable<string> lines)
        {
            string Text(string s) => s.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
            var content = $"BT /F1 14 Tf 72 760 Td ({Text(title)}) Tj " + string.Concat(lines.Select(l => $"0 -20 Td ({Text(l)}) Tj ")) + "ET";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                $"<< /Length {content.Length} >>\nstream\n{content}\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (var offset in offsets)
                pdf.Append($"{offset:D10} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
