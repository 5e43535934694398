// STAND-IN: not the ERP. The business objects of the stand-in for the ERP's Sfera API: each one
// edits one entity (Dane) and stores it with Zapisz(), which checks the required fields first.
using InsERT.Moria.ModelDanych;
using InsERT.Moria.ModelOrganizacyjny;
using InsERT.Moria.Sfera;
using InsERT.Mox.ObiektyBiznesowe;
using System;
using System.Collections.Generic;
using System.Linq;

namespace InsERT.Mox.ObiektyBiznesowe
{
    public class KomunikatBledu
    {
        public string Tresc { get; set; }
        public IEnumerable<string> NazwyPol { get; set; }
    }

    public interface IObiektBiznesowy : IDisposable
    {
        IEnumerable<KomunikatBledu> PobierzKomunikatyBledow();
    }

    public class WynikSprawdzenia
    {
        public bool Value { get; set; }
        public string Description { get; set; }
    }

    public class ObiektBiznesowy<T> : IObiektBiznesowy where T : Encja
    {
        protected internal readonly Uchwyt Sfera;
        private readonly List<T> lista;
        private readonly List<KomunikatBledu> bledy = new List<KomunikatBledu>();

        internal ObiektBiznesowy(Uchwyt sfera, List<T> lista, T dane)
        {
            Sfera = sfera;
            this.lista = lista;
            Dane = dane;
        }

        public T Dane { get; }

        /// <summary>
        /// Checks the entity; when it is valid, completes it, gives a new one its Id, stores it
        /// and writes the database file.
        /// </summary>
        public bool Zapisz()
        {
            bledy.Clear();
            Sprawdz();
            if (bledy.Count > 0)
                return false;
            Uzupelnij();
            if (Dane.Id == 0)
            {
                Dane.Id = lista.Select(e => e.Id).DefaultIfEmpty().Max() + 1;
                lista.Add(Dane);
            }
            Sfera.Zapisz();
            return true;
        }

        public IEnumerable<KomunikatBledu> PobierzKomunikatyBledow()
        {
            return bledy;
        }

        public void Dispose()
        {
        }

        protected virtual void Sprawdz()
        {
        }

        protected virtual void Uzupelnij()
        {
        }

        protected void Wymagane(bool brak, string tresc, string pole)
        {
            if (brak)
                bledy.Add(new KomunikatBledu { Tresc = tresc, NazwyPol = new[] { pole } });
        }
    }
}

namespace InsERT.Moria.Asortymenty
{
    public class ObiektAsortymentu : ObiektBiznesowy<Asortyment>
    {
        internal ObiektAsortymentu(Uchwyt sfera, Asortyment dane) : base(sfera, sfera.Baza.Asortymenty, dane)
        {
            JednostkiMiary = new JednostkiMiaryAsortymentu(dane);
        }

        public JednostkiMiaryAsortymentu JednostkiMiary { get; }

        /// <summary>
        /// Gives the product the template's VAT rate and base unit.
        /// </summary>
        public void WypelnijNaPodstawieSzablonu(SzablonAsortymentu szablon)
        {
            Dane.StawkaVatSprzedaz = szablon.StawkaVat;
            JednostkiMiary.UstawPodstawowaJednostkeMiary(szablon.JednostkaMiary);
        }

        protected override void Sprawdz()
        {
            Wymagane(string.IsNullOrWhiteSpace(Dane.Symbol), "Symbol asortymentu jest wymagany", "Symbol");
            Wymagane(string.IsNullOrWhiteSpace(Dane.Nazwa), "Nazwa asortymentu jest wymagana", "Nazwa");
        }
    }

    public class JednostkiMiaryAsortymentu
    {
        private readonly Asortyment asortyment;

        internal JednostkiMiaryAsortymentu(Asortyment asortyment)
        {
            this.asortyment = asortyment;
        }

        public void UstawPodstawowaJednostkeMiary(JednostkaMiary jednostka)
        {
            asortyment.PodstawowaJednostkaMiary = new JednostkaMiaryAsortymentu { JednostkaMiary = jednostka };
        }

        public JednostkaMiaryAsortymentu PobierzPodstawowaJednostkaMiary()
        {
            return asortyment.PodstawowaJednostkaMiary;
        }
    }
}

namespace InsERT.Moria.Klienci
{
    public class ObiektPodmiotu : ObiektBiznesowy<Podmiot>
    {
        internal ObiektPodmiotu(Uchwyt sfera, Podmiot dane) : base(sfera, sfera.Baza.Podmioty, dane) { }

        public Uzytkownik OpiekunPodstawowy
        {
            get { return Dane.OpiekunPodstawowy; }
            set { Dane.OpiekunPodstawowy = value; }
        }

        public void DodajOpiekuna(Uzytkownik opiekun)
        {
            Dane.Opiekunowie.Add(opiekun);
        }

        public void UsunOpiekuna(Uzytkownik opiekun)
        {
            Dane.Opiekunowie.RemoveAll(o => o.Id == opiekun.Id);
            if (OpiekunPodstawowy?.Id == opiekun.Id)
                OpiekunPodstawowy = null;
        }

        protected override void Sprawdz()
        {
            Wymagane(string.IsNullOrWhiteSpace(Dane.Sygnatura.PelnaSygnatura), "Symbol podmiotu jest wymagany", "Sygnatura");
            if (Dane.JestOsoba())
                Wymagane(string.IsNullOrWhiteSpace(Dane.Osoba.Nazwisko), "Nazwisko osoby jest wymagane", "Nazwisko");
            else
                Wymagane(string.IsNullOrWhiteSpace(Dane.Firma.Nazwa), "Nazwa firmy jest wymagana", "Nazwa");
        }
    }
}
