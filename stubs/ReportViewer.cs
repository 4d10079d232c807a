// Stand-in for Microsoft.Reporting.WinForms (ReportViewer, LocalReport, ReportDataSource,
// ReportParameter, ...): the report renderer is not served here. Only the members frmRapport and
// clsInMod.MakeReport call are here. It does not lay out the report's design: it reads from the
// loaded .rdlc (RDL XML) the declared report parameters, the data sets with their <Field>s and the
// subreports, and shows the report's parameters and, per data source, its rows as plain text
// tables. The viewer shows that text; Render gives the same text as a file: "PDF" as a plain
// text-only PDF, "WORD" as plain RTF, "Excel" as tab-separated text (a stand-in, not the real
// formats' layout).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    public enum DisplayMode
    {
        Normal,
        PrintLayout
    }

    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; }
    }

    public class ReportDataSource
    {
        /// <summary>value: en liste av objekter (f.eks. SBindingList) eller en DataTable.</summary>
        public ReportDataSource(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; }
    }

    public class ReportDataSourceCollection : Collection<ReportDataSource>
    {
    }

    public class RenderingCompleteEventArgs : EventArgs
    {
    }

    public delegate void RenderingCompleteEventHandler(object sender, RenderingCompleteEventArgs e);

    public class SubreportProcessingEventArgs : EventArgs
    {
        public ReportDataSourceCollection DataSources { get; } = new ReportDataSourceCollection();
    }

    public delegate void SubreportProcessingEventHandler(object sender, SubreportProcessingEventArgs e);

    /// <summary>
    /// Rapporten: definisjon (.rdlc), underrapporter, datakilder og parameterverdier.
    /// </summary>
    public class LocalReport
    {
        private XElement definisjon;
        private string definisjonsnavn;
        private readonly Dictionary<string, XElement> underrapporter = new Dictionary<string, XElement>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> parameterverdier = new Dictionary<string, string>();

        public bool EnableExternalImages { get; set; }

        public ReportDataSourceCollection DataSources { get; } = new ReportDataSourceCollection();

        /// <summary>Reist ved hver gjengivelse, én gang for hver underrapport definisjonen viser.</summary>
        public event SubreportProcessingEventHandler SubreportProcessing;

        public void LoadReportDefinition(TextReader report)
        {
            definisjon = XDocument.Load(report).Root;
            definisjonsnavn = Filnavn(report);
        }

        public void LoadSubreportDefinition(string reportName, TextReader report)
        {
            underrapporter[reportName] = XDocument.Load(report).Root;
        }

        /// <summary>
        /// Setter parameterverdier. Et navn som ikke er deklarert i den lastede definisjonen gir unntak,
        /// og da settes ingen av verdiene.
        /// </summary>
        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            if (definisjon == null)
                throw new InvalidOperationException("Ingen rapportdefinisjon er lastet");
            List<string> deklarert = Parameternavn(definisjon);
            List<ReportParameter> liste = parameters.ToList();
            foreach (ReportParameter rp in liste)
                if (!deklarert.Contains(rp.Name))
                    throw new ArgumentException("Rapportparameteren '" + rp.Name + "' er ikke deklarert i rapportdefinisjonen" +
                                                (definisjonsnavn != null ? " '" + definisjonsnavn + "'" : ""));
            foreach (ReportParameter rp in liste)
                parameterverdier[rp.Name] = rp.Value;
        }

        /// <summary>format: "PDF", "WORD" eller "Excel" (se øverst i fila for hva hvert gir).</summary>
        public byte[] Render(string format)
        {
            List<Del> deler = Gjengi();
            // Only these three names are accepted here. Other formats the real LocalReport
            // renders, such as "IMAGE", give ArgumentException in this stub.
            switch ((format ?? "").ToUpperInvariant())
            {
                case "PDF":
                    return LagPdf(Tekstlinjer(deler));
                case "WORD":
                    return LagRtf(Tekstlinjer(deler));
                case "EXCEL":
                    return Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(Tabulert(deler))).ToArray();
                default:
                    throw new ArgumentException("Rapportformatet '" + format + "' støttes ikke");
            }
        }

        internal string GjengiTekst()
        {
            return string.Join("\r\n", Tekstlinjer(Gjengi()));
        }

        internal void Nullstill()
        {
            definisjon = null;
            definisjonsnavn = null;
            underrapporter.Clear();
            parameterverdier.Clear();
            DataSources.Clear();
            EnableExternalImages = false;
        }

        #region gjengivelse

        // En del av rapporten: overskrift og en tabell (Kolonner null: bare overskriften).
        private class Del
        {
            public string Overskrift;
            public string[] Kolonner;
            public List<string[]> Rader = new List<string[]>();
        }

        private List<Del> Gjengi()
        {
            if (definisjon == null)
                throw new InvalidOperationException("Ingen rapportdefinisjon er lastet");
            var deler = new List<Del>();

            var par = new Del { Overskrift = "Parametere", Kolonner = new[] { "Parameter", "Verdi" } };
            foreach (string navn in Parameternavn(definisjon))
            {
                string v;
                parameterverdier.TryGetValue(navn, out v);
                par.Rader.Add(new[] { navn, v ?? "" });
            }
            deler.Add(par);

            // Eksterne bilder (logoer, nordpil) oppgis som filstier; bildene tegnes ikke, stien vises.
            var bilder = new Del { Overskrift = "Bilder", Kolonner = new[] { "Bilde", "Fil" } };
            foreach (XElement img in Elementer(definisjon, "Image"))
            {
                if (!string.Equals(Barn(img, "Source"), "External", StringComparison.OrdinalIgnoreCase))
                    continue;
                string fil = Uttrykk(Barn(img, "Value"));
                bilder.Rader.Add(new[] { (string)img.Attribute("Name") ?? "", EnableExternalImages ? fil : "(eksterne bilder er ikke slått på)" });
            }
            if (bilder.Rader.Count > 0)
                deler.Add(bilder);

            foreach (ReportDataSource rds in DataSources)
                deler.Add(Datadel("Datakilde " + rds.Name, rds, definisjon));

            foreach (XElement sub in Elementer(definisjon, "Subreport"))
            {
                string navn = Barn(sub, "ReportName") ?? (string)sub.Attribute("Name");
                var args = new SubreportProcessingEventArgs();
                // The handler gets only an empty DataSources collection to fill, with no way to
                // tell which subreport it is serving. The real SubreportProcessingEventArgs also
                // carries ReportPath, Parameters and DataSourceNames, and the real viewer raises
                // the event per subreport instance it renders.
                SubreportProcessing?.Invoke(this, args);
                XElement subdef;
                underrapporter.TryGetValue(navn ?? "", out subdef);
                if (subdef == null)
                    deler.Add(new Del { Overskrift = "Underrapport " + navn + " (definisjonen er ikke lastet)" });
                foreach (ReportDataSource rds in args.DataSources)
                    deler.Add(Datadel("Underrapport " + navn + ", datakilde " + rds.Name, rds, subdef));
            }
            return deler;
        }

        // Radene i en datakilde. Kolonnene er <Field>-ene datasettet med samme navn deklarerer
        // (verdien hentes fra <DataField>); uten slike alle kolonner (DataTable) eller alle enkle
        // offentlige egenskaper (objekter).
        private static Del Datadel(string overskrift, ReportDataSource rds, XElement def)
        {
            var felt = new List<KeyValuePair<string, string>>();
            if (def != null)
                foreach (XElement ds in Elementer(def, "DataSet").Where(d => (string)d.Attribute("Name") == rds.Name))
                    foreach (XElement f in Elementer(ds, "Field"))
                    {
                        string navn = (string)f.Attribute("Name");
                        string datafelt = Barn(f, "DataField");
                        felt.Add(new KeyValuePair<string, string>(navn, string.IsNullOrEmpty(datafelt) ? navn : datafelt));
                    }

            var del = new Del { Overskrift = overskrift };
            DataTable tabell = rds.Value as DataTable;
            if (tabell != null)
            {
                if (felt.Count == 0)
                    felt = tabell.Columns.Cast<DataColumn>().Select(c => new KeyValuePair<string, string>(c.ColumnName, c.ColumnName)).ToList();
                foreach (DataRow rad in tabell.Rows)
                    del.Rader.Add(felt.Select(f => tabell.Columns.Contains(f.Value) ? Verdi(rad[f.Value]) : "#Error").ToArray());
            }
            else
            {
                IEnumerable liste = rds.Value as IEnumerable ?? (rds.Value == null ? new object[0] : new[] { rds.Value });
                if (felt.Count == 0)
                {
                    Type t = Elementtype(liste);
                    if (t != null)
                        felt = t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && ErEnkel(p.PropertyType))
                                .Select(p => new KeyValuePair<string, string>(p.Name, p.Name)).ToList();
                }
                foreach (object o in liste)
                    del.Rader.Add(felt.Select(f => Medlem(o, f.Value)).ToArray());
            }
            del.Kolonner = felt.Select(f => f.Key).ToArray();
            return del;
        }

        private static Type Elementtype(IEnumerable liste)
        {
            Type g = liste.GetType().GetInterfaces().Concat(new[] { liste.GetType() })
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                .Select(i => i.GetGenericArguments()[0]).FirstOrDefault(a => a != typeof(object));
            if (g != null)
                return g;
            foreach (object o in liste)
                if (o != null)
                    return o.GetType();
            return null;
        }

        private static bool ErEnkel(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(Guid);
        }

        private static string Medlem(object o, string navn)
        {
            if (o == null)
                return "";
            try
            {
                PropertyInfo p = o.GetType().GetProperty(navn, BindingFlags.Public | BindingFlags.Instance);
                if (p != null && p.GetIndexParameters().Length == 0)
                    return Verdi(p.GetValue(o, null));
                FieldInfo f = o.GetType().GetField(navn, BindingFlags.Public | BindingFlags.Instance);
                if (f != null)
                    return Verdi(f.GetValue(o));
            }
            catch (TargetInvocationException)
            {
            }
            return "#Error";
        }

        private static string Verdi(object v)
        {
            string s;
            if (v == null || v is DBNull)
                s = "";
            else if (v is string)
                s = (string)v;
            else if (v is byte[])
                s = "(" + ((byte[])v).Length + " byte)";
            else if (v is IDictionary)
                s = string.Join("; ", ((IDictionary)v).Cast<DictionaryEntry>()
                        .Select(e => Convert.ToString(e.Key, CultureInfo.CurrentCulture) + "=" + Verdi(e.Value))
                        .OrderBy(x => x, StringComparer.CurrentCulture));
            else if (v is IFormattable)
                s = ((IFormattable)v).ToString(null, CultureInfo.CurrentCulture);
            else if (v is IEnumerable)
                s = "(" + ((IEnumerable)v).Cast<object>().Count() + " elementer)";
            else
                s = v.ToString();
            return s.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ').Replace('\t', ' ');
        }

        // Verdien av et enkelt uttrykk: "=Parameters!navn.Value" gir parameterens verdi, annen tekst
        // vises som den står.
        private string Uttrykk(string uttrykk)
        {
            if (uttrykk == null)
                return "";
            string u = uttrykk.Trim();
            if (u.StartsWith("=Parameters!", StringComparison.OrdinalIgnoreCase) && u.EndsWith(".Value", StringComparison.OrdinalIgnoreCase))
            {
                string v;
                parameterverdier.TryGetValue(u.Substring(12, u.Length - 18), out v);
                return v ?? "";
            }
            return u;
        }

        private static List<string> Parameternavn(XElement def)
        {
            return Elementer(def, "ReportParameter").Select(e => (string)e.Attribute("Name")).Where(n => n != null).ToList();
        }

        // RDL har et navnerom som skifter med versjonen; elementene finnes på lokalt navn.
        private static IEnumerable<XElement> Elementer(XElement rot, string lokaltNavn)
        {
            return rot.Descendants().Where(e => e.Name.LocalName == lokaltNavn);
        }

        private static string Barn(XElement e, string lokaltNavn)
        {
            XElement b = e.Elements().FirstOrDefault(x => x.Name.LocalName == lokaltNavn);
            return b == null ? null : b.Value;
        }

        private static string Filnavn(TextReader r)
        {
            FileStream fs = (r as StreamReader)?.BaseStream as FileStream;
            return fs == null ? null : Path.GetFileNameWithoutExtension(fs.Name);
        }

        #endregion

        #region formater

        private List<string> Tekstlinjer(List<Del> deler)
        {
            var linjer = new List<string>();
            string tittel = "Rapport" + (definisjonsnavn != null ? ": " + definisjonsnavn : "");
            linjer.Add(tittel);
            linjer.Add(new string('=', tittel.Length));
            foreach (Del d in deler)
            {
                linjer.Add("");
                linjer.Add(d.Overskrift + (d.Kolonner != null && d.Overskrift != "Parametere" ? " (" + d.Rader.Count + " rader)" : ""));
                if (d.Kolonner == null || d.Kolonner.Length == 0)
                    continue;
                int[] bredde = d.Kolonner.Select((k, i) => Math.Max(k.Length, d.Rader.Select(r => r[i].Length).DefaultIfEmpty(0).Max())).ToArray();
                linjer.Add("  " + string.Join("  ", d.Kolonner.Select((k, i) => k.PadRight(bredde[i]))).TrimEnd());
                linjer.Add("  " + string.Join("  ", bredde.Select(b => new string('-', b))));
                foreach (string[] r in d.Rader)
                    linjer.Add("  " + string.Join("  ", r.Select((c, i) => c.PadRight(bredde[i]))).TrimEnd());
            }
            return linjer;
        }

        private string Tabulert(List<Del> deler)
        {
            var sb = new StringBuilder();
            sb.Append("Rapport\t").Append(definisjonsnavn ?? "").Append("\r\n");
            foreach (Del d in deler)
            {
                sb.Append("\r\n").Append(d.Overskrift).Append("\r\n");
                if (d.Kolonner == null || d.Kolonner.Length == 0)
                    continue;
                sb.Append(string.Join("\t", d.Kolonner)).Append("\r\n");
                foreach (string[] r in d.Rader)
                    sb.Append(string.Join("\t", r)).Append("\r\n");
            }
            return sb.ToString();
        }

        // En enkel PDF: A4 liggende, Courier (WinAnsi; tegn utenfor Latin-1 blir '?'), skriftstørrelse
        // 4-9 pt valgt så den lengste linjen får plass i bredden.
        private static byte[] LagPdf(List<string> linjer)
        {
            const double bredde = 842, høyde = 595, marg = 36;
            int lengst = Math.Max(1, linjer.Max(l => l.Length));
            double str = Math.Max(4, Math.Min(9, (bredde - 2 * marg) / (0.6 * lengst)));
            double avstand = str * 1.2;
            int perSide = Math.Max(1, (int)((høyde - 2 * marg) / avstand));
            var sider = new List<string>();
            for (int i = 0; i < linjer.Count; i += perSide)
            {
                var sb = new StringBuilder();
                sb.Append("BT /F1 ").Append(Tall(str)).Append(" Tf ").Append(Tall(avstand)).Append(" TL ")
                  .Append(Tall(marg)).Append(' ').Append(Tall(høyde - marg - str)).Append(" Td\n");
                foreach (string l in linjer.Skip(i).Take(perSide))
                    sb.Append('(').Append(l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
                sb.Append("ET");
                sider.Add(sb.ToString());
            }

            // Objekter: 1 katalog, 2 sidetre, 3 skrift, deretter side og innhold for hver side.
            var obj = new List<string>();
            obj.Add("<< /Type /Catalog /Pages 2 0 R >>");
            obj.Add("<< /Type /Pages /Kids [" + string.Join(" ", sider.Select((s, i) => (4 + 2 * i) + " 0 R")) + "] /Count " + sider.Count + " >>");
            obj.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>");
            for (int i = 0; i < sider.Count; i++)
            {
                obj.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + Tall(bredde) + " " + Tall(høyde) + "] " +
                        "/Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * i) + " 0 R >>");
                obj.Add("<< /Length " + Latin1(sider[i]).Length + " >>\nstream\n" + sider[i] + "\nendstream");
            }
            var ms = new MemoryStream();
            var pos = new List<long>();
            Skriv(ms, "%PDF-1.4\n");
            for (int i = 0; i < obj.Count; i++)
            {
                pos.Add(ms.Position);
                Skriv(ms, (i + 1) + " 0 obj\n" + obj[i] + "\nendobj\n");
            }
            long xref = ms.Position;
            Skriv(ms, "xref\n0 " + (obj.Count + 1) + "\n0000000000 65535 f \n");
            foreach (long p in pos)
                Skriv(ms, p.ToString("D10") + " 00000 n \n");
            Skriv(ms, "trailer\n<< /Size " + (obj.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            return ms.ToArray();
        }

        private static string Tall(double d)
        {
            return d.ToString("0.##", CultureInfo.InvariantCulture);
        }

        private static byte[] Latin1(string s)
        {
            return s.Select(c => c < 256 ? (byte)c : (byte)'?').ToArray();
        }

        private static void Skriv(Stream s, string tekst)
        {
            byte[] b = Latin1(tekst);
            s.Write(b, 0, b.Length);
        }

        // Enkel RTF (Word leser den): A4 liggende, Courier New 8 pt, én linje per avsnitt.
        private static byte[] LagRtf(List<string> linjer)
        {
            var sb = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0\fmodern Courier New;}}\paperw16838\paperh11906\landscape\f0\fs16" + "\r\n");
            foreach (string l in linjer)
            {
                foreach (char c in l)
                {
                    if (c == '\\' || c == '{' || c == '}') sb.Append('\\').Append(c);
                    else if (c > 127) sb.Append(@"\u").Append((int)(short)c).Append('?');
                    else sb.Append(c);
                }
                sb.Append(@"\par" + "\r\n");
            }
            sb.Append('}');
            return Encoding.ASCII.GetBytes(sb.ToString());
        }

        #endregion
    }

    /// <summary>
    /// Rapportvisningen: en verktøylinje med utskriftsknapp og rapportteksten (skrivebeskyttet).
    /// </summary>
    public class ReportViewer : UserControl
    {
        private readonly LocalReport localReport = new LocalReport();
        private readonly ToolStrip verktøy = new ToolStrip();
        private readonly ToolStripButton skrivUt = new ToolStripButton("Skriv ut");
        private readonly Panel side = new Panel();
        private readonly TextBox tekst = new TextBox();
        private PageSettings sideoppsett;
        private bool visSkrivUt = true;

        public event RenderingCompleteEventHandler RenderingComplete;

        public ReportViewer()
        {
            tekst.Multiline = true;
            tekst.ReadOnly = true;
            tekst.WordWrap = false;
            tekst.ScrollBars = ScrollBars.Both;
            tekst.Font = new Font(FontFamily.GenericMonospace, 9f);
            tekst.BackColor = SystemColors.Window;
            tekst.TabStop = false;
            tekst.Dock = DockStyle.Fill;
            side.Dock = DockStyle.Fill;
            side.Controls.Add(tekst);
            skrivUt.Click += SkrivUt_Click;
            verktøy.Items.Add(skrivUt);
            verktøy.Dock = DockStyle.Top;
            Controls.Add(side);
            Controls.Add(verktøy);
        }

        public LocalReport LocalReport
        {
            get { return localReport; }
        }

        public bool ShowPrintButton
        {
            get { return visSkrivUt; }
            // Hides the whole toolbar here, since the print button is the only item on it. In the
            // real ReportViewer, ShowPrintButton hides only that button, and the toolbar is hidden
            // through ShowToolBar.
            set { visSkrivUt = value; verktøy.Visible = value; }
        }

        /// <summary>Tømmer definisjon, datakilder, parametre og det som vises.</summary>
        public void Reset()
        {
            localReport.Nullstill();
            tekst.Clear();
            SetDisplayMode(DisplayMode.Normal);
        }

        public PageSettings GetPageSettings()
        {
            // This stub starts from a default PageSettings, ignoring the page size and margins in
            // the loaded .rdlc. The real GetPageSettings reports the page setup the report
            // definition declares.
            if (sideoppsett == null)
                sideoppsett = new PageSettings();
            return (PageSettings)sideoppsett.Clone();
        }

        public void SetPageSettings(PageSettings pageSettings)
        {
            sideoppsett = (PageSettings)pageSettings.Clone();
        }

        /// <summary>
        /// Gjengivelsen her går synkront, så ingen pågår når dette kalles; det som vises tømmes, så
        /// ingen halvferdig rapport blir stående.
        /// </summary>
        public void CancelRendering(int millisecondsTimeout)
        {
            // millisecondsTimeout is not used.
            tekst.Clear();
        }

        /// <summary>PrintLayout viser teksten som et ark med grå ramme rundt; Normal uten ramme.</summary>
        public void SetDisplayMode(DisplayMode mode)
        {
            side.Padding = mode == DisplayMode.PrintLayout ? new Padding(16) : Padding.Empty;
            side.BackColor = mode == DisplayMode.PrintLayout ? SystemColors.ControlDark : SystemColors.Window;
        }

        /// <summary>Gjengir rapporten, viser den og reiser RenderingComplete. En feil vises i stedet for rapporten.</summary>
        public void RefreshReport()
        {
            try
            {
                // The text is built on the calling thread, so RenderingComplete below has fired
                // before RefreshReport returns. The real viewer renders in the background and
                // raises RenderingComplete later.
                tekst.Text = localReport.GjengiTekst();
            }
            catch (Exception ex)
            {
                tekst.Text = "Feil ved generering av rapport: " + ex.Message;
            }
            RenderingComplete?.Invoke(this, new RenderingCompleteEventArgs());
        }

        private void SkrivUt_Click(object sender, EventArgs e)
        {
            string[] linjer = tekst.Lines;
            int neste = 0;
            try
            {
                using (var doc = new PrintDocument())
                using (var font = new Font(FontFamily.GenericMonospace, 8f))
                using (var dlg = new PrintDialog { Document = doc, UseEXDialog = true })
                {
                    doc.DefaultPageSettings = GetPageSettings();
                    doc.PrintPage += (s, pe) =>
                    {
                        float y = pe.MarginBounds.Top;
                        float h = font.GetHeight(pe.Graphics);
                        while (neste < linjer.Length && y + h <= pe.MarginBounds.Bottom)
                        {
                            pe.Graphics.DrawString(linjer[neste++], font, Brushes.Black, pe.MarginBounds.Left, y);
                            y += h;
                        }
                        pe.HasMorePages = neste < linjer.Length;
                    };
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                        doc.Print();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Utskrift", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
