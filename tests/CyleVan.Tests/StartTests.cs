/*
 * Runs the program with each kind of broken start and checks that it ends with code 1, writes no
 * Result element, reports every expected message and imports nothing. The case label only picks a
 * branch of the switch.
 */
using System.IO;
using Xunit;

namespace CyleVan.Tests
{
    public class StartTests
    {
        private const string Towar = "<Towar><Skrotnazwy>NOWY</Skrotnazwy><Nazwa>Nowy</Nazwa></Towar>";

        [Theory]
        [InlineData("bez -apppath", "Nie określono wymaganych parametrów (-apppath=...)!")]
        [InlineData("pusta wiadomość", "Przekazany plik jest pusty!")]
        [InlineData("zła wiadomość", "W czasie deserializacji danych wystąpił błąd")]
        [InlineData("bez konfiguracji", "Dane wejsciowe nie zawierają konfiguracji eksportu/importu!")]
        [InlineData("bez rekordu", "Dane wejściowe nie zawierają danych do eksportu!")]
        [InlineData("brak bazy", "Nie udało się uruchomić Subiekt Nexo Sfera", "Brak.xml")]
        [InlineData("złe hasło", "Błąd podczas logowania operatora: BledneHaslo")]
        [InlineData("brak InsERT.Moria.Sfera.dll", "TypeLoadException")]
        public void StartZglaszaKazdyBladKodem1(string przypadek, params string[] komunikaty)
        {
            using (var u = new Uruchomienie())
            {
                var pusty = Path.Combine(u.Serwer, "pusty");
                Directory.CreateDirectory(Path.Combine(pusty, "Binaries"));
                Wynik w;
                switch (przypadek)
                {
                    // The second argument is the -apppath value, and an empty one is the
                    // missing-parameter case.
                    case "bez -apppath": w = u.Uruchom(u.Wiadomosc(Towar), ""); break;
                    case "pusta wiadomość": w = u.Uruchom(" \n"); break;
                    case "zła wiadomość": w = u.Uruchom("<EWData><Towar>"); break;
                    case "bez konfiguracji": w = u.Uruchom("<EWData>" + Towar + "</EWData>"); break;
                    // The configuration is present but the record is empty.
                    case "bez rekordu": w = u.Uruchom(u.Wiadomosc("")); break;
                    // The database name Brak makes the errors carry both the start failure and the
                    // name Brak.xml.
                    case "brak bazy": w = u.Uruchom(u.Wiadomosc(Towar, baza: "Brak")); break;
                    case "złe hasło": w = u.Uruchom(u.Wiadomosc(Towar, haslo: "zle")); break;
                    // The last case points -apppath at a folder holding only an empty Binaries
                    // folder. InsERT.Moria.Sfera.dll cannot load from there, so a
                    // TypeLoadException is reported.
                    default: w = u.Uruchom(u.Wiadomosc(Towar), pusty); break;
                }
                Assert.Equal(1, w.Kod);
                Assert.DoesNotContain("<Result", w.Wyjscie);
                foreach (var komunikat in komunikaty)
                    Assert.Contains(komunikat, w.Bledy);
                // NOWY is the product that each valid message above would import, and it must not
                // be stored.
                Assert.Equal(0, u.Ile("//Asortyment[Symbol='NOWY']"));
            }
        }
    }
}
