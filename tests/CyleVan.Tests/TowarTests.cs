/*
 * Imports products from Towar XML records and checks by XPath the stored fields, the refusals that
 * end with code 1, and how a kind's template supplies the unit and VAT rate. Each test starts from
 * data that already holds two products.
 */
using Xunit;

namespace CyleVan.Tests
{
    public class TowarTests
    {
        /// <summary>
        /// Idrodzaj picks the kind; the tests below expect 0 to give Towar, 1 Usługa and 3 Opłata.
        /// No barcode is sent unless kod is given.
        /// </summary>
        private static string Towar(string symbol, string nazwa, int rodzaj = 0, string jednostka = "szt.", string vat = "23%", string kod = "")
        {
            return "<Towar><Skrotnazwy>" + symbol + "</Skrotnazwy><Nazwa>" + nazwa + "</Nazwa><Kod>" + kod + "</Kod><Idrodzaj>" + rodzaj
                + "</Idrodzaj><Jednostka><Nazwa>" + jednostka + "</Nazwa></Jednostka><VAT><Nazwa>" + vat + "</Nazwa></VAT></Towar>";
        }

        [Fact]
        public void ImportTowaruZapisujeTowarZCenamiIKodem()
        {
            using (var u = new Uruchomienie())
            {
                var w = u.Uruchom(u.Wiadomosc("<Towar><Skrotnazwy>SRUBOKRET</Skrotnazwy><Nazwa>Śrubokręt płaski</Nazwa><Kod>5901234123464</Kod>"
                    + "<Sww>25.73.10</Sww><Modyfikator>Opis</Modyfikator><Idrodzaj>0</Idrodzaj><Grupa><Nazwa>narzędzia</Nazwa></Grupa>"
                    + "<Jednostka><Nazwa>szt.</Nazwa></Jednostka><VAT><Nazwa>23%</Nazwa></VAT><Cena0>19.90</Cena0><Cena1>17.50</Cena1>"
                    + "<Cena2>16.80</Cena2><Cena3>16</Cena3><Cena4>15.50</Cena4><Cenazakupu>11.20</Cenazakupu><Www>https://example.com</Www></Towar>"));

                Assert.Equal(0, w.Kod);
                Assert.Equal("SRUBOKRET", w.Result().Element("Kod").Value);
                var t = "//Asortyment[@Id=" + w.Result().Element("Id").Value + " and Symbol='SRUBOKRET']";
                Assert.Equal("Śrubokręt płaski", u.Pole(t + "/Nazwa"));
                Assert.Equal("Towar", u.Pole(t + "/Rodzaj/Nazwa"));
                // The group narzędzia is stored capitalised, and Sww is stored as PKWiU.
                Assert.Equal("Narzędzia", u.Pole(t + "/Grupa/Nazwa"));
                Assert.Equal("25.73.10", u.Pole(t + "/PKWiU"));
                // The VAT name 23% is stored as the rate symbol 23.
                Assert.Equal("23", u.Pole(t + "/StawkaVatSprzedaz/Symbol"));
                Assert.Equal("szt.", u.Pole(t + "/PodstawowaJednostkaMiary/JednostkaMiary/Symbol"));
                // The barcode from Kod is the unit's only barcode and also its primary one.
                Assert.Equal("5901234123464", u.Pole(t + "/PodstawowaJednostkaMiary/KodyKreskowe/KodKreskowy/Kod"));
                Assert.Equal("5901234123464", u.Pole(t + "/PodstawowaJednostkaMiary/PodstawowyKodKreskowy/Kod"));
                Assert.Equal("https://example.com", u.Pole(t + "/StronaWWW"));
                Assert.Equal("Opis", u.Pole(t + "/Opis"));
                // Cena0 to Cena4 fill price lists 1 to 5, and list 6 gets a net price of 0. For
                // example, list id 2 reads ceny[1], which is 17.50.
                var ceny = new[] { "19.90", "17.50", "16.80", "16", "15.50", "0" };
                for (int id = 1; id <= 6; id++)
                    Assert.Equal(ceny[id - 1], u.Pole(t + "/PozycjeCennika/PozycjaCennika[Cennik/@Id=" + id + "]/CenaNetto"));
                // The purchase price lands on list 6 as its estimated cost.
                Assert.Equal("11.20", u.Pole(t + "/PozycjeCennika/PozycjaCennika[Cennik/@Id=6]/SzacowanyKoszt"));
            }
        }

