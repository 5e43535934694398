/*
 * Tests the order import end to end. Each test builds an EWData message from the Pozycja and
 * Zamowienie helpers, runs CyleVan.exe on a fresh database copy, and checks the exit code, stdout
 * or stderr and the stored documents by XPath. Customer orders (Idtypu 1) are expected as ZK.
 * Supplier orders (Idtypu 2, or a category listed in ZAMHEAD_ZD_IDKATEGORII) are expected as ZD,
 * numbered within the current year. Failing runs are expected to exit with 1 and report on stderr.
 */
using System;
using Xunit;

namespace CyleVan.Tests
{
    public class ZamowienieTests
    {
        /// <summary>
        /// Document signatures end in the current year, so the first ZK of a run is expected as "ZK
        /// 1" followed by this suffix.
        /// </summary>
        public static readonly string Rok = "/" + DateTime.Now.Year;

        /// <summary>
        /// The Modyfikator element is left out when modyfikator is null; the delivery tests use it
        /// for the delivery code. Rabat goes into Rabatproc as given, and -10 there yields a price
        /// 10 % lower: 40 becomes 36 in the first test.
        /// </summary>
        public static string Pozycja(string symbol, string ilosc, string cena, string rabat = "0", string jednostka = "szt.", string vat = "23", string modyfikator = null)
        {
            return "<Zamdetail><Towar><Skrotnazwy>" + symbol + "</Skrotnazwy><Impeksp/></Towar><Ilosc>" + ilosc + "</Ilosc><Jednostka><Nazwa>" + jednostka
                + "</Nazwa></Jednostka><VAT><Nazwa>" + vat + "</Nazwa></VAT><Rabatproc>" + rabat + "</Rabatproc><Cenawaldok>" + cena + "</Cenawaldok>"
                + (modyfikator == null ? "" : "<Modyfikator>" + modyfikator + "</Modyfikator>") + "</Zamdetail>";
        }

        // Two lines: 2 x 40 less 10 % at 23 % VAT, and 1.5 kg x 25 at 8 %: gross 88.56 + 40.50.
        public static readonly string DwiePozycje = Pozycja("MLOTEK", "2", "40", "-10") + Pozycja("wkrety", "1.5", "25", "0", "kg", "8%");

        /// <summary>
        /// Kursl 430 over Kursm 100 gives the rate 4.3 that the EUR tests expect. Idformyplatnosci
        /// 1 comes out as cash and 3 as transfer. Terminplatnosci 14 becomes the payment's
        /// TerminDni.
        /// </summary>
        public static string Zamowienie(string pozycje, int typ = 1, string kontrahent = "ABC", string magazyn = "MAG", string waluta = "PLN", int forma = 1, int kategoria = 0)
        {
            return "<Zamhead><Idtypu>" + typ + "</Idtypu><Idkategorii>" + kategoria + "</Idkategorii><Numerstr>12/A</Numerstr><Kontrahent><Skrotnazwy>" + kontrahent
                + "</Skrotnazwy><Impeksp/></Kontrahent><Magazyn><Infostring>" + magazyn + "</Infostring></Magazyn><Waluta><Kod>" + waluta
                + "</Kod></Waluta><Kursl>430</Kursl><Kursm>100</Kursm><Idformyplatnosci>" + forma + "</Idformyplatnosci><Terminplatnosci>14</Terminplatnosci>"
                + "<Operator><Exxlogin>anowak</Exxlogin></Operator><Pozycje>" + pozycje + "</Pozycje></Zamhead>";
        }

