// STAND-IN: not the ERP's data model. Plain entity classes of the stand-in for the ERP's Sfera API,
// with the fields that CyleVan uses; XmlSerializer stores them in the database file. A reference to
// another entity is stored as a copy of it.
using InsERT.Moria.ModelOrganizacyjny;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace InsERT.Moria.ModelDanych
{
    /// <summary>
    /// A stored entry: its Id, and the default role (Domyslny) that the database gives it, if any.
    /// </summary>
    public class Encja
    {
        [XmlAttribute]
        public int Id { get; set; }
        [XmlAttribute]
        public string Domyslny { get; set; }
    }

    public class StawkaVat : Encja
    {
        public string Symbol { get; set; }
        // The rate in percent: 23 for 23 %.
        public decimal Procent { get; set; }
    }

    public class JednostkaMiary : Encja
    {
        public string Symbol { get; set; }
        public List<AliasJednostkiMiary> Aliasy { get; set; } = new List<AliasJednostkiMiary>();
    }

    public class AliasJednostkiMiary
    {
        public string Alias { get; set; }
    }

    public class RodzajAsortymentu : Encja
    {
        public string Nazwa { get; set; }
    }

    public class SzablonAsortymentu : Encja
    {
        public string Nazwa { get; set; }
        public StawkaVat StawkaVat { get; set; }
        public JednostkaMiary JednostkaMiary { get; set; }
    }

    public class GrupaAsortymentu : Encja
    {
        public string Nazwa { get; set; }
    }

    public class PoziomCen : Encja
    {
        public string Nazwa { get; set; }
    }

    public class Cennik : Encja
    {
        public string Nazwa { get; set; }
        public PoziomCen PoziomCen { get; set; }
    }

    public class PozycjaCennika
    {
        public Cennik Cennik { get; set; }
        public decimal CenaNetto { get; set; }
        public decimal SzacowanyKoszt { get; set; }
    }

    public class KodKreskowy
    {
        public string Kod { get; set; }
    }

    /// <summary>
    /// A unit of a product, with the product's barcodes in that unit.
    /// </summary>
    public class JednostkaMiaryAsortymentu
    {
        public JednostkaMiary JednostkaMiary { get; set; }
        public List<KodKreskowy> KodyKreskowe { get; set; } = new List<KodKreskowy>();
        public KodKreskowy PodstawowyKodKreskowy { get; set; }
    }

    public class Asortyment : Encja
    {
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
        public RodzajAsortymentu Rodzaj { get; set; }
        public GrupaAsortymentu Grupa { get; set; }
        public string PKWiU { get; set; }
        public StawkaVat StawkaVatSprzedaz { get; set; }
        public JednostkaMiaryAsortymentu PodstawowaJednostkaMiary { get; set; }
        public List<PozycjaCennika> PozycjeCennika { get; set; } = new List<PozycjaCennika>();
        public string StronaWWW { get; set; }
        public string Opis { get; set; }
    }

    /// <summary>
    /// A delivery of a product into a warehouse, that orders can reserve from.
    /// </summary>
    public class Dostawa : Encja
    {
        public string SymbolAsortymentu { get; set; }
        public string SymbolMagazynu { get; set; }
        public string KodDostawy { get; set; }
        public decimal Ilosc { get; set; }
    }

    public class Wojewodztwo : Encja
    {
        public string Nazwa { get; set; }
    }

    public class Panstwo : Encja
    {
        public string Nazwa { get; set; }
    }

    public class RodzajKontaktu : Encja
    {
        public string Nazwa { get; set; }
    }

    public class Kontakt
    {
        public RodzajKontaktu Rodzaj { get; set; }
        public string Wartosc { get; set; }
        public bool Podstawowy { get; set; }
    }

    public class FormaPlatnosci : Encja
    {
        public string Nazwa { get; set; }
    }

    public class FormaPlatnosciPodmiotu
    {
        public FormaPlatnosci FormaPlatnosci { get; set; }
        public decimal Procent { get; set; }
    }

    public class Rabat : Encja
    {
        public string Nazwa { get; set; }
        // A fraction: 0.05 for 5 %.
        public decimal Procent { get; set; }
        public int RodzajRabatu { get; set; }
    }

    public class Osoba
    {
        public string Imie { get; set; }
        public string Nazwisko { get; set; }
    }

    public class Firma
    {
        public string Nazwa { get; set; }
        public string REGON { get; set; }
        public string KRS { get; set; }
    }

    public class Sygnatura
    {
        public string PelnaSygnatura { get; set; }
    }

    public class SzczegolyAdresu
    {
        public string Ulica { get; set; }
        public string NrDomu { get; set; }
        public string NrLokalu { get; set; }
        public string KodPocztowy { get; set; }
        public string Miejscowosc { get; set; }
        public Wojewodztwo Wojewodztwo { get; set; }
    }

    public class Adres
    {
        public SzczegolyAdresu Szczegoly { get; set; } = new SzczegolyAdresu();
        public Panstwo Panstwo { get; set; }
    }

    /// <summary>
    /// A partner: a company (Firma) or a person (Osoba).
    /// </summary>
    public class Podmiot : Encja
    {
        public Sygnatura Sygnatura { get; set; } = new Sygnatura();
        public string NazwaSkrocona { get; set; }
        public Osoba Osoba { get; set; }
        public Firma Firma { get; set; }
        public string NIP { get; set; }
        public string Uwagi { get; set; }
        public Adres AdresPodstawowy { get; set; } = new Adres();
        public List<Kontakt> Kontakty { get; set; } = new List<Kontakt>();
        public int TerminPlatnosciSprzedaz { get; set; }
        public List<FormaPlatnosciPodmiotu> DomyslneFormyPlatnosci { get; set; } = new List<FormaPlatnosciPodmiotu>();
        public PoziomCen PoziomCen { get; set; }
        public Rabat Rabat { get; set; }
        public decimal LimitKredytuKupieckiego { get; set; }
        public List<Uzytkownik> Opiekunowie { get; set; } = new List<Uzytkownik>();
        public Uzytkownik OpiekunPodstawowy { get; set; }

        public bool JestOsoba()
        {
            return Osoba != null;
        }
    }

    public class Magazyn : Encja
    {
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
    }

    /// <summary>
    /// A currency; the base one is marked Domyslny="Bazowa".
    /// </summary>
    public class Waluta : Encja
    {
        public string Symbol { get; set; }
    }

    public enum TypDokumentu
    {
        FakturaSprzedazy,
        KorektaDokDSRS,
        Paragon,
        ZamowienieOdKlienta,
        ZamowienieDoDostawcy,
        WydanieZewnetrzne,
        PrzyjecieZewnetrzne,
        MagazynWydanieMiedzymagazynowe,
        MagazynPrzyjecieMiedzymagazynowe,
        Rozchod,
        Przychod
    }

    /// <summary>
    /// A document configuration: the kind of document it makes, its print-template type and,
    /// for an order, the symbol of the configuration that fulfils it.
    /// </summary>
    public class Konfiguracja : Encja
    {
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
        public TypDokumentu TypDokumentu { get; set; }
        public int? TypWzorcaWydruku { get; set; }
        public string SymbolRealizujacej { get; set; }
    }

    public class StatusDokumentu : Encja
    {
        public string Nazwa { get; set; }
    }

    public class FlagaWlasna : Encja
    {
        public string Nazwa { get; set; }
    }

    public class TabelaKursowWalutPozycja : Encja
    {
    }

    public class KursWalutyDokumentu
    {
        public decimal Kurs { get; set; } = 1;
        public bool RecznieEdytowany { get; set; }
        public TabelaKursowWalutPozycja TabelaKursowWalutPozycja { get; set; }
        public DateTime DataKursu { get; set; }
    }

    public class Cena
    {
        public decimal NettoPrzedRabatem { get; set; }
        // The discount in percent: 10 for 10 %.
        public decimal RabatProcent { get; set; }
        public decimal NettoPoRabacie { get; set; }
    }

    public class Wartosc
    {
        public decimal NettoPoRabacie { get; set; }
        public decimal VatPoRabacie { get; set; }
        public decimal BruttoPoRabacie { get; set; }
    }

    public class RezerwacjaDostawy
    {
        public string KodDostawy { get; set; }
        public decimal Ilosc { get; set; }
    }

    public class PozycjaDokumentu
    {
        public Asortyment Asortyment { get; set; }
        public JednostkaMiary JednostkaMiary { get; set; }
        public decimal Ilosc { get; set; }
        public Magazyn Magazyn { get; set; }
        public StawkaVat StawkaVat { get; set; }
        public string Opis { get; set; }
        public Cena Cena { get; set; } = new Cena();
        public Wartosc Wartosc { get; set; } = new Wartosc();
        public List<RezerwacjaDostawy> Rezerwacje { get; set; } = new List<RezerwacjaDostawy>();
    }

    public class Platnosc
    {
        public FormaPlatnosci FormaPlatnosci { get; set; }
        public decimal Kwota { get; set; }
        public bool Odroczona { get; set; }
        public int TerminDni { get; set; }
        public KursWalutyDokumentu KursWalutyDokumentu { get; set; }
    }

    /// <summary>
    /// An order, an invoice or a correction; its kind is its configuration's.
    /// </summary>
    public class Dokument : Encja
    {
        private Waluta waluta;

        public Konfiguracja Konfiguracja { get; set; }
        public Sygnatura NumerWewnetrzny { get; set; } = new Sygnatura();
        public StatusDokumentu StatusDokumentu { get; set; }
        public Podmiot Podmiot { get; set; }
        public Podmiot Odbiorca { get; set; }
        public Waluta Waluta
        {
            get { return waluta; }
            set
            {
                waluta = value;
                // A currency other than the base one gives the document its own exchange rate.
                KursWalutyDokumentu = value == null || value.Domyslny == "Bazowa" ? null : new KursWalutyDokumentu();
            }
        }
        public KursWalutyDokumentu KursWalutyDokumentu { get; set; }
        public Konfiguracja KonfiguracjaRealizujacego { get; set; }
        public FlagaWlasna FlagaWlasna { get; set; }
        public string NumerZewnetrzny { get; set; }
        public string Podtytul { get; set; }
        public string Uwagi { get; set; }
        public DateTime DataWprowadzenia { get; set; }
        public DateTime TerminRealizacji { get; set; }
        public Magazyn Magazyn { get; set; }
        public Osoba WystawilaOsoba { get; set; }
        public FormaPlatnosci FormaPlatnosci { get; set; }
        public List<PozycjaDokumentu> Pozycje { get; set; } = new List<PozycjaDokumentu>();
        public List<Platnosc> Platnosci { get; set; } = new List<Platnosc>();
        public Wartosc Wartosc { get; set; } = new Wartosc();
        public decimal KwotaDoZaplaty { get; set; }

        public TypDokumentu PodajTypDokumentu()
        {
            return Konfiguracja.TypDokumentu;
        }
    }

    /// <summary>
    /// A correction of a sales document.
    /// </summary>
    public class DokumentKDS : Dokument
    {
    }
}

namespace InsERT.Moria.ModelOrganizacyjny
{
    public class Uzytkownik : InsERT.Moria.ModelDanych.Encja
    {
        public string Login { get; set; }
        public string Haslo { get; set; }
        public string Nazwa { get; set; }
        public InsERT.Moria.ModelDanych.Osoba Osoba { get; set; }
    }
}
