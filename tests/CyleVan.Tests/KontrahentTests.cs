/*
 * Imports partners from a Kontrahent XML record and checks by XPath where each field lands in the
 * stored data, or which error comes back with code 1. Firma set to 1 makes a company and 0 makes a
 * person.
 */
using Xunit;

namespace CyleVan.Tests
{
    public class KontrahentTests
    {
        /// <summary>
        /// reszta goes inside the record after Firma, so a test can add any further fields. When
        /// given, it replaces the default empty Impeksp element.
        /// </summary>
        private static string Kontrahent(string symbol, string nazwa, int firma = 1, string reszta = "<Impeksp/>")
        {
            return "<Kontrahent><Skrotnazwy>" + symbol + "</Skrotnazwy><Pelnanazwa>" + nazwa + "</Pelnanazwa><Firma>" + firma + "</Firma>" + reszta + "</Kontrahent>";
        }

        [Fact]
        public void ImportKontrahentaZapisujeFirmeZKazdymPolem()
        {
            using (var u = new Uruchomienie())
            {
                var w = u.Uruchom(u.Wiadomosc(Kontrahent("XYZ", "XYZ Budowa Sp. z o.o.", 1, "<Nip>5540001234</Nip><Regon>123456785</Regon>"
                    + "<Krs>0000123456</Krs><Uwagi>Stały klient</Uwagi><Manager><Exxlogin>ANOWAK</Exxlogin></Manager><Telefon1>52 111 22 33</Telefon1>"
                    + "<Telefonkomorkowy>600 100 200</Telefonkomorkowy><Email>biuro@xyz.pl</Email><Fax>52 111 22 34</Fax><Www>www.xyz.pl</Www>"
                    + "<Adres>Gdańska</Adres><Adresdom>10</Adresdom><Adresmieszkanie>2</Adresmieszkanie><Kodpocztowy>85-005</Kodpocztowy>"
                    + "<Miasto><Nazwa>Bydgoszcz</Nazwa></Miasto><Wojewodztwo><Nazwa>Kujawsko Pomorskie</Nazwa></Wojewodztwo><Kraj><Nazwa>polska</Nazwa></Kraj>"
                    + "<Impeksp/><Grupacenowa>1</Grupacenowa><Idformyplatnosci>3</Idformyplatnosci><Limitwartosc>5000</Limitwartosc>"
                    + "<Terminplatnosci>21</Terminplatnosci><Rabatproc>-5</Rabatproc>")));

                // The reply's Kod is the symbol and its Id is the stored partner's Id. p matches
                // both, so every later lookup is tied to this record.
                Assert.Equal(0, w.Kod);
                Assert.Equal("XYZ", w.Result().Element("Kod").Value);
                var p = "//Podmiot[@Id=" + w.Result().Element("Id").Value + " and Sygnatura/PelnaSygnatura='XYZ']";
                // Pelnanazwa feeds both the short name and the company name.
                Assert.Equal("XYZ Budowa Sp. z o.o.", u.Pole(p + "/NazwaSkrocona"));
                Assert.Equal("XYZ Budowa Sp. z o.o.", u.Pole(p + "/Firma/Nazwa"));
                Assert.Equal("123456785", u.Pole(p + "/Firma/REGON"));
                Assert.Equal("0000123456", u.Pole(p + "/Firma/KRS"));
                Assert.Equal("5540001234", u.Pole(p + "/NIP"));
                Assert.Equal("Stały klient", u.Pole(p + "/Uwagi"));
                var adres = p + "/AdresPodstawowy/Szczegoly/";
                // The region given as Kujawsko Pomorskie is stored under the lower-case,
                // hyphenated name kujawsko-pomorskie.
                Assert.Equal("Gdańska 10/2 85-005 Bydgoszcz kujawsko-pomorskie", u.Pole(adres + "Ulica") + " " + u.Pole(adres + "NrDomu") + "/"
                    + u.Pole(adres + "NrLokalu") + " " + u.Pole(adres + "KodPocztowy") + " " + u.Pole(adres + "Miejscowosc") + " " + u.Pole(adres + "Wojewodztwo/Nazwa"));
                // The country given as polska is stored capitalised.
                Assert.Equal("Polska", u.Pole(p + "/AdresPodstawowy/Panstwo/Nazwa"));
                // The mobile is the primary phone; e-mail, fax and website are each primary of their kind.
                Assert.Equal("600 100 200", u.Pole(p + "/Kontakty/Kontakt[Rodzaj/Nazwa='Telefon' and Podstawowy='true']/Wartosc"));
                // The landline from Telefon1 is kept as a second, non-primary phone.
                Assert.Equal("52 111 22 33", u.Pole(p + "/Kontakty/Kontakt[Rodzaj/Nazwa='Telefon' and Podstawowy='false']/Wartosc"));
                Assert.Equal("biuro@xyz.pl", u.Pole(p + "/Kontakty/Kontakt[Rodzaj/Nazwa='E-mail' and Podstawowy='true']/Wartosc"));
                Assert.Equal("52 111 22 34", u.Pole(p + "/Kontakty/Kontakt[Rodzaj/Nazwa='Faks' and Podstawowy='true']/Wartosc"));
                Assert.Equal("www.xyz.pl", u.Pole(p + "/Kontakty/Kontakt[Rodzaj/Nazwa='Strona WWW' and Podstawowy='true']/Wartosc"));
                // The login ANOWAK is stored in lower case, both as the primary carer and exactly
                // once among the carers.
                Assert.Equal("anowak", u.Pole(p + "/OpiekunPodstawowy/Login"));
                Assert.Equal(1, u.Ile(p + "/Opiekunowie/Uzytkownik[Login='anowak']"));
                // Payment form id 3 becomes Przelew, taking 100 percent.
                Assert.Equal("Przelew", u.Pole(p + "/DomyslneFormyPlatnosci/FormaPlatnosciPodmiotu/FormaPlatnosci/Nazwa"));
                Assert.Equal("100", u.Pole(p + "/DomyslneFormyPlatnosci/FormaPlatnosciPodmiotu/Procent"));
                // Price group 1 gives the Hurtowa A price level. Rabatproc -5 gives the discount
                // named Kontrahenta 5%, with the sign dropped.
                Assert.Equal("Hurtowa A", u.Pole(p + "/PoziomCen/Nazwa"));
                Assert.Equal("Kontrahenta 5%", u.Pole(p + "/Rabat/Nazwa"));
                // The credit limit and the sales payment term keep the given numbers, 5000 and 21.
                Assert.Equal("5000", u.Pole(p + "/LimitKredytuKupieckiego"));
                Assert.Equal("21", u.Pole(p + "/TerminPlatnosciSprzedaz"));
            }
        }

