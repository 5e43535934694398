// STAND-IN: not the ERP. The document business object of the stand-in for the ERP's Sfera API,
// shared by the customer order (ZK), the supplier order (ZD), the sales invoice (FS) and the
// correction (KFS): lines, totals, payments, delivery reservations and numbering.
using InsERT.Moria.ModelDanych;
using InsERT.Moria.Sfera;
using InsERT.Mox.ObiektyBiznesowe;
using System;
using System.Collections.Generic;
using System.Linq;

namespace InsERT.Moria.Dokumenty.Logistyka
{
    public class ParametryGrupowaniaDS
    {
    }

    public interface IKorektaDokumentuSprzedazy : IDisposable
    {
        Dokument Dane { get; }
    }

    public interface IPozycjaRozbicia
    {
        decimal Ilosc { get; set; }
    }

    /// <summary>
    /// One delivery that a line can take from: what is still free in it, and how much is taken.
    /// </summary>
    public class PozycjaRozbicia : IPozycjaRozbicia
    {
        public string KodDostawy { get; set; }
        public decimal IloscDostepna { get; set; }
        public decimal Ilosc { get; set; }
    }

    public interface IRozbiciePozycjiRozchodowe
    {
        IEnumerable<PozycjaRozbicia> Pozycje { get; }
        void ZakonczRozbicie();
    }

    public interface IDokumentZRozbiciem
    {
        WynikSprawdzenia CzyMoznaWykonacRozbicie(PozycjaDokumentu pozycja);
        IRozbiciePozycjiRozchodowe RozpocznijRozbicie(PozycjaDokumentu pozycja);
    }

    public class ObiektDokumentu : ObiektBiznesowy<Dokument>, IKorektaDokumentuSprzedazy, IDokumentZRozbiciem
    {
        internal ObiektDokumentu(Uchwyt sfera, Dokument dane) : base(sfera, sfera.Baza.Dokumenty, dane)
        {
            Pozycje = new PozycjeDokumentu(this);
            Platnosci = new PlatnosciDokumentu(this);
        }

        public PozycjeDokumentu Pozycje { get; }
        public PlatnosciDokumentu Platnosci { get; }

        /// <summary>
        /// Each line's net price after discount, net, VAT and gross, and the document's totals.
        /// </summary>
        public void Przelicz()
        {
            var suma = new Wartosc();
            foreach (var p in Dane.Pozycje)
            {
                p.Cena.NettoPoRabacie = Zaokraglij(p.Cena.NettoPrzedRabatem * (100 - p.Cena.RabatProcent) / 100);
                var netto = Zaokraglij(p.Cena.NettoPoRabacie * p.Ilosc);
                var vat = Zaokraglij(netto * p.StawkaVat.Procent / 100);
                p.Wartosc = new Wartosc { NettoPoRabacie = netto, VatPoRabacie = vat, BruttoPoRabacie = netto + vat };
                suma.NettoPoRabacie += netto;
                suma.VatPoRabacie += vat;
                suma.BruttoPoRabacie += netto + vat;
            }
            Dane.Wartosc = suma;
            Dane.KwotaDoZaplaty = suma.BruttoPoRabacie;
        }