        [Fact]
        public void ImportTowaruOdrzucaIstniejacySymbolIPustaNazwe()
        {
            using (var u = new Uruchomienie())
            {
                var w = u.Uruchom(u.Wiadomosc(Towar("mlotek", "Inny młotek")));
                Assert.Equal(1, w.Kod);
                // A symbol already in use is refused before any save.
                Assert.Contains("Istnieje już towar o symbolu: mlotek", w.Bledy);

                w = u.Uruchom(u.Wiadomosc(Towar("BEZNAZWY", "")));
                Assert.Equal(1, w.Kod);
                // An empty name fails validation with a wrapping message plus the validation text
                // naming the Nazwa field.
                Assert.Contains("Błąd podczas zapisywania towaru:", w.Bledy);
                Assert.Contains("Nazwa asortymentu jest wymagana => Nazwa", w.Bledy);
                // Two products remain, so neither refusal stored anything.
                Assert.Equal(2, u.Ile("//Asortymenty/Asortyment"));
            }
        }

        [Fact]
        public void ImportTowaruStosujeSzablonRodzajuIJednostki()
        {
            using (var u = new Uruchomienie())
            {
                // A service takes the Usługa kind and its template's unit.
                Assert.Equal(0, u.Uruchom(u.Wiadomosc(Towar("MONTAZ", "Montaż", rodzaj: 1, jednostka: ""))).Kod);
                Assert.Equal("Usługa", u.Pole("//Asortyment[Symbol='MONTAZ']/Rodzaj/Nazwa"));
                Assert.Equal("godz.", u.Pole("//Asortyment[Symbol='MONTAZ']/PodstawowaJednostkaMiary/JednostkaMiary/Symbol"));

                // A fee keeps the Opłata template's VAT rate.
                Assert.Equal(0, u.Uruchom(u.Wiadomosc(Towar("OPLATA", "Opłata transportowa", rodzaj: 3, vat: "23%"))).Kod);
                Assert.Equal("Opłata", u.Pole("//Asortyment[Symbol='OPLATA']/Rodzaj/Nazwa"));
                // The record asks for 23%, but the stored rate is zw, so for this kind the
                // template's rate wins over the given one.
                Assert.Equal("zw", u.Pole("//Asortyment[Symbol='OPLATA']/StawkaVatSprzedaz/Symbol"));

                // An unknown unit keeps the template's unit and attaches no barcode.
                Assert.Equal(0, u.Uruchom(u.Wiadomosc(Towar("BECZKA", "Beczka", jednostka: "beczka", kod: "123"))).Kod);
                Assert.Equal("szt.", u.Pole("//Asortyment[Symbol='BECZKA']/PodstawowaJednostkaMiary/JednostkaMiary/Symbol"));
                Assert.Equal(0, u.Ile("//Asortyment[Symbol='BECZKA']//KodKreskowy"));

                // A unit given by its alias is found only when TOWARY_JM_SZUKAJ_WG_SYNONIMU=1.
                Assert.Equal(0, u.Uruchom(u.Wiadomosc(Towar("GWOZDZIE", "Gwoździe", jednostka: "kilogram"))).Kod);
                // Without the flag the alias kilogram is treated as an unknown unit, so the
                // template's szt. stays. The next import differs only by the flag.
                Assert.Equal("szt.", u.Pole("//Asortyment[Symbol='GWOZDZIE']/PodstawowaJednostkaMiary/JednostkaMiary/Symbol"));
                Assert.Equal(0, u.Uruchom(u.Wiadomosc(Towar("PIASEK", "Piasek", jednostka: "kilogram"), "TOWARY_JM_SZUKAJ_WG_SYNONIMU=1")).Kod);
                Assert.Equal("kg", u.Pole("//Asortyment[Symbol='PIASEK']/PodstawowaJednostkaMiary/JednostkaMiary/Symbol"));
            }
        }
    }
}