        [Fact]
        public void ImportKontrahentaBezOpiekunaZapisujeOsobe()
        {
            using (var u = new Uruchomienie())
            {
                // Firma 0 makes a person. Jan Maria Kowalski splits into the first names Jan Maria
                // and the surname Kowalski. With no Manager element there is no carer and no
                // company part.
                var w = u.Uruchom(u.Wiadomosc(Kontrahent("KOWALSKI", "Jan Maria Kowalski", 0)));

                Assert.Equal(0, w.Kod);
                Assert.Equal("Jan Maria", u.Pole("//Podmiot[Sygnatura/PelnaSygnatura='KOWALSKI']/Osoba/Imie"));
                Assert.Equal("Kowalski", u.Pole("//Podmiot[Sygnatura/PelnaSygnatura='KOWALSKI']/Osoba/Nazwisko"));
                Assert.Equal(0, u.Ile("//Podmiot[Sygnatura/PelnaSygnatura='KOWALSKI']/Firma"));
                Assert.Equal(0, u.Ile("//Podmiot[Sygnatura/PelnaSygnatura='KOWALSKI']//Uzytkownik"));
                Assert.Equal(0, u.Ile("//Podmiot[Sygnatura/PelnaSygnatura='KOWALSKI']/OpiekunPodstawowy"));
            }
        }

        [Fact]
        public void ImportKontrahentaOdrzucaIstniejacegoIPustaNazwe()
        {
            using (var u = new Uruchomienie())
            {
                var w = u.Uruchom(u.Wiadomosc(Kontrahent("abc", "ABC")));
                Assert.Equal(1, w.Kod);
                Assert.Contains("Istnieje już klient o takim symbolu: abc", w.Bledy);

                // A new symbol linked, for this system and source version, to a stored partner.
                w = u.Uruchom(u.Wiadomosc(Kontrahent("ABC2", "ABC", 1, "<Impeksp><Impeksp><Idsystemout>7</Idsystemout><Idout>1</Idout>"
                    + "<Wersjazrodla>1</Wersjazrodla></Impeksp></Impeksp>")));
                Assert.Equal(1, w.Kod);
                Assert.Contains("Istnieje już klient o takim symbolu: ABC2", w.Bledy);

                // An empty name fails validation. The errors hold a wrapping message plus the
                // validation text naming the Nazwa field.
                w = u.Uruchom(u.Wiadomosc(Kontrahent("BEZNAZWY", "")));
                Assert.Equal(1, w.Kod);
                Assert.Contains("Błąd podczas zapisywania kontrahenta:", w.Bledy);
                Assert.Contains("Nazwa firmy jest wymagana => Nazwa", w.Bledy);
                // After all three refusals a single partner is still stored, so none of them added
                // one.
                Assert.Equal(1, u.Ile("//Podmioty/Podmiot"));
            }
        }
    }
}