        [Fact]
        public void ZamowienieOdKlientaZapisujeZKZPozycjamiIPlatnoscia()
        {
            using (var u = new Uruchomienie())
            {
                // The extra options set the external number to Numerstr with the prefix WWW-,
                // giving WWW-12/A, and copy Numerstr into the remarks.
                var w = u.Uruchom(u.Wiadomosc(Zamowienie(DwiePozycje), "ZAMHEAD_NUMERZEWNETRZNY_ZK=NUMERSTR\nZAMHEAD_NUMERZEWNETRZNY_ZK_PREFIX=WWW-\nZAMHEAD_UWAGI_NUMERSTR=1"));

                Assert.Equal(0, w.Kod);
                Assert.Equal("ZK 1" + Rok, w.Result().Element("Kod").Value);
                // Matching both the Id from stdout and the signature proves the reported Id
                // belongs to the saved ZK.
                var d = "//Dokument[@Id=" + w.Result().Element("Id").Value + " and NumerWewnetrzny/PelnaSygnatura='ZK 1" + Rok + "']";
                Assert.Equal("Bez rezerwacji", u.Pole(d + "/StatusDokumentu/Nazwa"));
                Assert.Equal("ABC", u.Pole(d + "/Podmiot/Sygnatura/PelnaSygnatura"));
                Assert.Equal("ABC", u.Pole(d + "/Odbiorca/Sygnatura/PelnaSygnatura"));
                Assert.Equal("FS", u.Pole(d + "/KonfiguracjaRealizujacego/Symbol"));
                Assert.Equal("MAG", u.Pole(d + "/Magazyn/Symbol"));
                Assert.Equal("Nowak", u.Pole(d + "/WystawilaOsoba/Nazwisko"));
                Assert.Equal("WWW-12/A", u.Pole(d + "/NumerZewnetrzny"));
                Assert.Equal("12/A", u.Pole(d + "/Uwagi"));
                // A PLN order stores no exchange-rate element at all.
                Assert.Equal(0, u.Ile(d + "/KursWalutyDokumentu"));
                Assert.Equal(36m, u.Kwota(d + "/Pozycje/PozycjaDokumentu[1]/Cena/NettoPoRabacie"));
                Assert.Equal(88.56m, u.Kwota(d + "/Pozycje/PozycjaDokumentu[1]/Wartosc/BruttoPoRabacie"));
                Assert.Equal("kg", u.Pole(d + "/Pozycje/PozycjaDokumentu[2]/JednostkaMiary/Symbol"));
                Assert.Equal(3m, u.Kwota(d + "/Pozycje/PozycjaDokumentu[2]/Wartosc/VatPoRabacie"));
                Assert.Equal(109.5m, u.Kwota(d + "/Wartosc/NettoPoRabacie"));
                Assert.Equal(19.56m, u.Kwota(d + "/Wartosc/VatPoRabacie"));
                Assert.Equal(129.06m, u.Kwota(d + "/KwotaDoZaplaty"));
                Assert.Equal(1, u.Ile(d + "/Platnosci/Platnosc"));
                Assert.Equal("Gotówka", u.Pole(d + "/Platnosci/Platnosc/FormaPlatnosci/Nazwa"));
                Assert.Equal(129.06m, u.Kwota(d + "/Platnosci/Platnosc/Kwota"));
            }
        }

        [Fact]
        public void ZamowienieOdKlientaRezerwujeStanIPrzyjmujeKursWaluty()
        {
            using (var u = new Uruchomienie())
            {
                // With stock reservation on, the status is "Rezerwacja stanu" instead of "Bez
                // rezerwacji". The EUR order keeps the rate from the message, 430 / 100 = 4.3,
                // flagged as entered by hand.
                Assert.Equal(0, u.Uruchom(u.Wiadomosc(Zamowienie(DwiePozycje, waluta: "EUR"), "ZAMHEAD_REZERWUJ_STAN=1")).Kod);

                var d = "//Dokument[NumerWewnetrzny/PelnaSygnatura='ZK 1" + Rok + "']";
                Assert.Equal("Rezerwacja stanu", u.Pole(d + "/StatusDokumentu/Nazwa"));
                Assert.Equal("EUR", u.Pole(d + "/Waluta/Symbol"));
                Assert.Equal(4.3m, u.Kwota(d + "/KursWalutyDokumentu/Kurs"));
                Assert.Equal("true", u.Pole(d + "/KursWalutyDokumentu/RecznieEdytowany"));
            }
        }

        [Theory]
        [InlineData("NIKT", "MAG", "MLOTEK", "szt.", "23", "Brak kontrahenta o symbolu NIKT!")]
        [InlineData("ABC", "XXX", "MLOTEK", "szt.", "23", "Nie znaleziono magazynu o kodzie: \"XXX\"!")]
        [InlineData("ABC", "MAG", "BRAK", "szt.", "23", "Nie istnieje towar o symbolu BRAK!")]
        [InlineData("ABC", "MAG", "MLOTEK", "beczka", "23", "Nie znaleziono jednostki miary o nazwie beczka!")]
        [InlineData("ABC", "MAG", "MLOTEK", "szt.", "7", "Nie znaleziono stawki VAT o nazwie 7!")]
        public void ZamowienieOdKlientaZNieznanymDanymNicNieZapisuje(string kontrahent, string magazyn, string towar, string jednostka, string vat, string komunikat)
        {
            using (var u = new Uruchomienie())
            {
                // Each case breaks one lookup (customer, warehouse, product, unit or VAT rate)
                // while the other values match the demo data, and the matching error text must
                // appear on stderr.
                var w = u.Uruchom(u.Wiadomosc(Zamowienie(Pozycja(towar, "1", "10", "0", jednostka, vat), kontrahent: kontrahent, magazyn: magazyn)));

                Assert.Equal(1, w.Kod);
                Assert.Contains(komunikat, w.Bledy);
                // One child under Dokumenty is the count when nothing was saved; the delivery test
                // reaches 3 after two successful orders.
                Assert.Equal(1, u.Ile("//Dokumenty/*"));
            }
        }

