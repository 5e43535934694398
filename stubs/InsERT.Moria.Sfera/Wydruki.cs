// STAND-IN: not the ERP's print engine. The prints of the stand-in for the ERP's Sfera API: a
// print exports a plain one-page PDF that names the template, the document's number, its partner,
// its lines and its totals.
using InsERT.Moria.ModelDanych;
using InsERT.Moria.Sfera;
using InsERT.Moria.Wydruki.Enums;
using InsERT.Mox.Formatting;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace InsERT.Moria.Wydruki.Enums
{
    /// <summary>
    /// The print-template type, the number that a configuration and a template carry (3000 for a
    /// sales invoice).
    /// </summary>
    public enum TypWzorcaWydruku
    {
    }
}

namespace InsERT.Mox.Formatting
{
    public static class Formatowanie
    {
        private static readonly CultureInfo polski = CultureInfo.GetCultureInfo("pl-PL");

        public static string Kwota(decimal kwota)
        {
            return kwota.ToString("F2", polski);
        }

        public static string Ilosc(decimal ilosc)
        {
            return ilosc.ToString("0.####", polski);
        }
    }
}

namespace InsERT.Moria.Wydruki
{
    public class WzorzecWydruku : Encja
    {
        public string Nazwa { get; set; }
        // The print-template type that it prints.
        public int Typ { get; set; }
    }

    public class ParametryDrukowania
    {
        private WzorzecWydruku wybranyWzorzec;

        public IEnumerable<WzorzecWydruku> DostepneWzorce { get; internal set; }

        // The first available template unless another one is chosen.
        public WzorzecWydruku WybranyWzorzec
        {
            get { return wybranyWzorzec ?? DostepneWzorce.FirstOrDefault(); }
            set { wybranyWzorzec = value; }
        }

        public string NazwaDokumentuUzytkownika { get; set; }
        public string SciezkaEksportu { get; set; }
    }

    public interface IWydruk : IDisposable
    {
        object ObiektDoWydruku { get; set; }
        ParametryDrukowania ParametryDrukowania { get; }
        void Eksport();
        IEnumerable<string> PobierzListeBledow();
    }

    public class MenedzerWydrukow
    {
        private readonly Uchwyt sfera;

        internal MenedzerWydrukow(Uchwyt sfera)
        {
            this.sfera = sfera;
        }

        public IWydruk Utworz(TypWzorcaWydruku typ)
        {
            return new Wydruk(typ, sfera.Baza.WzorceWydruku.Where(w => w.Typ == (int)typ).ToList());
        }
    }

    internal class Wydruk : IWydruk
    {
        private readonly TypWzorcaWydruku typ;
        private readonly List<string> bledy = new List<string>();

        public Wydruk(TypWzorcaWydruku typ, List<WzorzecWydruku> wzorce)
        {
            this.typ = typ;
            ParametryDrukowania = new ParametryDrukowania { DostepneWzorce = wzorce };
        }

        public object ObiektDoWydruku { get; set; }
        public ParametryDrukowania ParametryDrukowania { get; }

        /// <summary>
        /// Writes <SciezkaEksportu>/<NazwaDokumentuUzytkownika>.pdf, replacing an older file.
        /// </summary>
        public void Eksport()
        {
            bledy.Clear();
            var wzorzec = ParametryDrukowania.WybranyWzorzec;
            if (wzorzec == null)
                bledy.Add("Brak wzorca wydruku typu " + (int)typ);
            else if (!Directory.Exists(ParametryDrukowania.SciezkaEksportu))
                bledy.Add("Katalog eksportu nie istnieje: " + ParametryDrukowania.SciezkaEksportu);
            else
                File.WriteAllBytes(Path.Combine(ParametryDrukowania.SciezkaEksportu, ParametryDrukowania.NazwaDokumentuUzytkownika + ".pdf"), Pdf.Strona(Wiersze(wzorzec, (Dokument)ObiektDoWydruku)));
        }

