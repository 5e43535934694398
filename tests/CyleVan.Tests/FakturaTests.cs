/*
 * Exports sales documents to PDF from an XML message whose Fakhead record carries the document
 * number, then checks the reply, the written file and the errors. A test that needs a fresh
 * invoice first turns a two-line order into one with FAKHEAD_DO_ZK=1. It then asks for the export
 * into the folder given by EKSPORT_KATALOG, optionally naming a template by EKSPORT_IDWYDRUK. The
 * PDF is read back as raw text and searched for phrases.
 */
using System.IO;
using System.Text;
using Xunit;

namespace CyleVan.Tests
{
    public class FakturaTests
    {
        private static readonly string Rok = ZamowienieTests.Rok;

        /// <summary>
        /// The Id 77 comes back unchanged as the reply's Id, as the first test asserts.
        /// </summary>
        private static string Faktura(string numer)
        {
            return "<Fakhead><Id>77</Id><Numer_str>" + numer + "</Numer_str></Fakhead>";
        }

        /// <summary>
        /// An empty template name leaves the choice to the default, which the first test shows to
        /// be the Faktura VAT template.
        /// </summary>
        private static Wynik Eksportuj(Uruchomienie u, string numer, string katalog, string wzorzec = "")
        {
            return u.Uruchom(u.Wiadomosc(Faktura(numer), "EKSPORT_KATALOG=" + katalog + "\nEKSPORT_IDWYDRUK=" + wzorzec));
        }

        /// <summary>
        /// Code page 28591 maps every byte to one char, so the PDF's bytes can be searched as text.
        /// </summary>
        private static string Tekst(string plik)
        {
            return File.ReadAllText(plik, Encoding.GetEncoding(28591));
        }

        [Fact]
        public void EksportFakturyZapisujePdf()
        {
            using (var u = new Uruchomienie())
            {
                Assert.Equal(0, u.Uruchom(u.Wiadomosc(ZamowienieTests.Zamowienie(ZamowienieTests.DwiePozycje), "FAKHEAD_DO_ZK=1")).Kod);
                // The file is named after the document number with the first character of Rok
                // replaced by an underscore, just as KFS 1/2026 gives KFS 1_2026.pdf below.
                var pdf = Path.Combine(u.Serwer, "FS 1_" + Rok.Substring(1) + ".pdf");
                // The export must overwrite an older file at this path.
                File.WriteAllText(pdf, "stary plik");

                var w = Eksportuj(u, "FS 1" + Rok, u.Serwer);

                Assert.Equal(0, w.Kod);
                Assert.Equal("77", w.Result().Element("Id").Value);
                Assert.Equal("FS 1" + Rok, w.Result().Element("Kod").Value);
                var tekst = Tekst(pdf);
                Assert.StartsWith("%PDF-", tekst);
                // The closing parenthesis ends the PDF string of the template line. It proves the
                // default template is exactly Faktura VAT and not the longer name used below. The
                // total uses a decimal comma.
                foreach (var fraza in new[] { "Wzorzec: Faktura VAT)", "FS 1" + Rok, "ABC Hurtownia Sp. z o.o.", "MLOTEK", "WKRETY", "brutto: 129,06 PLN" })
                    Assert.Contains(fraza, tekst);

                // Naming a template picks it and rewrites the same file.
                Assert.Equal(0, Eksportuj(u, "FS 1" + Rok, u.Serwer, "Faktura VAT z rabatami").Kod);
                Assert.Contains("Wzorzec: Faktura VAT z rabatami)", Tekst(pdf));
            }
        }

        [Fact]
        public void EksportKorektyZapisujePdf()
        {
            using (var u = new Uruchomienie())
            {
                Assert.Equal(0, Eksportuj(u, "KFS 1/2026", u.Serwer).Kod);

                var tekst = Tekst(Path.Combine(u.Serwer, "KFS 1_2026.pdf"));
                // A correction's totals are printed negative.
                foreach (var fraza in new[] { "Wzorzec: Korekta faktury", "KFS 1/2026", "ABC Hurtownia Sp. z o.o.", "MLOTEK", "brutto: -98,40 PLN" })
                    Assert.Contains(fraza, tekst);
            }
        }

        [Fact]
        public void EksportFakturyZglaszaBledy()
        {
            using (var u = new Uruchomienie())
            {
                Assert.Equal(0, u.Uruchom(u.Wiadomosc(ZamowienieTests.Zamowienie(ZamowienieTests.DwiePozycje), "FAKHEAD_DO_ZK=1")).Kod);

                // An unknown number, an order's number and a missing export folder each end with
                // code 1.
                var w = Eksportuj(u, "FS 9/2000", u.Serwer);
                Assert.Equal(1, w.Kod);
                Assert.Contains("Nie znaleziono faktury o numerze FS 9/2000", w.Bledy);

                w = Eksportuj(u, "ZK 1" + Rok, u.Serwer);
                Assert.Equal(1, w.Kod);
                Assert.Contains("Nieobsługiwany typ dokumentu", w.Bledy);

                // A missing folder reports both the wrapping message and the export's own error,
                // and it leaves no PDF behind.
                w = Eksportuj(u, "FS 1" + Rok, Path.Combine(u.Serwer, "brak"));
                Assert.Equal(1, w.Kod);
                Assert.Contains("Błąd podczas pobierania faktury:", w.Bledy);
                Assert.Contains("Katalog eksportu nie istnieje", w.Bledy);
                Assert.Empty(Directory.GetFiles(u.Serwer, "*.pdf"));
            }
        }
    }
}