        [Fact]
        public void ZamowienieOdKlientaBezPozycjiNieZapisujeSie()
        {
            using (var u = new Uruchomienie())
            {
                // An empty Pozycje element is rejected only when the ZK is saved, and the
                // validation text is passed through to stderr.
                var w = u.Uruchom(u.Wiadomosc(Zamowienie("")));

                Assert.Equal(1, w.Kod);
                Assert.Contains("Błąd podczas zapisywania ZK:", w.Bledy);
                Assert.Contains("Dokument musi mieć co najmniej jedną pozycję => Pozycje", w.Bledy);
                Assert.Equal(1, u.Ile("//Dokumenty/*"));
            }
        }

        [Fact]
        public void ZamowienieOdKlientaRezerwujeDostawe()
        {
            using (var u = new Uruchomienie())
            {
                const string dostawy = "ZAMHEAD_REZERWACJA_DOSTAWY=1";
                // With delivery reservation on, a line's Modyfikator is taken as the delivery
                // code, and the full line quantity of 4 is reserved against it.
                var w = u.Uruchom(u.Wiadomosc(Zamowienie(Pozycja("MLOTEK", "4", "40", modyfikator: "D/2026/001")), dostawy));
                Assert.Equal(0, w.Kod);
                var d = "//Dokument[NumerWewnetrzny/PelnaSygnatura='ZK 1" + Rok + "']";
                Assert.Equal("Rezerwacja dostaw", u.Pole(d + "/StatusDokumentu/Nazwa"));
                Assert.Equal("D/2026/001", u.Pole(d + "/Pozycje/PozycjaDokumentu/Rezerwacje/RezerwacjaDostawy/KodDostawy"));
                Assert.Equal(4m, u.Kwota(d + "/Pozycje/PozycjaDokumentu/Rezerwacje/RezerwacjaDostawy/Ilosc"));

                // D/2026/002 holds 5; D/2026/001 has 6 left after the first order.
                w = u.Uruchom(u.Wiadomosc(Zamowienie(Pozycja("MLOTEK", "6", "40", modyfikator: "D/2026/002")), dostawy));
                Assert.Equal(1, w.Kod);
                Assert.Contains("Dla towaru o symbolu MLOTEK przekroczono dostępną ilość w dostawie o kodzie D/2026/002 !", w.Bledy);
                // D/2026/001 started with 10 (4 reserved plus 6 left), so 7 fails, while the 6 on
                // the next run uses it up exactly.
                w = u.Uruchom(u.Wiadomosc(Zamowienie(Pozycja("MLOTEK", "7", "40", modyfikator: "D/2026/001")), dostawy));
                Assert.Equal(1, w.Kod);
                Assert.Contains("przekroczono dostępną ilość w dostawie o kodzie D/2026/001", w.Bledy);
                Assert.Equal(0, u.Uruchom(u.Wiadomosc(Zamowienie(Pozycja("MLOTEK", "6", "40", modyfikator: "D/2026/001")), dostawy)).Kod);

                w = u.Uruchom(u.Wiadomosc(Zamowienie(Pozycja("MLOTEK", "1", "40", modyfikator: "D/X")), dostawy));
                Assert.Equal(1, w.Kod);
                Assert.Contains("Dla towaru o symbolu MLOTEK nie znaleziono dostawy o kodzie D/X!", w.Bledy);
                // WKRETY has no deliveries at all, so its line cannot be split over them.
                w = u.Uruchom(u.Wiadomosc(Zamowienie(Pozycja("WKRETY", "1", "25", modyfikator: "D/2026/001")), dostawy));
                Assert.Equal(1, w.Kod);
                Assert.Contains("Dla towaru o symbolu WKRETY nie można wykonać rozbicia pozycji (brak dostaw", w.Bledy);
                // The baseline 1 plus the two orders that succeeded; the four failed runs add
                // nothing.
                Assert.Equal(3, u.Ile("//Dokumenty/*"));
            }
        }