        private static IEnumerable<string> Wiersze(WzorzecWydruku wzorzec, Dokument d)
        {
            yield return "Wzorzec: " + wzorzec.Nazwa;
            yield return d.Konfiguracja.Nazwa + " " + d.NumerWewnetrzny.PelnaSygnatura;
            yield return "Data: " + d.DataWprowadzenia.ToString("yyyy-MM-dd");
            yield return "Nabywca: " + d.Podmiot?.NazwaSkrocona + " (" + d.Podmiot?.Sygnatura.PelnaSygnatura + ")";
            yield return "";
            int lp = 0;
            foreach (var p in d.Pozycje)
                yield return ++lp + ". " + p.Asortyment.Symbol + " " + p.Asortyment.Nazwa + ": " + Formatowanie.Ilosc(p.Ilosc) + " " + p.JednostkaMiary?.Symbol
                    + " x " + Formatowanie.Kwota(p.Cena.NettoPoRabacie) + " = netto " + Formatowanie.Kwota(p.Wartosc.NettoPoRabacie)
                    + ", VAT " + p.StawkaVat?.Symbol + ": " + Formatowanie.Kwota(p.Wartosc.VatPoRabacie) + ", brutto " + Formatowanie.Kwota(p.Wartosc.BruttoPoRabacie);
            yield return "";
            yield return "Razem netto: " + Formatowanie.Kwota(d.Wartosc.NettoPoRabacie) + "  VAT: " + Formatowanie.Kwota(d.Wartosc.VatPoRabacie) + "  brutto: " + Formatowanie.Kwota(d.Wartosc.BruttoPoRabacie) + " " + d.Waluta?.Symbol;
            yield return "Do zapłaty: " + Formatowanie.Kwota(d.KwotaDoZaplaty) + " " + d.Waluta?.Symbol;
        }

        public IEnumerable<string> PobierzListeBledow()
        {
            return bledy;
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A plain one-page PDF of text lines in Helvetica. The Polish letters that WinAnsiEncoding
    /// lacks get the codes from 128 on, named by the font encoding's Differences.
    /// </summary>
    internal static class Pdf
    {
        private const string Polskie = "ĄąĆćĘęŁłŃńŚśŹźŻż";
        private const string Glify = "/Aogonek/aogonek/Cacute/cacute/Eogonek/eogonek/Lslash/lslash/Nacute/nacute/Sacute/sacute/Zacute/zacute/Zdotaccent/zdotaccent";

        public static byte[] Strona(IEnumerable<string> wiersze)
        {
            var tresc = new StringBuilder("BT /F1 10 Tf 14 TL 40 810 Td");
            foreach (var wiersz in wiersze)
                tresc.Append(" (").Append(Tekst(wiersz)).Append(") '");
            tresc.Append(" ET");
            var obiekty = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding << /Type /Encoding /BaseEncoding /WinAnsiEncoding /Differences [128 " + Glify + "] >> >>",
                "<< /Length " + tresc.Length + " >>\nstream\n" + tresc + "\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var przesuniecia = new List<int>();
            for (int i = 0; i < obiekty.Length; i++)
            {
                przesuniecia.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(obiekty[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(obiekty.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (var p in przesuniecia)
                pdf.Append(p.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(obiekty.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            // One character is one byte.
            return Encoding.GetEncoding(28591).GetBytes(pdf.ToString());
        }

        private static string Tekst(string wiersz)
        {
            var tekst = new StringBuilder();
            foreach (var c in wiersz)
            {
                int polska = Polskie.IndexOf(c);
                char znak = polska >= 0 ? (char)(128 + polska) : c < 256 ? c : '?';
                if (znak == '(' || znak == ')' || znak == '\\')
                    tekst.Append('\\');
                tekst.Append(znak);
            }
            return tekst.ToString();
        }
    }
}