        private static decimal Zaokraglij(decimal kwota)
        {
            return Math.Round(kwota, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// An invoice for the order: its partner, recipient, currency, warehouse and the lines.
        /// </summary>
        public void WypelnijNaPodstawieZK(IEnumerable<PozycjaDokumentu> pozycje, Dokument zamowienie, ParametryGrupowaniaDS parametry)
        {
            Dane.Podmiot = zamowienie.Podmiot;
            Dane.Odbiorca = zamowienie.Odbiorca;
            Dane.Waluta = zamowienie.Waluta;
            Dane.KursWalutyDokumentu = zamowienie.KursWalutyDokumentu;
            Dane.Magazyn = zamowienie.Magazyn;
            foreach (var p in pozycje)
                Dane.Pozycje.Add(new PozycjaDokumentu
                {
                    Asortyment = p.Asortyment,
                    JednostkaMiary = p.JednostkaMiary,
                    Ilosc = p.Ilosc,
                    Magazyn = p.Magazyn,
                    StawkaVat = p.StawkaVat,
                    Opis = p.Opis,
                    Cena = new Cena { NettoPrzedRabatem = p.Cena.NettoPrzedRabatem, RabatProcent = p.Cena.RabatProcent }
                });
        }

        public WynikSprawdzenia CzyMoznaWykonacRozbicie(PozycjaDokumentu pozycja)
        {
            if (Dostawy(pozycja).Any())
                return new WynikSprawdzenia { Value = true };
            return new WynikSprawdzenia { Description = "brak dostaw towaru " + pozycja.Asortyment.Symbol + " w magazynie " + pozycja.Magazyn?.Symbol };
        }

        public IRozbiciePozycjiRozchodowe RozpocznijRozbicie(PozycjaDokumentu pozycja)
        {
            // What stored documents already reserve from a delivery is not free.
            var zarezerwowane = Sfera.Baza.Dokumenty.SelectMany(d => d.Pozycje).Where(p => p.Asortyment.Symbol == pozycja.Asortyment.Symbol).SelectMany(p => p.Rezerwacje);
            return new RozbiciePozycji(pozycja, Dostawy(pozycja).Select(d => new PozycjaRozbicia
            {
                KodDostawy = d.KodDostawy,
                IloscDostepna = d.Ilosc - zarezerwowane.Where(r => r.KodDostawy == d.KodDostawy).Sum(r => r.Ilosc)
            }).ToList());
        }

        private IEnumerable<Dostawa> Dostawy(PozycjaDokumentu pozycja)
        {
            return Sfera.Baza.Dostawy.Where(d => d.SymbolAsortymentu == pozycja.Asortyment.Symbol && d.SymbolMagazynu == pozycja.Magazyn?.Symbol);
        }

        protected override void Sprawdz()
        {
            Wymagane(Dane.Podmiot == null, "Dokument musi mieć kontrahenta", "Podmiot");
            Wymagane(Dane.Pozycje.Count == 0, "Dokument musi mieć co najmniej jedną pozycję", "Pozycje");
        }

        /// <summary>
        /// Computes the document and numbers a new one: "<configuration symbol> <n>/<year>".
        /// </summary>
        protected override void Uzupelnij()
        {
            Przelicz();
            if (Dane.NumerWewnetrzny.PelnaSygnatura != null)
                return;
            var symbol = Dane.Konfiguracja.Symbol;
            var rok = "/" + DateTime.Now.Year;
            var n = Sfera.Baza.Dokumenty.Count(d => d.Konfiguracja.Symbol == symbol && d.NumerWewnetrzny.PelnaSygnatura.EndsWith(rok)) + 1;
            Dane.NumerWewnetrzny.PelnaSygnatura = symbol + " " + n + rok;
        }

        private class RozbiciePozycji : IRozbiciePozycjiRozchodowe
        {
            private readonly PozycjaDokumentu pozycja;

            public RozbiciePozycji(PozycjaDokumentu pozycja, List<PozycjaRozbicia> pozycje)
            {
                this.pozycja = pozycja;
                Pozycje = pozycje;
            }

            public IEnumerable<PozycjaRozbicia> Pozycje { get; }

            // The line keeps, as its reservations, the deliveries given a quantity.
            public void ZakonczRozbicie()
            {
                pozycja.Rezerwacje = Pozycje.Where(p => p.Ilosc > 0).Select(p => new RezerwacjaDostawy { KodDostawy = p.KodDostawy, Ilosc = p.Ilosc }).ToList();
            }
        }
    }

    public class PozycjeDokumentu
    {
        private readonly ObiektDokumentu dokument;

        internal PozycjeDokumentu(ObiektDokumentu dokument)
        {
            this.dokument = dokument;
        }

        /// <summary>
        /// A new line of the product in the unit, in the document's warehouse, at the product's
        /// VAT rate.
        /// </summary>
        public PozycjaDokumentu Dodaj(string symbolAsortymentu, string symbolJednostki, decimal ilosc)
        {
            var asortyment = dokument.Sfera.Asortymenty().Znajdz(symbolAsortymentu)?.Dane;
            if (asortyment == null)
                throw new ArgumentException("Nie znaleziono asortymentu o symbolu " + symbolAsortymentu);
            var pozycja = new PozycjaDokumentu
            {
                Asortyment = asortyment,
                JednostkaMiary = dokument.Sfera.JednostkiMiar().Znajdz(symbolJednostki)?.Dane,
                Ilosc = ilosc,
                Magazyn = dokument.Dane.Magazyn,
                StawkaVat = asortyment.StawkaVatSprzedaz
            };
            dokument.Dane.Pozycje.Add(pozycja);
            return pozycja;
        }
    }

    public class PlatnosciDokumentu
    {
        private readonly ObiektDokumentu dokument;

        internal PlatnosciDokumentu(ObiektDokumentu dokument)
        {
            this.dokument = dokument;
        }

        public Platnosc DodajPlatnoscNatychmiastowa(FormaPlatnosci forma, decimal kwota)
        {
            return Dodaj(forma, kwota, false, 0);
        }

        // A deferred payment by transfer.
        public Platnosc DodajPlatnoscOdroczona(decimal kwota, int terminDni)
        {
            return Dodaj(dokument.Sfera.FormyPlatnosci().DaneDomyslne.Przelew, kwota, true, terminDni);
        }

        public IEnumerable<Platnosc> DodajPlatnoscOdroczona(FormaPlatnosci forma, decimal kwota)
        {
            return new[] { Dodaj(forma, kwota, true, 0) };
        }

        // The document's amount due, at once, in the document's payment form.
        public Platnosc DodajDomyslnaPlatnoscNatychmiastowaNaKwoteDokumentu()
        {
            return Dodaj(dokument.Dane.FormaPlatnosci, dokument.Dane.KwotaDoZaplaty, false, 0);
        }

        // A payment in a currency other than the base one carries a rate of its own.
        private Platnosc Dodaj(FormaPlatnosci forma, decimal kwota, bool odroczona, int terminDni)
        {
            var kurs = dokument.Dane.KursWalutyDokumentu;
            var platnosc = new Platnosc
            {
                FormaPlatnosci = forma,
                Kwota = kwota,
                Odroczona = odroczona,
                TerminDni = terminDni,
                KursWalutyDokumentu = kurs == null ? null : new KursWalutyDokumentu { Kurs = kurs.Kurs, RecznieEdytowany = kurs.RecznieEdytowany, TabelaKursowWalutPozycja = kurs.TabelaKursowWalutPozycja, DataKursu = kurs.DataKursu }
            };
            dokument.Dane.Platnosci.Add(platnosc);
            return platnosc;
        }
    }
}