        [Fact]
        public void ZamowienieOdKlientaGenerujeFaktureTylkoWKonfiguracjiFS()
        {
            using (var u = new Uruchomienie())
            {
                // FAKHEAD_DO_ZK=1 also turns the saved ZK into a sales invoice with the same two
                // lines and the 129.06 total, reported in the Log element of stdout.
                var w = u.Uruchom(u.Wiadomosc(Zamowienie(DwiePozycje), "FAKHEAD_DO_ZK=1"));
                Assert.Equal(0, w.Kod);
                Assert.Contains("Wygenerowano FS 1" + Rok, w.Result().Element("Log").Value);
                var fs = "//Dokument[NumerWewnetrzny/PelnaSygnatura='FS 1" + Rok + "']";
                Assert.Equal("FakturaSprzedazy", u.Pole(fs + "/Konfiguracja/TypDokumentu"));
                Assert.Equal("ABC", u.Pole(fs + "/Podmiot/Sygnatura/PelnaSygnatura"));
                Assert.Equal(2, u.Ile(fs + "/Pozycje/PozycjaDokumentu"));
                Assert.Equal(129.06m, u.Kwota(fs + "/KwotaDoZaplaty"));

                // Realizing as PA instead of FS makes invoice generation fail with exit 1, yet the
                // order is still stored as ZK 2, so the failure comes after the order is saved.
                w = u.Uruchom(u.Wiadomosc(Zamowienie(DwiePozycje), "FAKHEAD_DO_ZK=1\nZAMHEAD_REALIZUJJAKO_ZK=PA"));
                Assert.Equal(1, w.Kod);
                Assert.Contains("Generować można tylko FS (wyeksportowano tylko zamówienie)", w.Bledy);
                Assert.Equal(1, u.Ile("//Dokument[NumerWewnetrzny/PelnaSygnatura='ZK 2" + Rok + "' and KonfiguracjaRealizujacego/Symbol='PA']"));
                // Only the invoice from the first run exists.
                Assert.Equal(1, u.Ile("//Dokument[Konfiguracja/Symbol='FS']"));
            }
        }

        [Fact]
        public void ZamowienieDoDostawcyZapisujeZDZPrzelewem()
        {
            using (var u = new Uruchomienie())
            {
                // Idtypu 2 makes a supplier order; forma 3 is expected as one transfer payment
                // over the whole gross 129.06, with the 14-day term.
                var w = u.Uruchom(u.Wiadomosc(Zamowienie(DwiePozycje, typ: 2, forma: 3)));

                Assert.Equal(0, w.Kod);
                Assert.Equal("ZD 1" + Rok, w.Result().Element("Kod").Value);
                var d = "//Dokument[@Id=" + w.Result().Element("Id").Value + " and NumerWewnetrzny/PelnaSygnatura='ZD 1" + Rok + "']";
                Assert.Equal("ZamowienieDoDostawcy", u.Pole(d + "/Konfiguracja/TypDokumentu"));
                Assert.Equal(2, u.Ile(d + "/Pozycje/PozycjaDokumentu"));
                Assert.Equal(129.06m, u.Kwota(d + "/Wartosc/BruttoPoRabacie"));
                Assert.Equal("Przelew", u.Pole(d + "/FormaPlatnosci/Nazwa"));
                Assert.Equal(1, u.Ile(d + "/Platnosci/Platnosc"));
                Assert.Equal("Przelew", u.Pole(d + "/Platnosci/Platnosc/FormaPlatnosci/Nazwa"));
                Assert.Equal(129.06m, u.Kwota(d + "/Platnosci/Platnosc/Kwota"));
                Assert.Equal("14", u.Pole(d + "/Platnosci/Platnosc/TerminDni"));
            }
        }

        [Fact]
        public void ZamowienieDoDostawcyZKategoriiIZGotowkaWWalucie()
        {
            using (var u = new Uruchomienie())
            {
                // A customer order's category listed in ZAMHEAD_ZD_IDKATEGORII makes a supplier order.
                var w = u.Uruchom(u.Wiadomosc(Zamowienie(DwiePozycje, typ: 1, kategoria: 5, waluta: "EUR"), "ZAMHEAD_ZD_IDKATEGORII=4,5"));

                Assert.Equal(0, w.Kod);
                Assert.Equal("ZD 1" + Rok, w.Result().Element("Kod").Value);
                var p = "//Dokument[NumerWewnetrzny/PelnaSygnatura='ZD 1" + Rok + "']/Platnosci/Platnosc";
                Assert.Equal(1, u.Ile(p));
                Assert.Equal("Gotówka", u.Pole(p + "/FormaPlatnosci/Nazwa"));
                Assert.Equal(129.06m, u.Kwota(p + "/Kwota"));
                Assert.Equal(4.3m, u.Kwota(p + "/KursWalutyDokumentu/Kurs"));
                Assert.Equal("true", u.Pole(p + "/KursWalutyDokumentu/RecznieEdytowany"));
            }
        }
    }
}
