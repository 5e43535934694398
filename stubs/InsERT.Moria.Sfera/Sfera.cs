// STAND-IN: this assembly is not the ERP. It is a plain stand-in for the ERP's Sfera API, written
// from CyleVan's calls, so that CyleVan runs where the ERP can't be had. The server is a folder and
// a database is one XML file in it (<server>/<database>.xml), read and written with XmlSerializer.
using InsERT.Moria.Asortymenty;
using InsERT.Moria.Dokumenty.Logistyka;
using InsERT.Moria.Klienci;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.ModelOrganizacyjny;
using InsERT.Moria.Wydruki;
using InsERT.Mox.ObiektyBiznesowe;
using InsERT.Mox.Product;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Serialization;

namespace InsERT.Mox.Product
{
    public enum ProductId
    {
        Subiekt
    }
}

namespace InsERT.Moria.Sfera
{
    public enum SferaWynikLogowania
    {
        OK,
        NieznanyUzytkownik,
        BledneHaslo
    }

    public class DanePolaczenia
    {
        internal string Plik { get; private set; }

        /// <summary>
        /// The database file is <serwer>/<baza>.xml; the database login is not checked here.
        /// </summary>
        public static DanePolaczenia Jawne(string serwer, string baza, bool uwierzytelnianieWindows, string uzytkownik, string haslo)
        {
            return new DanePolaczenia { Plik = Path.Combine(serwer, baza + ".xml") };
        }
    }

    public class MenedzerPolaczen
    {
        public Uchwyt Polacz(DanePolaczenia dane, ProductId produkt)
        {
            if (!File.Exists(dane.Plik))
                throw new FileNotFoundException("Nie znaleziono bazy danych: " + dane.Plik, dane.Plik);
            return new Uchwyt(dane.Plik);
        }
    }

    /// <summary>
    /// The database file's content: each list is one dictionary or table.
    /// </summary>
    public class Baza
    {
        public List<Uzytkownik> Uzytkownicy = new List<Uzytkownik>();
        public List<StawkaVat> StawkiVat = new List<StawkaVat>();
        public List<JednostkaMiary> JednostkiMiar = new List<JednostkaMiary>();
        public List<RodzajAsortymentu> RodzajeAsortymentu = new List<RodzajAsortymentu>();
        public List<SzablonAsortymentu> SzablonyAsortymentu = new List<SzablonAsortymentu>();
        public List<GrupaAsortymentu> GrupyAsortymentu = new List<GrupaAsortymentu>();
        public List<Cennik> Cenniki = new List<Cennik>();
        public List<Wojewodztwo> Wojewodztwa = new List<Wojewodztwo>();
        public List<Panstwo> Panstwa = new List<Panstwo>();
        public List<RodzajKontaktu> RodzajeKontaktu = new List<RodzajKontaktu>();
        public List<FormaPlatnosci> FormyPlatnosci = new List<FormaPlatnosci>();
        public List<Rabat> Rabaty = new List<Rabat>();
        public List<Magazyn> Magazyny = new List<Magazyn>();
        public List<Waluta> Waluty = new List<Waluta>();
        public List<Konfiguracja> Konfiguracje = new List<Konfiguracja>();
        public List<StatusDokumentu> StatusyDokumentow = new List<StatusDokumentu>();
        public List<FlagaWlasna> FlagiWlasne = new List<FlagaWlasna>();
        public List<WzorzecWydruku> WzorceWydruku = new List<WzorzecWydruku>();
        public List<Asortyment> Asortymenty = new List<Asortyment>();
        public List<Dostawa> Dostawy = new List<Dostawa>();
        public List<Podmiot> Podmioty = new List<Podmiot>();
        [XmlArrayItem(typeof(Dokument)), XmlArrayItem(typeof(DokumentKDS))]
        public List<Dokument> Dokumenty = new List<Dokument>();
    }

    public class Uchwyt : IDisposable
    {
        // Given a root, XmlSerializer doesn't look for a pre-generated serializer assembly, which
        // the program's resolver would take for a missing ERP assembly.
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(Baza), new XmlRootAttribute("Baza"));
        private readonly string plik;
        internal Baza Baza { get; private set; }
        internal Uzytkownik Operator { get; private set; }

        internal Uchwyt(string plik)
        {
            this.plik = plik;
            using (var stream = File.OpenRead(plik))
                Baza = (Baza)serializer.Deserialize(stream);
        }

        public SferaWynikLogowania Zaloguj(string login, string haslo)
        {
            var uzytkownik = Baza.Uzytkownicy.FirstOrDefault(u => string.Equals(u.Login, login, StringComparison.OrdinalIgnoreCase));
            if (uzytkownik == null)
                return SferaWynikLogowania.NieznanyUzytkownik;
            if ((uzytkownik.Haslo ?? "") != (haslo ?? ""))
                return SferaWynikLogowania.BledneHaslo;
            Operator = uzytkownik;
            return SferaWynikLogowania.OK;
        }

        /// <summary>
        /// Writes the whole database back to its file.
        /// </summary>
        internal void Zapisz()
        {
            using (var writer = new StreamWriter(plik, false, new UTF8Encoding(false)))
                serializer.Serialize(writer, Baza);
        }

        public void Dispose()
        {
            Baza = null;
            Operator = null;
        }

        public Asortymenty Asortymenty() { return new Asortymenty(this); }
        public ZbiorZDomyslnymi<SzablonAsortymentu, DomyslneAsortymentu<SzablonAsortymentu>> SzablonyAsortymentu() { return new ZbiorZDomyslnymi<SzablonAsortymentu, DomyslneAsortymentu<SzablonAsortymentu>>(this, Baza.SzablonyAsortymentu, s => s.Nazwa); }
        public ZbiorZDomyslnymi<RodzajAsortymentu, DomyslneAsortymentu<RodzajAsortymentu>> RodzajeAsortymentu() { return new ZbiorZDomyslnymi<RodzajAsortymentu, DomyslneAsortymentu<RodzajAsortymentu>>(this, Baza.RodzajeAsortymentu, r => r.Nazwa); }
        public Zbior<GrupaAsortymentu> GrupyAsortymentu() { return new Zbior<GrupaAsortymentu>(this, Baza.GrupyAsortymentu, g => g.Nazwa); }
        public Zbior<StawkaVat> StawkiVat() { return new Zbior<StawkaVat>(this, Baza.StawkiVat, s => s.Symbol); }
        public Zbior<JednostkaMiary> JednostkiMiar() { return new Zbior<JednostkaMiary>(this, Baza.JednostkiMiar, j => j.Symbol); }
        public Podmioty Podmioty() { return new Podmioty(this); }
        public Zbior<Wojewodztwo> Wojewodztwa() { return new Zbior<Wojewodztwo>(this, Baza.Wojewodztwa, w => w.Nazwa); }
        public Zbior<Panstwo> Panstwa() { return new Zbior<Panstwo>(this, Baza.Panstwa, p => p.Nazwa); }
        public ZbiorZDomyslnymi<RodzajKontaktu, DomyslneRodzajeKontaktu> RodzajeKontaktu() { return new ZbiorZDomyslnymi<RodzajKontaktu, DomyslneRodzajeKontaktu>(this, Baza.RodzajeKontaktu, r => r.Nazwa); }
        public Zbior<Uzytkownik> Uzytkownicy() { return new Zbior<Uzytkownik>(this, Baza.Uzytkownicy, u => u.Login, u => u.Nazwa); }
        public ZbiorZDomyslnymi<FormaPlatnosci, DomyslneFormyPlatnosci> FormyPlatnosci() { return new ZbiorZDomyslnymi<FormaPlatnosci, DomyslneFormyPlatnosci>(this, Baza.FormyPlatnosci, f => f.Nazwa); }
        public Zbior<Cennik> Cenniki() { return new Zbior<Cennik>(this, Baza.Cenniki, c => c.Nazwa); }
        public Zbior<Rabat> Rabaty() { return new Zbior<Rabat>(this, Baza.Rabaty, r => r.Nazwa); }
        public Zbior<Magazyn> Magazyny() { return new Zbior<Magazyn>(this, Baza.Magazyny, m => m.Symbol, m => m.Nazwa); }
        public Zbior<Waluta> Waluty() { return new Zbior<Waluta>(this, Baza.Waluty, w => w.Symbol); }
        public ZbiorZDomyslnymi<Konfiguracja, DomyslneKonfiguracje> Konfiguracje() { return new ZbiorZDomyslnymi<Konfiguracja, DomyslneKonfiguracje>(this, Baza.Konfiguracje, k => k.Symbol, k => k.Nazwa); }
        public ZbiorZDomyslnymi<StatusDokumentu, DomyslneStatusyDokumentow> StatusyDokumentow() { return new ZbiorZDomyslnymi<StatusDokumentu, DomyslneStatusyDokumentow>(this, Baza.StatusyDokumentow, s => s.Nazwa); }
        public Zbior<FlagaWlasna> FlagiWlasne() { return new Zbior<FlagaWlasna>(this, Baza.FlagiWlasne, f => f.Nazwa); }
        public Dokumenty Dokumenty() { return new Dokumenty(this); }
        public Dokumenty ZamowieniaOdKlientow() { return Dokumenty(); }
        public Dokumenty ZamowieniaDoDostawcow() { return Dokumenty(); }
        public Dokumenty DokumentySprzedazy() { return Dokumenty(); }
        public Dokumenty KorektyDokumentowSprzedazy() { return Dokumenty(); }
        public MenedzerWydrukow Wydruki() { return new MenedzerWydrukow(this); }
        public Zbior<WzorzecWydruku> WzorceWydruku() { return new Zbior<WzorzecWydruku>(this, Baza.WzorceWydruku, w => w.Nazwa); }
    }

    /// <summary>
    /// One dictionary or table of the database. Znajdz(text) compares the text with the entries'
    /// symbol or name, ignoring case.
    /// </summary>
    public class Zbior<T> where T : Encja
    {
        internal readonly Uchwyt Sfera;
        internal readonly List<T> Lista;
        private readonly Func<T, string>[] klucze;

        internal Zbior(Uchwyt sfera, List<T> lista, params Func<T, string>[] klucze)
        {
            Sfera = sfera;
            Lista = lista;
            this.klucze = klucze;
        }

        // The collection's data: Dane.Wszystkie() lists the entries.
        public Zbior<T> Dane { get { return this; } }

        public IEnumerable<T> Wszystkie()
        {
            return Lista;
        }

        public ObiektBiznesowy<T> Znajdz(string tekst)
        {
            return Obiekt(Lista.FirstOrDefault(e => klucze.Any(k => string.Equals(k(e), tekst, StringComparison.OrdinalIgnoreCase))));
        }

        public ObiektBiznesowy<T> Znajdz(Func<T, bool> warunek)
        {
            return Obiekt(Lista.FirstOrDefault(warunek));
        }

        private ObiektBiznesowy<T> Obiekt(T dane)
        {
            return dane == null ? null : new ObiektBiznesowy<T>(Sfera, Lista, dane);
        }
    }

    public class ZbiorZDomyslnymi<T, TDomyslne> : Zbior<T> where T : Encja where TDomyslne : Domyslne<T>, new()
    {
        internal ZbiorZDomyslnymi(Uchwyt sfera, List<T> lista, params Func<T, string>[] klucze) : base(sfera, lista, klucze) { }

        public TDomyslne DaneDomyslne { get { return new TDomyslne { Lista = Lista }; } }
    }

    /// <summary>
    /// The entries that the database marks as the defaults: each property gives the entry whose
    /// Domyslny is the property's name.
    /// </summary>
    public class Domyslne<T> where T : Encja
    {
        internal List<T> Lista;

        protected T Daj([CallerMemberName] string rola = null)
        {
            return Lista.FirstOrDefault(e => e.Domyslny == rola);
        }
    }

    public class DomyslneAsortymentu<T> : Domyslne<T> where T : Encja
    {
        public T Towar { get { return Daj(); } }
        public T Usluga { get { return Daj(); } }
        public T Oplata { get { return Daj(); } }
        public T Opakowanie { get { return Daj(); } }
    }

    public class DomyslneRodzajeKontaktu : Domyslne<RodzajKontaktu>
    {
        public RodzajKontaktu Telefon { get { return Daj(); } }
        public RodzajKontaktu Email { get { return Daj(); } }
        public RodzajKontaktu Fax { get { return Daj(); } }
        public RodzajKontaktu StronaInternetowa { get { return Daj(); } }
    }

    public class DomyslneFormyPlatnosci : Domyslne<FormaPlatnosci>
    {
        public FormaPlatnosci GotowkaPLN { get { return Daj(); } }
        public FormaPlatnosci Przelew { get { return Daj(); } }
    }

    public class DomyslneKonfiguracje : Domyslne<Konfiguracja>
    {
        public Konfiguracja ZamowienieOdKlienta { get { return Daj(); } }
        public Konfiguracja ZamowienieDoDostawcy { get { return Daj(); } }
        internal Konfiguracja FakturaSprzedazy { get { return Daj(); } }
    }

    public class DomyslneStatusyDokumentow : Domyslne<StatusDokumentu>
    {
        public StatusDokumentu ZamowienieOdKlienta_RezerwacjaStanu { get { return Daj(); } }
        public StatusDokumentu ZamowienieOdKlienta_BezRezerwacji { get { return Daj(); } }
        public StatusDokumentu ZamowienieOdKlienta_RezerwacjaDostawy { get { return Daj(); } }
    }

    public class Asortymenty : Zbior<Asortyment>
    {
        internal Asortymenty(Uchwyt sfera) : base(sfera, sfera.Baza.Asortymenty, a => a.Symbol, a => a.Nazwa) { }

        /// <summary>
        /// A new product: a row for each price list, and the default Towar template and kind.
        /// </summary>
        public ObiektAsortymentu Utworz()
        {
            var obj = new ObiektAsortymentu(Sfera, new Asortyment { PozycjeCennika = Sfera.Baza.Cenniki.Select(c => new PozycjaCennika { Cennik = c }).ToList() });
            obj.WypelnijNaPodstawieSzablonu(Sfera.SzablonyAsortymentu().DaneDomyslne.Towar);
            obj.Dane.Rodzaj = Sfera.RodzajeAsortymentu().DaneDomyslne.Towar;
            return obj;
        }
    }

    public class Podmioty : Zbior<Podmiot>
    {
        internal Podmioty(Uchwyt sfera) : base(sfera, sfera.Baza.Podmioty, p => p.Sygnatura.PelnaSygnatura) { }

        public ObiektPodmiotu UtworzFirme()
        {
            return new ObiektPodmiotu(Sfera, new Podmiot { Firma = new Firma() });
        }

        public ObiektPodmiotu UtworzOsobe()
        {
            return new ObiektPodmiotu(Sfera, new Podmiot { Osoba = new Osoba() });
        }
    }

    /// <summary>
    /// All stored documents: orders, invoices and corrections.
    /// </summary>
    public class Dokumenty : Zbior<Dokument>
    {
        internal Dokumenty(Uchwyt sfera) : base(sfera, sfera.Baza.Dokumenty, d => d.NumerWewnetrzny.PelnaSygnatura) { }

        /// <summary>
        /// A new document of the configuration, issued by the logged-in operator in the base
        /// currency; an order gets its configuration's fulfilling one.
        /// </summary>
        public ObiektDokumentu Utworz(Konfiguracja konfiguracja)
        {
            return new ObiektDokumentu(Sfera, new Dokument
            {
                Konfiguracja = konfiguracja,
                KonfiguracjaRealizujacego = Sfera.Baza.Konfiguracje.FirstOrDefault(k => k.Symbol == konfiguracja.SymbolRealizujacej),
                DataWprowadzenia = DateTime.Now,
                Waluta = Sfera.Baza.Waluty.FirstOrDefault(w => w.Domyslny == "Bazowa"),
                WystawilaOsoba = Sfera.Operator.Osoba
            });
        }

        public ObiektDokumentu UtworzFaktureSprzedazy()
        {
            return Utworz(Sfera.Konfiguracje().DaneDomyslne.FakturaSprzedazy);
        }

        public IKorektaDokumentuSprzedazy Znajdz(DokumentKDS korekta)
        {
            return new ObiektDokumentu(Sfera, korekta);
        }
    }
}
