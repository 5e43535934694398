/*
 * Runs as a one-shot console bridge to the InsERT Moria Sfera API. The static constructor reads
 * the APPPATH switch and an XML EWData request from redirected standard input, then registers an
 * assembly resolver. Main connects and logs in, runs a Przetworz method for each section present
 * and disposes the session. Towar, Kontrahent and Zamhead sections create records, while Fakhead
 * exports an existing document through a print template. All methods share the static input, sfera
 * handle and log buffer. Results go to standard output as a serialized Result and errors to
 * standard error, and Exit sets the process code.
 */
using InsERT.Moria.Asortymenty;
using InsERT.Moria.Dokumenty.Logistyka;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.ModelOrganizacyjny;
using InsERT.Moria.Sfera;
using InsERT.Moria.Wydruki;
using InsERT.Moria.Wydruki.Enums;
using InsERT.Mox.Formatting;
using InsERT.Mox.ObiektyBiznesowe;
using InsERT.Mox.Product;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using static CyleVan.TypyXml;
using Waluta = InsERT.Moria.ModelDanych.Waluta;

namespace CyleVan
{
    /// <summary>
    /// All state is static and is set up in the static constructor, which runs before Main. A
    /// failure there ends the process before any connection is attempted.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Root folder given by the APPPATH switch. Resolver looks for InsERT assemblies in its
        /// Binaries and Binaries\x86 subfolders, so it must be set before the runtime asks Resolver
        /// for any assembly.
        /// </summary>
        private static string apppath { get; set; }

        /// <summary>
        /// Deserialized request. Konfimport holds the connection data and price-list ids, and
        /// Ekspkonf holds the operator login and the named options read through GetParam. The
        /// Towar, Kontrahent, Zamhead and Fakhead sections choose what Main processes.
        /// </summary>
        private static EWData input { get; set; }
        /// <summary>
        /// Logged-in session opened by UruchomSfere. Every lookup and every Przetworz method reads
        /// it, and Main disposes it and sets it to null after processing.
        /// </summary>
        private static Uchwyt sfera { get; set; }
        /// <summary>
        /// Accumulated log text. Each Przetworz method copies it into the Result on success, so the
        /// caller receives the timed trail of steps.
        /// </summary>
        private static StringBuilder log;
        private static int starttick;
        /// <summary>
        /// Tick count of the last Log call, used to time the step that has just ended.
        /// </summary>
        private static int logtick;

        /// <summary>
        /// The order matters. ReadArgs sets apppath before the resolver can need it, and a failed
        /// read or parse calls Exit at once, so Main only starts with a usable input. The resolver
        /// is registered before Main runs, so InsERT assemblies that the runtime cannot find on its
        /// own are then looked up under apppath.
        /// </summary>
        static Program()
        {
            log = new StringBuilder();
            starttick = Environment.TickCount;
            logtick = Environment.TickCount;
            Log("Uruchomienie aplikacji");
            Log(Environment.CommandLine ?? "");
            if (!ReadArgs()) Exit(Consts.ExitCodes.ExitCodeError);
            Log("Wczytywanie danych wejściowych");
            if (!ReadInput()) Exit(Consts.ExitCodes.ExitCodeError);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(Resolver);
        }

        /// <summary>
        /// Each call first closes the previous line. If the buffer is not empty and more than 20 ms
        /// have passed since the last call, the elapsed time is appended to that line; otherwise
        /// only a line break is added. Example: a message at tick 1000 followed by one at tick 1050
        /// gives the first line the suffix " [50 ms]". The very first call adds only a leading line
        /// break, because the buffer is still empty.
        /// </summary>
        private static void Log(string message)
        {
            if (log.Length > 0 && Environment.TickCount - logtick > 20)
                log.AppendLine(string.Format(" [{0} ms]", Environment.TickCount - logtick));
            else
                log.AppendLine();
            // The "HH" format is a 24-hour clock, so 09 and 21 o'clock differ.
            log.Append(DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss") + " " + message);
            // Resetting here means the next call measures only the time spent after this message.
            logtick = Environment.TickCount;
        }

        /// <summary>
        /// Handles only assemblies whose simple name starts with InsERT and is not a satellite
        /// .resources assembly. Returning null for all others lets the runtime raise its normal
        /// load failure.
        /// </summary>
        private static Assembly Resolver(object sender, ResolveEventArgs args)
        {
            // AssemblyName drops version, culture and key from the full display name, leaving only
            // the simple name that is used for the file name.
            string name = new AssemblyName(args.Name).Name;

            // exclude resources assemblies
            if (name.EndsWith(".resources"))
                return null;

            // exclude other assemlies then InsERT
            if (!name.StartsWith("InsERT"))
                return null;

            try
            {
                // Binaries is tried before Binaries\x86, so a copy present in both places loads
                // from Binaries. Example: for apppath D and name InsERT.Mox.Product, the first
                // candidate is D\Binaries\InsERT.Mox.Product.dll.
                if (File.Exists(Path.Combine(apppath, @"Binaries\") + name + ".dll"))
                    return Assembly.LoadFrom(Path.Combine(apppath, @"Binaries\") + name + ".dll");
                if (File.Exists(Path.Combine(apppath, @"Binaries\x86\") + name + ".dll"))
                    return Assembly.LoadFrom(Path.Combine(apppath, @"Binaries\x86\") + name + ".dll");

                // When neither file exists, the process ends here with the error code, after
                // naming the missing file and the root folder.
                Console.Error.WriteLine("Nie znaleziono pliku: \"" + name + ".dll\"");
                Console.Error.WriteLine("Katalog główny aplikacji: \"" + apppath + "\"");
                Exit(Consts.ExitCodes.ExitCodeError);
            }
            catch (Exception e)
            {
                // A load exception is reported but does not stop the process here. Null is
                // returned, and the runtime then raises its own load error to the code that needed
                // the assembly.
                Console.Error.WriteLine("Błąd w czasie wczytywania zestawu " + name + ": '" + e.Message + "'");
            }
            return null;
        }

        /// <summary>
        /// Each present section is processed in turn and overwrites exitcode. With several
        /// sections, the process returns the result of the last one, in the order Towar,
        /// Kontrahent, Zamhead, Fakhead.
        /// </summary>
        private static void Main(string[] args)
        {
            // Stays the error code when the connection or login fails, because no handler runs
            // then.
            int exitcode = Consts.ExitCodes.ExitCodeError;
            try
            {
                {
                    // Connection data come from Konfimport and the operator credentials from
                    // Ekspkonf. A false result has already been reported on standard error by
                    // UruchomSfere.
                    if (UruchomSfere(input.Konfimport.Serwer, input.Konfimport.Sciezka, input.Konfimport.Login, input.Konfimport.Haslo, input.Ekspkonf.Login, input.Ekspkonf.Haslo))
                    {
                        try
                        {
                            if (input.Towar != null)
                                exitcode = PrzetworzTowar(input.Towar);
                            if (input.Kontrahent != null)
                                exitcode = PrzetworzKontrahenta(input.Kontrahent);
                            if (input.Zamhead != null)
                                exitcode = PrzetworzZamowienie(input.Zamhead);
                            if (input.Fakhead != null)
                                exitcode = PrzetworzFakture(input.Fakhead);
                        }
                        finally
                        {
                            // The connection is released even when a handler throws, because Exit
                            // in the outer catch would otherwise end the process while the session
                            // is still open.
                            sfera.Dispose();
                            sfera = null;
                        }
                    }
                }
                // Exit runs only when processing ends without an exception; an exception from
                // the Przetworz methods or the dispose reaches the catch below, which reports it
                // and exits 1.
                Exit(exitcode);
            }
            catch (Exception e)
            {
                // Each Przetworz method catches its own exceptions and returns a code. This catch
                // therefore gets exceptions raised outside them, such as a missing Konfimport or
                // Ekspkonf section while the connection arguments are read, or a failure in the
                // dispose.
                Console.Error.WriteLine("W czasie działania aplikacji CyleVan.exe wystąpił wyjątek: \"" + e.Message + "\"");
                Exit(Consts.ExitCodes.ExitCodeError);
            }
        }

        /// <summary>
        /// Builds explicit connection data, connects with the Subiekt product id and logs in the
        /// operator. Returns true only when Zaloguj reports OK. Every failure is written to
        /// standard error here, so callers only test the boolean.
        /// </summary>
        private static Boolean UruchomSfere(string dbhost, string dbname, string dbuser, string dbpass, string appuser, string apppass)
        {
            try
            {
                // połączenie z bazą
                var dp = DanePolaczenia.Jawne(dbhost, dbname, false, dbuser, dbpass);
                var mp = new MenedzerPolaczen();

                // inicjalizuj sferę
                Log("Łączenie z aplikacją Subiekt Nexo ...");
                // The handle is stored in the shared field before login, and every later lookup
                // reads it from there.
                sfera = mp.Polacz(dp, ProductId.Subiekt);

                // zaloguj się do sfery
                Log("Logowanie operatora do systemu ...");
                var result = sfera.Zaloguj(appuser, apppass);
                if (result != SferaWynikLogowania.OK)
                {
                    // Enum.GetName turns the login result into its member name for the message.
                    Console.Error.WriteLine("Błąd podczas logowania operatora: " + Enum.GetName(typeof(SferaWynikLogowania), result));
                    return false;
                }
                Log("Zalogowano");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Nie udało się uruchomić Subiekt Nexo Sfera: \"" + e.Message + "\"");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates a new assortment item from a Towar section and saves it. Returns the success
        /// code only when Zapisz succeeds. Returns the error code for a null item, a duplicate
        /// symbol, a failed save or any exception.
        /// </summary>
        private static int PrzetworzTowar(Towar t)
        {
            try
            {
                if (t == null)
                {
                    Console.Error.WriteLine("Nieprawidłowe dane towaru (puste)!");
                    return Consts.ExitCodes.ExitCodeError;
                }
                // The duplicate check compares upper-cased symbols over all stored items, so ABC
                // and abc count as the same symbol. It runs before Utworz, so no object is created
                // for a duplicate.
                if (sfera.Asortymenty().Dane.Wszystkie().Where(a => a.Symbol.ToUpper() == t.Skrotnazwy.ToUpper()).FirstOrDefault() != null)
                {
                    Console.Error.WriteLine("Istnieje już towar o symbolu: " + t.Skrotnazwy);
                    return Consts.ExitCodes.ExitCodeError;
                }
                using (var obj = sfera.Asortymenty().Utworz())
                {
                    // Idrodzaj picks both the template and the kind: 0 and 2 use the Towar pair, 1
                    // Usluga, 3 Oplata and 4 Opakowanie. Any other value applies no template and
                    // leaves the kind as Utworz set it.
                    switch (t.Idrodzaj)
                    {
                        case 0:
                            obj.WypelnijNaPodstawieSzablonu(sfera.SzablonyAsortymentu().DaneDomyslne.Towar);
                            obj.Dane.Rodzaj = sfera.RodzajeAsortymentu().DaneDomyslne.Towar;
                            break;
                        case 1:
                            obj.WypelnijNaPodstawieSzablonu(sfera.SzablonyAsortymentu().DaneDomyslne.Usluga);
                            obj.Dane.Rodzaj = sfera.RodzajeAsortymentu().DaneDomyslne.Usluga;
                            break;
                        case 2:
                            obj.WypelnijNaPodstawieSzablonu(sfera.SzablonyAsortymentu().DaneDomyslne.Towar);
                            obj.Dane.Rodzaj = sfera.RodzajeAsortymentu().DaneDomyslne.Towar;
                            break;
                        case 3:
                            obj.WypelnijNaPodstawieSzablonu(sfera.SzablonyAsortymentu().DaneDomyslne.Oplata);
                            obj.Dane.Rodzaj = sfera.RodzajeAsortymentu().DaneDomyslne.Oplata;
                            break;
                        case 4:
                            obj.WypelnijNaPodstawieSzablonu(sfera.SzablonyAsortymentu().DaneDomyslne.Opakowanie);
                            obj.Dane.Rodzaj = sfera.RodzajeAsortymentu().DaneDomyslne.Opakowanie;
                            break;
                    }

                    obj.Dane.Symbol = t.Skrotnazwy;
                    obj.Dane.Nazwa = t.Nazwa;
                    // Group, VAT rate and unit are set only when their lookup finds a match. An
                    // unmatched name leaves the template value in place without any error.
                    if (SzukajGrupyAsortymentu(t.Grupa?.Nazwa, out var grupa))
                        obj.Dane.Grupa = grupa;
                    // Kind 3 skips PKWiU and the sales VAT rate, so both stay as the template set
                    // them.
                    if (t.Idrodzaj != 3)
                    {
                        obj.Dane.PKWiU = t.Sww;
                        if (SzukajStawkiVat(t.VAT?.Nazwa, out var vat))
                            obj.Dane.StawkaVatSprzedaz = vat;
                    }
                    // The barcode belongs to the base unit, so it is added only when the unit was
                    // found. It is first added to the unit's barcode list and then marked as the
                    // base barcode.
                    if (!string.IsNullOrWhiteSpace(t.Jednostka?.Nazwa))
                    {
                        if (SzukajJednostkiMiary(t.Jednostka?.Nazwa, out var jm))
                        {
                            obj.JednostkiMiary.UstawPodstawowaJednostkeMiary(jm);
                            if (!string.IsNullOrWhiteSpace(t.Kod))
                            {
                                var kk = new KodKreskowy();
                                kk.Kod = t.Kod;
                                obj.JednostkiMiary.PobierzPodstawowaJednostkaMiary().KodyKreskowe.Add(kk);
                                obj.JednostkiMiary.PobierzPodstawowaJednostkaMiary().PodstawowyKodKreskowy = kk;
                            }
                        }
                    }

                    // Each price-list row of the new item is checked against the six price-list
                    // ids from Konfimport. Five of them set the net price from Cena0 to Cena4, and
                    // the purchase id sets the estimated cost from Cenazakupu. Rows of other price
                    // lists keep their template values. If two configured ids are equal, the later
                    // assignment in this order wins.
                    foreach (var pc in obj.Dane.PozycjeCennika)
                    {
                        if (pc.Cennik.Id == input.Konfimport.IdCennikaDetal()) pc.CenaNetto = t.Cena0;
                        if (pc.Cennik.Id == input.Konfimport.IdCennikaA()) pc.CenaNetto = t.Cena1;
                        if (pc.Cennik.Id == input.Konfimport.IdCennikaB()) pc.CenaNetto = t.Cena2;
                        if (pc.Cennik.Id == input.Konfimport.IdCennikaC()) pc.CenaNetto = t.Cena3;
                        if (pc.Cennik.Id == input.Konfimport.IdCennikaD()) pc.CenaNetto = t.Cena4;
                        if (pc.Cennik.Id == input.Konfimport.IdCennikaZakup()) pc.SzacowanyKoszt = t.Cenazakupu;
                    }

                    obj.Dane.StronaWWW = t.Www;
                    obj.Dane.Opis = t.Modyfikator;

                    // On success, the new id, the symbol and the log so far go to standard output
                    // as a serialized Result. On failure, the object's validation messages go to
                    // standard error.
                    if (obj.Zapisz())
                    {
                        Console.WriteLine(Extensions.Serialize(new Result() { Id = obj.Dane.Id, Kod = obj.Dane.Symbol, Log = log.ToString() }));
                        return Consts.ExitCodes.ExitCodeSuccess;
                    }
                    else
                    {
                        Console.Error.WriteLine("Błąd podczas zapisywania towaru:");
                        WypiszKomunikatyBledow(obj);
                        return Consts.ExitCodes.ExitCodeError;
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Błąd w czasie przetwarzania towaru: \"" + e.Message + "\"");
            }
            return Consts.ExitCodes.ExitCodeError;
        }

        /// <summary>
        /// Creates a company or a person from a Kontrahent section and saves it. The step counter
        /// is raised before each stage and appears in the exception message, so a failure reports
        /// the last stage started. Example: an exception while the country is matched reports 5.
        /// </summary>
        private static int PrzetworzKontrahenta(Kontrahent k)
        {
            int step = 0;
            try
            {
                if (k == null)
                {
                    Console.Error.WriteLine("Nieprawidłowe dane kontrahenta (puste)!");
                    return Consts.ExitCodes.ExitCodeError;
                }
                // A contractor counts as a duplicate when SzukajPodmiotu finds it either by symbol
                // or by the id mapped for this source system.
                if (SzukajPodmiotu(k, out var istniejacy))
                {
                    Console.Error.WriteLine("Istnieje już klient o takim symbolu: " + k.Skrotnazwy);
                    return Consts.ExitCodes.ExitCodeError;
                }

                step = 1;
                Log("Dodawanie podmiotu ...");
                // Firma equal to 1 creates a company; any other value, including 0, creates a
                // person.
                using (var obj = k.Firma == 1 ? sfera.Podmioty().UtworzFirme() : sfera.Podmioty().UtworzOsobe())
                {
                    // Skrotnazwy becomes the full signature and Pelnanazwa the short name.
                    // Pelnanazwa is also used below, either as the company name or split into the
                    // person's names.
                    obj.Dane.Sygnatura.PelnaSygnatura = k.Skrotnazwy;
                    obj.Dane.NazwaSkrocona = k.Pelnanazwa;
                    step = 2;
                    // For a person, the full name is split by RozbijNaImieINazwisko, so "A B C"
                    // becomes first name "A B" and surname "C". REGON and KRS are set only for
                    // companies.
                    if (obj.Dane.JestOsoba())
                    {
                        // spróbuj rozbić pelnanazwa na imię i nazwisko (z wykorzystaniem domyślnych)
                        RozbijNaImieINazwisko(k.Pelnanazwa, out var imie, out var nazwisko);
                        obj.Dane.Osoba.Imie = imie;
                        obj.Dane.Osoba.Nazwisko = nazwisko;
                    }
                    else
                    {
                        obj.Dane.Firma.Nazwa = k.Pelnanazwa;
                        obj.Dane.Firma.REGON = k.Regon;
                        obj.Dane.Firma.KRS = k.Krs;
                    }
                    step = 3;
                    obj.Dane.NIP = k.Nip;
                    step = 31;
                    obj.Dane.Uwagi = k.Uwagi;

                    // adres
                    step = 32;
                    step = 33;
                    obj.Dane.AdresPodstawowy.Szczegoly.Ulica = k.Adres;
                    step = 34;
                    obj.Dane.AdresPodstawowy.Szczegoly.NrDomu = k.Adresdom;
                    step = 35;
                    obj.Dane.AdresPodstawowy.Szczegoly.NrLokalu = k.Adresmieszkanie;
                    step = 36;
                    obj.Dane.AdresPodstawowy.Szczegoly.KodPocztowy = k.Kodpocztowy;
                    step = 37;
                    // A null Miasto keeps the locality already in the address instead of clearing
                    // it.
                    obj.Dane.AdresPodstawowy.Szczegoly.Miejscowosc = k.Miasto?.Nazwa ?? obj.Dane.AdresPodstawowy.Szczegoly.Miejscowosc;
                    step = 4;
                    // Voivodeship and country are matched ignoring case, hyphens and spaces, so
                    // "Kujawsko-Pomorskie" and "kujawsko pomorskie" both reduce to
                    // KUJAWSKOPOMORSKIE. When nothing matches, the field stays unchanged.
                    if (!string.IsNullOrWhiteSpace(k.Wojewodztwo?.Nazwa))
                    {
                        var wojewodztwo = sfera.Wojewodztwa().Dane.Wszystkie().Where(w => w.Nazwa.ToUpper().Replace("-", "").Replace(" ", "") == k.Wojewodztwo.Nazwa.ToUpper().Replace("-", "").Replace(" ", "")).FirstOrDefault();
                        if (wojewodztwo != null) obj.Dane.AdresPodstawowy.Szczegoly.Wojewodztwo = wojewodztwo;
                    }

                    step = 5;
                    if (!string.IsNullOrWhiteSpace(k.Kraj?.Nazwa))
                    {
                        var kraj = sfera.Panstwa().Dane.Wszystkie().Where(p => p.Nazwa.ToUpper().Replace("-", "").Replace(" ", "") == k.Kraj.Nazwa.ToUpper().Replace("-", "").Replace(" ", "")).FirstOrDefault();
                        if (kraj != null) obj.Dane.AdresPodstawowy.Panstwo = kraj;
                    }

                    // kontakt
                    step = 6;
                    // Phones are taken in the order mobile, Telefon1, Telefon2. Blank entries are
                    // skipped, and only the first non-blank one is marked primary. Example: an
                    // empty mobile and two landlines add two contacts, with the first landline as
                    // primary.
                    var list = new List<string>();
                    list.Add(k.Telefonkomorkowy);
                    list.Add(k.Telefon1);
                    list.Add(k.Telefon2);
                    var dodanoPodstawowy = false;
                    foreach (var t in list)
                    {
                        if (!string.IsNullOrWhiteSpace(t))
                        {
                            var kt = new Kontakt();
                            obj.Dane.Kontakty.Add(kt);
                            kt.Rodzaj = sfera.RodzajeKontaktu().DaneDomyslne.Telefon;
                            kt.Wartosc = t;
                            if (!dodanoPodstawowy) kt.Podstawowy = true;
                            dodanoPodstawowy = true;
                        }
                    }
                    step = 7;
                    // Email, fax and web address are each marked primary, since each is the only
                    // contact of its kind added here.
                    if (!string.IsNullOrWhiteSpace(k.Email))
                    {
                        var ke = new Kontakt();
                        obj.Dane.Kontakty.Add(ke);
                        ke.Rodzaj = sfera.RodzajeKontaktu().DaneDomyslne.Email;
                        ke.Wartosc = k.Email;
                        ke.Podstawowy = true;
                    }
                    step = 8;
                    if (!string.IsNullOrWhiteSpace(k.Fax))
                    {
                        var kf = new Kontakt();
                        obj.Dane.Kontakty.Add(kf);
                        kf.Rodzaj = sfera.RodzajeKontaktu().DaneDomyslne.Fax;
                        kf.Wartosc = k.Fax;
                        kf.Podstawowy = true;
                    }
                    step = 9;
                    if (!string.IsNullOrWhiteSpace(k.Www))
                    {
                        var kw = new Kontakt();
                        obj.Dane.Kontakty.Add(kw);
                        kw.Rodzaj = sfera.RodzajeKontaktu().DaneDomyslne.StronaInternetowa;
                        kw.Wartosc = k.Www;
                        kw.Podstawowy = true;
                    }

                    // opiekun
                    step = 10;
                    // The manager is looked up by login, then by first and last name. When found,
                    // any existing primary manager is removed before the found user is added and
                    // made primary. When nothing matches, the managers stay as created.
                    if (SzukajUzytkownika(k.Manager?.Exxlogin, k.Manager?.Imie, k.Manager?.Nazwisko, out var manager))
                    {
                        if (obj.OpiekunPodstawowy != null) obj.UsunOpiekuna(obj.OpiekunPodstawowy);
                        obj.DodajOpiekuna(manager);
                        obj.OpiekunPodstawowy = manager;
                    }

                    // ustawienia sprzedaży
                    step = 11;
                    obj.Dane.TerminPlatnosciSprzedaz = k.Terminplatnosci;

                    step = 12;
                    // The payment form name is derived from the numeric id by
                    // Consts.IDFORMYPLATNOSCI.NAME. When that form is found, the default forms are
                    // replaced by this single form at 100 percent.
                    if (SzukajFormyPlatnosci(Consts.IDFORMYPLATNOSCI.NAME(k.Idformyplatnosci), out var fp))
                    {
                        obj.Dane.DomyslneFormyPlatnosci.Clear();
                        var fpp = new FormaPlatnosciPodmiotu();
                        obj.Dane.DomyslneFormyPlatnosci.Add(fpp);
                        fpp.FormaPlatnosci = fp;
                        fpp.Procent = 100;
                    }

                    step = 13;
                    // A negative Grupacenowa leaves the price level unset. A value that matches
                    // none of the cases keeps poziomcenid at 0, so the search looks for a price
                    // list with id 0, and the level becomes null if there is none.
                    if (k.Grupacenowa >= 0)
                    {
                        var poziomcenid = 0;
                        switch (k.Grupacenowa)
                        {
                            case Consts.GRUPACENOWA.DETAL: poziomcenid = input.Konfimport.IdCennikaDetal(); break;
                            case Consts.GRUPACENOWA.A: poziomcenid = input.Konfimport.IdCennikaA(); break;
                            case Consts.GRUPACENOWA.B: poziomcenid = input.Konfimport.IdCennikaB(); break;
                            case Consts.GRUPACENOWA.C: poziomcenid = input.Konfimport.IdCennikaC(); break;
                            case Consts.GRUPACENOWA.D: poziomcenid = input.Konfimport.IdCennikaD(); break;
                            case Consts.GRUPACENOWA.ZAKUP: poziomcenid = input.Konfimport.IdCennikaZakup(); break;
                        }
                        // The price level is read from the price list with the chosen id; the ?.
                        // operator makes it null when no such price list exists.
                        var pc = sfera.Cenniki().Znajdz(c => c.Id == poziomcenid)?.Dane.PoziomCen;
                        obj.Dane.PoziomCen = pc;
                    }

                    step = 14;
                    // The incoming discount is negated and divided by 100 before it is compared
                    // with Procent, and only discounts with RodzajRabatu 2 qualify. With no match,
                    // the contractor's discount is set to null.
                    obj.Dane.Rabat = sfera.Rabaty().Znajdz(r => -1 * k.Rabatproc / 100 == r.Procent && r.RodzajRabatu == 2)?.Dane;
                    step = 15;
                    obj.Dane.LimitKredytuKupieckiego = k.Limitwartosc;
                    step = 16;

                    Log("Zapisywanie podmiotu ...");
                    // After a successful save, the log gets a final line break so that its last
                    // entry is terminated in the Result text.
                    if (obj.Zapisz())
                    {
                        Log("Zapisano " + obj.Dane.Sygnatura.PelnaSygnatura);
                        log.AppendLine();
                        Console.WriteLine(Extensions.Serialize(new Result() { Id = obj.Dane.Id, Kod = obj.Dane.Sygnatura.PelnaSygnatura, Log = log.ToString() }));
                        return Consts.ExitCodes.ExitCodeSuccess;
                    }
                    else
                    {
                        Console.Error.WriteLine("Błąd podczas zapisywania kontrahenta:");
                        WypiszKomunikatyBledow(obj);
                        return Consts.ExitCodes.ExitCodeError;
                    }
                }
            }
            catch (Exception e)
            {
                // The step value in the message locates the stage in which the exception was
                // thrown.
                Console.Error.WriteLine("Błąd w czasie przetwarzania kontrahenta (" + step.ToString() + "): \"" + e.Message + "\"");
            }
            return Consts.ExitCodes.ExitCodeError;
        }

        /// <summary>
        /// Creates either a customer order or a supplier order from a Zamhead section, depending on
        /// od_klienta. Both branches resolve the contractor, recipient, currency, warehouse,
        /// operator and positions in the same way. Each returns the error code at the first missing
        /// required item, before Zapisz, so nothing is saved. The customer branch also tracks step,
        /// handles delivery reservations and can generate a sales invoice.
        /// </summary>
        private static int PrzetworzZamowienie(Zamhead z)
        {
            if (z == null)
            {
                Console.Error.WriteLine("Nieprawidłowe dane zamówienia (puste)!");
                return Consts.ExitCodes.ExitCodeError;
            }
            // A customer order needs Idtypu 1 and a category that is not in the comma-separated
            // ZAMHEAD_ZD_IDKATEGORII option. Example: with option "5,7" and category 7, the result
            // is a supplier order even with Idtypu 1. Any other Idtypu always gives a supplier
            // order.
            Boolean od_klienta = (z.Idtypu == 1) && !input.Ekspkonf.GetParam("ZAMHEAD_ZD_IDKATEGORII", "").Split(',').Contains(z.Idkategorii.ToString());
            int step = 0;
            try
            {
                Log("Dodawanie zamówienia " + (od_klienta ? "od klienta" : "do dostawcy"));
                if (od_klienta)
                {
                    using (var obj = sfera.ZamowieniaOdKlientow().Utworz(sfera.Konfiguracje().DaneDomyslne.ZamowienieOdKlienta))
                    {
                        step = 1; // typ dokumentu
                        // Only an option value of exactly "1" reserves stock. Anything else,
                        // including a missing option, creates the order without a reservation. A
                        // delivery split further down can replace this status.
                        if (input.Ekspkonf.GetParam("ZAMHEAD_REZERWUJ_STAN", "0").Equals("1"))
                        {
                            obj.Dane.StatusDokumentu = sfera.StatusyDokumentow().DaneDomyslne.ZamowienieOdKlienta_RezerwacjaStanu;
                        }
                        else
                        {
                            obj.Dane.StatusDokumentu = sfera.StatusyDokumentow().DaneDomyslne.ZamowienieOdKlienta_BezRezerwacji;
                        }
                        step = 2; // kontrahent
                        // The contractor is required. A recipient that cannot be found is not an
                        // error and falls back to the contractor.
                        if (SzukajPodmiotu(z.Kontrahent, out var kontrahent))
                            obj.Dane.Podmiot = kontrahent;
                        else
                        {
                            Console.Error.WriteLine("Brak kontrahenta o symbolu " + z.Kontrahent.Skrotnazwy + "!");
                            return Consts.ExitCodes.ExitCodeError;
                        }
                        step = 3; // odbiorca
                        if (SzukajPodmiotu(z.Odbiorca, out var odbiorca))
                            obj.Dane.Odbiorca = odbiorca;
                        else
                            obj.Dane.Odbiorca = kontrahent;
                        step = 4; // waluta
                        // The currency must exist. The rate is written only when the document has
                        // a rate object: it is set to Kursl divided by Kursm, marked as manually
                        // edited and detached from the rate table. Example: Kursl 432 and Kursm
                        // 100 give a rate of 4.32.
                        if (SzukajWaluty(z.Waluta.Kod, out var waluta))
                        {
                            obj.Dane.Waluta = waluta;
                            if (obj.Dane.KursWalutyDokumentu != null)
                            {
                                obj.Dane.KursWalutyDokumentu.Kurs = z.Kursl / z.Kursm;
                                obj.Dane.KursWalutyDokumentu.RecznieEdytowany = true;
                                obj.Dane.KursWalutyDokumentu.TabelaKursowWalutPozycja = null;
                                obj.Dane.KursWalutyDokumentu.DataKursu = z.Kursdata;
                            }
                        }
                        else
                        {
                            Console.Error.WriteLine("Nie istnieje waluta o symbolu " + z.Waluta.Kod + "!");
                            return Consts.ExitCodes.ExitCodeError;
                        }

                        step = 5; // konfiguracja na ZK
                        // WartoscPola returns an empty string when the option is unset, and the
                        // realizing configuration is then left unchanged. A configured symbol with
                        // no match sets it to null.
                        var wartosc = WartoscPola(z, "ZAMHEAD_REALIZUJJAKO_ZK");
                        if (wartosc != "")
                            obj.Dane.KonfiguracjaRealizujacego = sfera.Konfiguracje().Dane.Wszystkie().Where(k => k.Symbol.ToUpper() == wartosc.ToUpper()).FirstOrDefault();
                        step = 6; // flaga
                        wartosc = WartoscPola(z, "ZAMHEAD_FLAGAWLASNA_ZK");
                        if (wartosc != "")
                            obj.Dane.FlagaWlasna = sfera.FlagiWlasne().Dane.Wszystkie().Where(f => f.Nazwa.ToUpper() == wartosc.ToUpper()).FirstOrDefault();
                        step = 7; // numer zewnętrzny
                        // The external number defaults to the order's Numerstr, wrapped in the
                        // configured prefix and suffix. The subtitle reuses the same prefix and
                        // suffix options but has no default field, so it stays empty unless
                        // ZAMHEAD_PODTYTUL_ZK is set.
                        obj.Dane.NumerZewnetrzny = WartoscPola(z, "ZAMHEAD_NUMERZEWNETRZNY_ZK", "NUMERSTR", "ZAMHEAD_NUMERZEWNETRZNY_ZK_PREFIX", "ZAMHEAD_NUMERZEWNETRZNY_ZK_SUFIX");
                        step = 8; // podtytuł
                        obj.Dane.Podtytul = WartoscPola(z, "ZAMHEAD_PODTYTUL_ZK", "", "ZAMHEAD_NUMERZEWNETRZNY_ZK_PREFIX", "ZAMHEAD_NUMERZEWNETRZNY_ZK_SUFIX");
                        step = 9; // uwagi
                        obj.Dane.Uwagi = Uwagi(z);
                        step = 10; // daty
                        obj.Dane.DataWprowadzenia = z.Dataprzyjecia;
                        obj.Dane.TerminRealizacji = z.Terminrealizacji;
                        step = 11; // magazyn
                        // The warehouse is required. Its code is upper-cased here, and
                        // SzukajMagazynu also compares upper-cased symbols.
                        if (SzukajMagazynu(z.Magazyn?.Infostring.ToUpper(), out var magazyn))
                            obj.Dane.Magazyn = magazyn;
                        else
                        {
                            Console.Error.WriteLine("Nie znaleziono magazynu o kodzie: \"" + z.Magazyn?.Infostring + "\"!");
                            return Consts.ExitCodes.ExitCodeError;
                        }
                        step = 12; // operator
                        // The operator is optional. When found, its person becomes the issuing
                        // person; otherwise the document keeps its default.
                        if (SzukajUzytkownika(z.Operator?.Exxlogin, z.Operator?.Imie, z.Operator?.Nazwisko, out var uzytkownik))
                        {
                            obj.Dane.WystawilaOsoba = uzytkownik.Osoba;
                        }

                        step = 13; // pozycje
                        // Each position needs an existing item, a known unit and a known VAT rate.
                        // The first missing one returns the error code, and the using block
                        // disposes the unsaved order.
                        foreach (var pozycja in z.Pozycje)
                        {
                            step = 14; // szukaj towaru
                            if (SzukajAsortymentu(pozycja.Towar, out var towar))
                            {
                                step = 15; // szukaj jednostki
                                if (!SzukajJednostkiMiary(pozycja.Jednostka?.Nazwa, out var jednostka))
                                {
                                    Console.Error.WriteLine("Nie znaleziono jednostki miary o nazwie " + pozycja.Jednostka?.Nazwa + "!");
                                    return Consts.ExitCodes.ExitCodeError;
                                }
                                step = 16; // szukaj stawki VAT
                                if (!SzukajStawkiVat(pozycja.VAT.Nazwa, out var stawkavat))
                                {
                                    Console.Error.WriteLine("Nie znaleziono stawki VAT o nazwie " + pozycja.VAT.Nazwa + "!");
                                    return Consts.ExitCodes.ExitCodeError;
                                }
                                step = 17; // dodaj pozycję
                                // The position is added by item symbol, unit symbol and quantity.
                                // The document warehouse, when set, replaces the position's own.
                                var poz = obj.Pozycje.Dodaj(towar.Symbol, jednostka.Symbol, pozycja.Ilosc);
                                poz.Magazyn = obj.Dane.Magazyn ?? poz.Magazyn;
                                poz.StawkaVat = stawkavat;
                                step = 18;
                                // ZAMHEAD_POZYCJA_OPIS chooses the position description.
                                // MODYFIKATOR, which is also the default, copies Modyfikator, and
                                // NAZWA copies the position name. Any other value leaves the
                                // description as Dodaj set it.
                                if (input.Ekspkonf.GetParam("ZAMHEAD_POZYCJA_OPIS", "MODYFIKATOR") == "MODYFIKATOR") poz.Opis = pozycja.Modyfikator;
                                step = 19;
                                if (input.Ekspkonf.GetParam("ZAMHEAD_POZYCJA_OPIS", "MODYFIKATOR") == "NAZWA") poz.Opis = pozycja.Nazwa;
                                step = 20;
                                poz.Cena.NettoPrzedRabatem = pozycja.Cenawaldok;
                                // Discounts arrive with the opposite sign, so a Rabatproc of -10
                                // becomes a 10 percent discount.
                                poz.Cena.RabatProcent = -1 * pozycja.Rabatproc;
                                // ustaw opcję rozbijania dostawy
                                if (WartoscPola(z, "ZAMHEAD_REZERWACJA_DOSTAWY") == "1" && pozycja.Modyfikator != "")
                                {
                                    // The split runs only when ZAMHEAD_REZERWACJA_DOSTAWY is "1",
                                    // the position's Modyfikator holds a delivery code and the
                                    // order supports splitting. The whole order then takes the
                                    // delivery-reservation status.
                                    if (obj is IDokumentZRozbiciem dokzr)
                                    {
                                        obj.Dane.StatusDokumentu = sfera.StatusyDokumentow().DaneDomyslne.ZamowienieOdKlienta_RezerwacjaDostawy;
                                        var czymoznarozbic = dokzr.CzyMoznaWykonacRozbicie(poz);
                                        if (!czymoznarozbic.Value)
                                        {
                                            Console.Error.WriteLine("Dla towaru o symbolu " + pozycja.Towar.Skrotnazwy + " nie można wykonać rozbicia pozycji (" + czymoznarozbic.Description + ") !");
                                            return Consts.ExitCodes.ExitCodeError;
                                        }
                                        // All split rows are first set to zero. The full quantity
                                        // is then assigned to the row whose KodDostawy equals
                                        // Modyfikator, so the position draws only from that
                                        // delivery. Example: a quantity of 5 against a delivery
                                        // with 3 available returns the error code; with 8
                                        // available, that row gets 5.
                                        var rozbicie = (IRozbiciePozycjiRozchodowe)dokzr.RozpocznijRozbicie(poz);                                        
                                        foreach (var rp in rozbicie.Pozycje)
                                        {                                            
                                            if (rp != null)
                                            {
                                                ((IPozycjaRozbicia)rp).Ilosc = 0;
                                            }
                                        }
                                        var pozdost = rozbicie.Pozycje.Where(pz=>pz.KodDostawy == pozycja.Modyfikator).FirstOrDefault();
                                        if (pozdost != null) {
                                            if(pozdost.IloscDostepna>=pozycja.Ilosc)
                                            {
                                                ((IPozycjaRozbicia)pozdost).Ilosc = pozycja.Ilosc;
                                            }
                                            else
                                            {
                                                Console.Error.WriteLine("Dla towaru o symbolu " + pozycja.Towar.Skrotnazwy + " przekroczono dostępną ilość w dostawie o kodzie "+ pozycja.Modyfikator + " !");
                                                return Consts.ExitCodes.ExitCodeError;
                                            }
                                        } else {
                                            Console.Error.WriteLine("Dla towaru o symbolu " + pozycja.Towar.Skrotnazwy + " nie znaleziono dostawy o kodzie "+ pozycja.Modyfikator + "!");
                                            return Consts.ExitCodes.ExitCodeError;
                                        }
                                        // ZakonczRozbicie applies the quantities; every failure
                                        // path above returns before reaching it.
                                        rozbicie.ZakonczRozbicie();
                                    }
                                }
                            }
                            else
                            {
                                Console.Error.WriteLine("Nie istnieje towar o symbolu " + pozycja.Towar.Skrotnazwy + "!");
                                return Consts.ExitCodes.ExitCodeError;
                            }
                        }
                        step = 21; // przelicz
                        // Przelicz recalculates the totals before any payment is added, because
                        // KwotaDoZaplaty is read for the payment amount.
                        obj.Przelicz();
                        step = 22; // płatność
                        // Cash adds an immediate payment in the default PLN cash form for the full
                        // amount. Transfer adds a deferred payment due after Terminplatnosci. Any
                        // other payment id adds no payment.
                        if (z.Idformyplatnosci == Consts.IDFORMYPLATNOSCI.GOTOWKA)
                        {
                            step = 221; // gotówka
                            obj.Platnosci.DodajPlatnoscNatychmiastowa(sfera.FormyPlatnosci().DaneDomyslne.GotowkaPLN, obj.Dane.KwotaDoZaplaty);
                        }
                        else if (z.Idformyplatnosci == Consts.IDFORMYPLATNOSCI.PRZELEW)
                        {
                            step = 222; // przelew
                            obj.Platnosci.DodajPlatnoscOdroczona(obj.Dane.KwotaDoZaplaty, z.Terminplatnosci);
                        }
                        Log("Zapisywanie zamówienia");
                        step = 23;

                        if (obj.Zapisz())
                        {
                            Log("Zapisano " + obj.Dane.NumerWewnetrzny.PelnaSygnatura);

                            // When FAKHEAD_DO_ZK is "1", a sales invoice is built from the saved
                            // order's positions. A failure here returns the error code even though
                            // the order is already saved, and no Result is printed.
                            if (input.Ekspkonf.GetParam("FAKHEAD_DO_ZK", "0").Equals("1"))
                            {
                                Log("Próba wygenerowania FS do ZK");
                                // The invoice is generated only when the realizing configuration's
                                // print-template type equals 3000. Any other value reports an
                                // error after the order has been saved.
                                if (obj.Dane.KonfiguracjaRealizujacego.TypWzorcaWydruku == 3000)
                                {                                    
                                    using (var dok = sfera.DokumentySprzedazy().UtworzFaktureSprzedazy())
                                    {
                                        dok.WypelnijNaPodstawieZK(obj.Dane.Pozycje, obj.Dane, new ParametryGrupowaniaDS());
                                        if (dok.Zapisz())
                                        {
                                            Log("Wygenerowano " + dok.Dane.NumerWewnetrzny.PelnaSygnatura);
                                        }
                                        else
                                        {
                                            Console.Error.WriteLine("Błąd podczas generowania FS do ZK (wyeksportowano tylko zamówienie) :");
                                            WypiszKomunikatyBledow(dok);
                                            return Consts.ExitCodes.ExitCodeError;
                                        }
                                    }
                                }
                                else
                                {
                                    Console.Error.WriteLine("Generować można tylko FS (wyeksportowano tylko zamówienie)");
                                    return Consts.ExitCodes.ExitCodeError;
                                }
                            }
                            // The Result carries the order's internal number, not the invoice's.
                            Console.WriteLine(Extensions.Serialize(new Result() { Id = obj.Dane.Id, Kod = obj.Dane.NumerWewnetrzny.PelnaSygnatura, Log = log.ToString() }));
                            return Consts.ExitCodes.ExitCodeSuccess;
                        }
                        else
                        {
                            Console.Error.WriteLine("Błąd podczas zapisywania ZK:");
                            WypiszKomunikatyBledow(obj);
                            return Consts.ExitCodes.ExitCodeError;
                        }
                    }
                }
                else
                {   // zamówienie do dostawcy
                    // The supplier branch mirrors the customer one but has no status, realizing
                    // configuration, delivery split or step updates. An exception here is
                    // therefore reported with step 0.
                    using (var obj = sfera.ZamowieniaDoDostawcow().Utworz(sfera.Konfiguracje().DaneDomyslne.ZamowienieDoDostawcy))
                    {
                        if (SzukajPodmiotu(z.Kontrahent, out var kontrahent))
                            obj.Dane.Podmiot = kontrahent;
                        else
                        {
                            Console.Error.WriteLine("Brak kontrahenta o symbolu " + z.Kontrahent.Skrotnazwy + "!");
                            return Consts.ExitCodes.ExitCodeError;
                        }
                        if (SzukajPodmiotu(z.Odbiorca, out var odbiorca))
                            obj.Dane.Odbiorca = odbiorca;
                        else
                            obj.Dane.Odbiorca = kontrahent;
                        if (SzukajWaluty(z.Waluta.Kod, out var waluta))
                        {
                            obj.Dane.Waluta = waluta;
                            if (obj.Dane.KursWalutyDokumentu != null)
                            {
                                obj.Dane.KursWalutyDokumentu.Kurs = z.Kursl / z.Kursm;
                                obj.Dane.KursWalutyDokumentu.RecznieEdytowany = true;
                                obj.Dane.KursWalutyDokumentu.TabelaKursowWalutPozycja = null;
                                obj.Dane.KursWalutyDokumentu.DataKursu = z.Kursdata;
                            }
                        }
                        else
                        {
                            Console.Error.WriteLine("Nie istnieje waluta o symbolu " + z.Waluta.Kod + "!");
                            return Consts.ExitCodes.ExitCodeError;
                        }
                        // The own flag, external number and subtitle read the _ZD options.
                        // ZAMHEAD_POZYCJA_OPIS and the notes options are shared with customer
                        // orders.
                        var wartosc = WartoscPola(z, "ZAMHEAD_FLAGAWLASNA_ZD");
                        if (wartosc != "")
                            obj.Dane.FlagaWlasna = sfera.FlagiWlasne().Dane.Wszystkie().Where(f => f.Nazwa.ToUpper() == wartosc.ToUpper()).FirstOrDefault();
                        obj.Dane.NumerZewnetrzny = WartoscPola(z, "ZAMHEAD_NUMERZEWNETRZNY_ZD", "NUMERSTR", "ZAMHEAD_NUMERZEWNETRZNY_ZD_PREFIX", "ZAMHEAD_NUMERZEWNETRZNY_ZD_SUFIX");
                        obj.Dane.Podtytul = WartoscPola(z, "ZAMHEAD_PODTYTUL_ZD", "", "ZAMHEAD_NUMERZEWNETRZNY_ZD_PREFIX", "ZAMHEAD_NUMERZEWNETRZNY_ZD_SUFIX");
                        obj.Dane.Uwagi = Uwagi(z);
                        obj.Dane.DataWprowadzenia = z.Dataprzyjecia;
                        obj.Dane.TerminRealizacji = z.Terminrealizacji;
                        if (SzukajMagazynu(z.Magazyn?.Infostring.ToUpper(), out var magazyn))
                            obj.Dane.Magazyn = magazyn;
                        else
                        {
                            Console.Error.WriteLine("Nie znaleziono magazynu o kodzie: \"" + z.Magazyn?.Infostring + "\"!");
                            return Consts.ExitCodes.ExitCodeError;
                        }
                        if (SzukajUzytkownika(z.Operator?.Exxlogin, z.Operator?.Imie, z.Operator?.Nazwisko, out var uzytkownik))
                        {
                            obj.Dane.WystawilaOsoba = uzytkownik.Osoba;
                        }
                        foreach (var pozycja in z.Pozycje)
                        {
                            if (SzukajAsortymentu(pozycja.Towar, out var towar))
                            {
                                if (!SzukajJednostkiMiary(pozycja.Jednostka?.Nazwa, out var jednostka))
                                {
                                    Console.Error.WriteLine("Nie znaleziono jednostki miary o nazwie " + pozycja.Jednostka?.Nazwa + "!");
                                    return Consts.ExitCodes.ExitCodeError;
                                }
                                if (!SzukajStawkiVat(pozycja.VAT.Nazwa, out var stawkavat))
                                {
                                    Console.Error.WriteLine("Nie znaleziono stawki VAT o nazwie " + pozycja.VAT.Nazwa + "!");
                                    return Consts.ExitCodes.ExitCodeError;
                                }
                                var poz = obj.Pozycje.Dodaj(towar.Symbol, jednostka.Symbol, pozycja.Ilosc);
                                poz.Magazyn = obj.Dane.Magazyn ?? poz.Magazyn;
                                poz.StawkaVat = stawkavat;
                                if (input.Ekspkonf.GetParam("ZAMHEAD_POZYCJA_OPIS", "MODYFIKATOR") == "MODYFIKATOR") poz.Opis = pozycja.Modyfikator;
                                if (input.Ekspkonf.GetParam("ZAMHEAD_POZYCJA_OPIS", "MODYFIKATOR") == "NAZWA") poz.Opis = pozycja.Nazwa;
                                poz.Cena.NettoPrzedRabatem = pozycja.Cenawaldok;
                                poz.Cena.RabatProcent = -1 * pozycja.Rabatproc;
                            }
                            else
                            {
                                Console.Error.WriteLine("Nie istnieje towar o symbolu " + pozycja.Towar.Skrotnazwy + "!");
                                return Consts.ExitCodes.ExitCodeError;
                            }
                        }
                        obj.Przelicz();
                        // Cash sets the document's payment form and adds the default immediate
                        // payment for the whole document. When the document has a rate, the
                        // payment's own rate gets the same Kursl/Kursm values.
                        if (z.Idformyplatnosci == Consts.IDFORMYPLATNOSCI.GOTOWKA)
                        {
                            obj.Dane.FormaPlatnosci = sfera.FormyPlatnosci().DaneDomyslne.GotowkaPLN;
                            var p = obj.Platnosci.DodajDomyslnaPlatnoscNatychmiastowaNaKwoteDokumentu();
                            if (obj.Dane.KursWalutyDokumentu != null)
                            {
                                p.KursWalutyDokumentu.Kurs = z.Kursl / z.Kursm;
                                p.KursWalutyDokumentu.RecznieEdytowany = true;
                                p.KursWalutyDokumentu.TabelaKursowWalutPozycja = null;
                                p.KursWalutyDokumentu.DataKursu = z.Kursdata;
                            }
                        }
                        else if (z.Idformyplatnosci == Consts.IDFORMYPLATNOSCI.PRZELEW)
                        {
                            obj.Dane.FormaPlatnosci = sfera.FormyPlatnosci().DaneDomyslne.Przelew;
                            // Transfer adds a deferred payment for the gross value after discount
                            // and sets the term in days on the first returned payment.
                            obj.Platnosci.DodajPlatnoscOdroczona(sfera.FormyPlatnosci().DaneDomyslne.Przelew, obj.Dane.Wartosc.BruttoPoRabacie).First().TerminDni = z.Terminplatnosci;
                        }
                        if (obj.Zapisz())
                        {
                            Console.WriteLine(Extensions.Serialize(new Result() { Id = obj.Dane.Id, Kod = obj.Dane.NumerWewnetrzny.PelnaSygnatura, Log = log.ToString() }));
                            return Consts.ExitCodes.ExitCodeSuccess;
                        }
                        else
                        {
                            Console.Error.WriteLine("Błąd podczas zapisywania ZD:");
                            WypiszKomunikatyBledow(obj);
                            return Consts.ExitCodes.ExitCodeError;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Błąd w czasie przetwarzania zamówienia (" + step.ToString() + "): \"" + e.Message + "\"");
            }
            return Consts.ExitCodes.ExitCodeError;
        }

        /// <summary>
        /// Exports an existing document, found by its full number, through the print engine into
        /// the EKSPORT_KATALOG folder. Success means no error message was collected; the Result
        /// then echoes the input id and number rather than database values.
        /// </summary>
        private static int PrzetworzFakture(Fakhead f)
        {
            try
            {
                if (f == null)
                {
                    Console.Error.WriteLine("Nieprawidłowe dane faktury (puste)!");
                    return Consts.ExitCodes.ExitCodeError;
                }
                string katalog = input.Ekspkonf.GetParam("EKSPORT_KATALOG", "");
                // Characters invalid in file names are replaced with '_', and a null result
                // becomes an empty name.
                string filename = Utils.IO.ReplaceInvalidCharsInFilename(f.Numer_str, '_') ?? "";
                // The path is built from the same katalog and filename that are later passed to
                // the export, with .pdf added.
                string filep = Utils.IO.IncludeTrailingBackslash(katalog) + filename + ".pdf";
                // The target file is deleted first. If it still exists afterwards, the export
                // stops with an error before the document is even looked up.
                if (File.Exists(filep)) File.Delete(filep);
                if (File.Exists(filep))
                {
                    Console.Error.WriteLine("W czasie pobierania pliku '" + filep + "' wystąpił błąd: nie można usunąć pliku");
                    return Consts.ExitCodes.ExitCodeError;
                }
                IEnumerable<string> blad = new List<string>();
                // The number must equal the stored full signature exactly, including case.
                if (SzukajDokumentu(f.Numer_str, out var dokument))
                {
                    // The template is optional. A blank or unknown EKSPORT_IDWYDRUK leaves
                    // wzorzecwydruku null, and the print keeps the template it selects itself.
                    SzukajWzorcaWydruku(input.Ekspkonf.GetParam("EKSPORT_IDWYDRUK", ""), out var wzorzecwydruku);
                    // The document type picks the export method, and each method returns its
                    // messages through blad. A type not listed here adds an error.
                    switch (dokument.PodajTypDokumentu())
                    {
                        case TypDokumentu.FakturaSprzedazy:
                            EksportujDS(sfera, dokument, wzorzecwydruku, katalog, filename, out blad);
                            break;
                        case TypDokumentu.KorektaDokDSRS:
                            EksportujKDS(sfera, dokument, wzorzecwydruku, katalog, filename, out blad);
                            break;
                        case TypDokumentu.WydanieZewnetrzne:
                            EksportujWZ(sfera, dokument, wzorzecwydruku, katalog, filename, out blad);
                            break;
                        case TypDokumentu.PrzyjecieZewnetrzne:
                            EksportujPZ(sfera, dokument, wzorzecwydruku, katalog, filename, out blad);
                            break;
                        case TypDokumentu.MagazynWydanieMiedzymagazynowe:
                            EksportujMM(sfera, dokument, wzorzecwydruku, katalog, filename, out blad);
                            break;
                        case TypDokumentu.MagazynPrzyjecieMiedzymagazynowe:
                            EksportujWM(sfera, dokument, wzorzecwydruku, katalog, filename, out blad);
                            break;
                        case TypDokumentu.Rozchod:
                            EksportujRW(sfera, dokument, wzorzecwydruku, katalog, filename, out blad);
                            break;
                        case TypDokumentu.Przychod:
                            EksportujPW(sfera, dokument, wzorzecwydruku, katalog, filename, out blad);
                            break;
                        default:
                            blad = blad.Append("Nieobsługiwany typ dokumentu");
                            break;
                    }
                }
                else
                {
                    blad = blad.Append("Nie znaleziono faktury o numerze " + f.Numer_str);
                }
                // An empty message list is the only success condition.
                if (blad.Count() <= 0)
                {
                    Console.WriteLine(Extensions.Serialize(new Result() { Id = f.Id, Kod = f.Numer_str, Log = log.ToString() }));
                    return Consts.ExitCodes.ExitCodeSuccess;
                }
                else
                {
                    Console.Error.WriteLine("Błąd podczas pobierania faktury:");
                    WypiszKomunikatyBledow(blad);
                    return Consts.ExitCodes.ExitCodeError;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Błąd w czasie pobierania faktury: \"" + e.Message + "\"");
            }
            return Consts.ExitCodes.ExitCodeError;
        }

        /// <summary>
        /// Creates a print of the type set in the document's configuration and selects the template
        /// by id among those available for this print. It then names the output and exports into
        /// katalog. A template that is not among the available ones makes WybranyWzorzec null. Any
        /// errors reported by the print are appended to bledy.
        /// </summary>
        private static void EksportujDS(Uchwyt sfera, Dokument dokument, WzorzecWydruku wzorzecWydruku, string katalog, string filename, out IEnumerable<string> bledy)
        {
            bledy = new List<string>();
            TypWzorcaWydruku? typWzorca = (TypWzorcaWydruku?)dokument.Konfiguracja.TypWzorcaWydruku;
            if (typWzorca == null)
            {
                bledy = bledy.Append("Dokument nie ma przypisanego typu wzorca dokumentu");
                return;
            }
            using (IWydruk wydruk = sfera.Wydruki().Utworz((TypWzorcaWydruku)dokument.Konfiguracja.TypWzorcaWydruku))
            {
                wydruk.ObiektDoWydruku = dokument;
                if (wzorzecWydruku != null) wydruk.ParametryDrukowania.WybranyWzorzec = wydruk.ParametryDrukowania.DostepneWzorce.Where(w => w.Id == wzorzecWydruku.Id).FirstOrDefault();
                wydruk.ParametryDrukowania.NazwaDokumentuUzytkownika = filename;
                wydruk.ParametryDrukowania.SciezkaEksportu = katalog;
                wydruk.Eksport();
                if (wydruk.PobierzListeBledow().Count() > 0)
                    bledy = bledy.Concat(wydruk.PobierzListeBledow());
            }
        }

        /// <summary>
        /// Works like EksportujDS, but the document is first opened as a sales-document correction
        /// and its data object is printed. The print's error list is appended even when it is
        /// empty.
        /// </summary>
        private static void EksportujKDS(Uchwyt sfera, Dokument dokument, WzorzecWydruku wzorzecWydruku, string katalog, string filename, out IEnumerable<string> bledy)
        {
            bledy = new List<string>();
            TypWzorcaWydruku? typWzorca = (TypWzorcaWydruku?)dokument.Konfiguracja.TypWzorcaWydruku;
            if (typWzorca == null)
            {
                bledy = bledy.Append("Dokument nie ma przypisanego typu wzorca dokumentu");
                return;
            }
            using (IKorektaDokumentuSprzedazy korekta = sfera.KorektyDokumentowSprzedazy().Znajdz((DokumentKDS)dokument))
            {
                using (var wydruk = sfera.Wydruki().Utworz((TypWzorcaWydruku)dokument.Konfiguracja.TypWzorcaWydruku))
                {
                    wydruk.ObiektDoWydruku = korekta.Dane;
                    if (wzorzecWydruku != null) wydruk.ParametryDrukowania.WybranyWzorzec = wydruk.ParametryDrukowania.DostepneWzorce.Where(w => w.Id == wzorzecWydruku.Id).FirstOrDefault();
                    wydruk.ParametryDrukowania.NazwaDokumentuUzytkownika = filename;
                    wydruk.ParametryDrukowania.SciezkaEksportu = katalog;
                    wydruk.Eksport();
                    bledy = bledy.Concat(wydruk.PobierzListeBledow());
                }
            }
        }

        private static void EksportujWZ(Uchwyt sfera, Dokument dokument, WzorzecWydruku wzorzecWydruku, string katalog, string filename, out IEnumerable<string> bledy)
        {
            bledy = new List<string>() { "Eksport WZ nie jest zaimplementowany" };
        }

        private static void EksportujPZ(Uchwyt sfera, Dokument dokument, WzorzecWydruku wzorzecWydruku, string katalog, string filename, out IEnumerable<string> bledy)
        {
            bledy = new List<string>() { "Eksport PZ nie jest zaimplementowany" };
        }

        private static void EksportujMM(Uchwyt sfera, Dokument dokument, WzorzecWydruku wzorzecWydruku, string katalog, string filename, out IEnumerable<string> bledy)
        {
            bledy = new List<string>() { "Eksport MM nie jest zaimplementowany" };
        }

        private static void EksportujWM(Uchwyt sfera, Dokument dokument, WzorzecWydruku wzorzecWydruku, string katalog, string filename, out IEnumerable<string> bledy)
        {
            bledy = new List<string>() { "Eksport WM nie jest zaimplementowany" };
        }

        private static void EksportujRW(Uchwyt sfera, Dokument dokument, WzorzecWydruku wzorzecWydruku, string katalog, string filename, out IEnumerable<string> bledy)
        {
            bledy = new List<string>() { "Eksport RW nie jest zaimplementowany" };
        }

        private static void EksportujPW(Uchwyt sfera, Dokument dokument, WzorzecWydruku wzorzecWydruku, string katalog, string filename, out IEnumerable<string> bledy)
        {
            bledy = new List<string>() { "Eksport PW nie jest zaimplementowany" };
        }

        // ---------------------

        private static void RozbijNaImieINazwisko(string nazwa, out string imie, out string nazwisko)
        {
            // Splits on spaces only and drops empty parts. The last word becomes the surname, and
            // all earlier words, joined by single spaces, become the first name. Examples: "A  B
            // C" gives first name "A B" and surname "C", and a single word is only a surname.
            // Blank input leaves both empty.
            imie = "";
            nazwisko = "";
            if (string.IsNullOrWhiteSpace(nazwa)) return;
            // trzeba rozbić to na osobne człony
            var s = nazwa.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (s.Length == 0) return;
            if (s.Length == 1) { nazwisko = s[0]; return; }
            nazwisko = s[s.Length - 1];
            for (int i = 0; i <= s.Length - 2; i++)
                imie = imie + s[i] + " ";
            imie = imie.Trim();
        }

        /// <summary>
        /// Reads the option paramField, with paramDef as its default; a blank or unset option gives
        /// "". The keywords NUMER, NUMERSTR, NUMEREXX, NUMEROBCY, KATEGORIA, OPIS and UWAGI are
        /// replaced by the matching order field, and any other option value is used as literal
        /// text. Example: option NUMERSTR, Numerstr "123" and prefix "Z-" give "Z-123".
        /// </summary>
        private static string WartoscPola(Zamhead z, string paramField, string paramDef = "", string paramPrefix = "", string paramSufix = "")
        {
            if (string.IsNullOrWhiteSpace(paramField) || string.IsNullOrWhiteSpace(input.Ekspkonf.GetParam(paramField, paramDef))) return "";

            var pole = input.Ekspkonf.GetParam(paramField, paramDef);

            switch (pole)
            {
                case "NUMER": pole = z.Numer.ToString(); break;
                case "NUMERSTR": pole = z.Numerstr; break;
                case "NUMEREXX": pole = z.Numerexx; break;
                case "NUMEROBCY": pole = z.Numerobcy; break;
                case "KATEGORIA": pole = z.Kategoria?.Nazwa ?? ""; break;
                case "OPIS": pole = z.Opis; break;
                case "UWAGI": pole = z.Uwagi; break;
                default: break;
            }
            // A keyword whose field is blank yields "" without prefix or suffix; the final ?? also
            // turns a null field into "".
            if (!string.IsNullOrWhiteSpace(pole))
                pole = input.Ekspkonf.GetParam(paramPrefix, "") + pole + input.Ekspkonf.GetParam(paramSufix, "");

            return (pole ?? "").Trim();
        }

        /// <summary>
        /// Joins up to four order fields into the notes, in the order Numerstr, Numerobcy, Uwagi,
        /// Opis. Each is enabled by its own option set to "1", preceded by its prefix option and
        /// followed by CRLF. Example: only UWAGI enabled, with prefix "U: " and notes "abc", gives
        /// "U: abc", because the final Trim drops the trailing line break.
        /// </summary>
        private static string Uwagi(Zamhead z)
        {
            string uwagi = "";
            if (input.Ekspkonf.GetParam("ZAMHEAD_UWAGI_NUMERSTR", "").Equals("1") && !string.IsNullOrWhiteSpace(z.Numerstr))
                uwagi += input.Ekspkonf.GetParam("ZAMHEAD_UWAGI_NUMERSTR_PREFIX", "") + z.Numerstr + "\r\n";
            if (input.Ekspkonf.GetParam("ZAMHEAD_UWAGI_NUMEROBCY", "").Equals("1") && !string.IsNullOrWhiteSpace(z.Numerobcy))
                uwagi += input.Ekspkonf.GetParam("ZAMHEAD_UWAGI_NUMEROBCY_PREFIX", "") + z.Numerobcy + "\r\n";
            if (input.Ekspkonf.GetParam("ZAMHEAD_UWAGI_UWAGI", "").Equals("1") && !string.IsNullOrWhiteSpace(z.Uwagi))
                uwagi += input.Ekspkonf.GetParam("ZAMHEAD_UWAGI_UWAGI_PREFIX", "") + z.Uwagi + "\r\n";
            if (input.Ekspkonf.GetParam("ZAMHEAD_UWAGI_OPIS", "").Equals("1") && !string.IsNullOrWhiteSpace(z.Opis))
                uwagi += input.Ekspkonf.GetParam("ZAMHEAD_UWAGI_OPIS_PREFIX", "") + z.Opis + "\r\n";
            return uwagi.Trim();
        }

        /// <summary>
        /// Matches the payment form name case-insensitively through Znajdz. A blank name returns
        /// false without any query.
        /// </summary>
        private static bool SzukajFormyPlatnosci(string nazwa, out FormaPlatnosci fp)
        {
            fp = null;
            if (string.IsNullOrWhiteSpace(nazwa)) return false;

            fp = sfera.FormyPlatnosci().Znajdz(f => f.Nazwa.ToUpper() == nazwa.ToUpper())?.Dane;
            return fp != null;
        }

        /// <summary>
        /// This lookup and SzukajWaluty load all records, compare upper-cased symbols and return
        /// the first match.
        /// </summary>
        private static bool SzukajMagazynu(string symbol, out Magazyn magazyn)
        {
            magazyn = null;
            if (string.IsNullOrWhiteSpace(symbol)) return false;
            magazyn = sfera.Magazyny().Dane.Wszystkie().Where(m => m.Symbol.ToUpper() == symbol.ToUpper()).FirstOrDefault();
            return magazyn != null;
        }

        private static bool SzukajWaluty(string symbol, out Waluta waluta)
        {
            waluta = null;
            if (string.IsNullOrWhiteSpace(symbol)) return false;
            waluta = sfera.Waluty().Dane.Wszystkie().Where(w => w.Symbol.ToUpper() == symbol.ToUpper()).FirstOrDefault();
            return waluta != null;
        }

        /// <summary>
        /// First looks up the contractor by upper-cased symbol. If that fails, the Impeksp entry
        /// for this source system and version from Ekspkonf supplies a stored id. Idout is parsed
        /// with -1 as the fallback, and only an id of 0 or more is searched. Example: Idout "42"
        /// searches id 42, while Idout "x" searches nothing.
        /// </summary>
        private static bool SzukajPodmiotu(Kontrahent k, out Podmiot podmiot)
        {
            podmiot = null;
            if (k == null) return false;
            if (string.IsNullOrWhiteSpace(k.Skrotnazwy)) return false;
            podmiot = sfera.Podmioty().Znajdz(k.Skrotnazwy.ToUpper())?.Dane;
            // spróbuj szukać po XXI
            if (podmiot == null && k.Impeksp.Length > 0)
            {
                Impeksp imp = Array.Find(k.Impeksp, i => i.Idsystemout == input.Ekspkonf.Idsystemout && i.Wersjazrodla == input.Ekspkonf.Wersjazrodla);
                int tmpid = imp == null ? -1 : Utils.ToIntDef(imp.Idout, -1);
                if (tmpid >= 0)
                    podmiot = sfera.Podmioty().Znajdz(p => p.Id == tmpid)?.Dane;
            }
            return podmiot != null;
        }

        /// <summary>
        /// Uses the same two-stage lookup as SzukajPodmiotu for assortment items: symbol first,
        /// then the id mapped for this source system and version.
        /// </summary>
        private static bool SzukajAsortymentu(Towar t, out Asortyment asortyment)
        {
            asortyment = null;
            if (t == null) return false;
            if (string.IsNullOrWhiteSpace(t.Skrotnazwy)) return false;
            asortyment = sfera.Asortymenty().Znajdz(t.Skrotnazwy.ToUpper())?.Dane;
            // spróbuj szukać po XXI
            if (asortyment == null && t.Impeksp.Length > 0)
            {
                Impeksp imp = Array.Find(t.Impeksp, i => i.Idsystemout == input.Ekspkonf.Idsystemout && i.Wersjazrodla == input.Ekspkonf.Wersjazrodla);
                int tmpid = imp == null ? -1 : Utils.ToIntDef(imp.Idout, -1);
                if (tmpid >= 0)
                    asortyment = sfera.Asortymenty().Znajdz(a => a.Id == tmpid)?.Dane;
            }
            return asortyment != null;
        }

        /// <summary>
        /// An exact symbol match ignoring case comes first. Only when it fails and
        /// TOWARY_JM_SZUKAJ_WG_SYNONIMU is "1" are the units' aliases searched, again ignoring
        /// case.
        /// </summary>
        private static bool SzukajJednostkiMiary(string symbol, out JednostkaMiary jm)
        {
            jm = null;
            if (string.IsNullOrWhiteSpace(symbol)) return false;
            jm = sfera.JednostkiMiar().Dane.Wszystkie().Where(j => j.Symbol.ToUpper() == symbol.ToUpper()).FirstOrDefault();
            // szukaj wg synonimów
            if (jm == null && input.Ekspkonf.GetParam("TOWARY_JM_SZUKAJ_WG_SYNONIMU", "").Equals("1"))
                jm = sfera.JednostkiMiar().Dane.Wszystkie().Where(j => j.Aliasy.Any(a => a.Alias.ToUpper() == symbol.ToUpper())).FirstOrDefault();
            return jm != null;
        }

        /// <summary>
        /// The percent sign is removed and the rest trimmed, so "23 %" and "23%" both look for
        /// symbol "23". Unlike the other lookups, this comparison is case-sensitive.
        /// </summary>
        private static bool SzukajStawkiVat(string symbol, out StawkaVat sv)
        {
            sv = null;
            if (string.IsNullOrWhiteSpace(symbol)) return false;
            sv = sfera.StawkiVat().Dane.Wszystkie().Where(s => s.Symbol == symbol.Replace("%", "").Trim()).FirstOrDefault();
            return sv != null;
        }

        /// <summary>
        /// The name is passed to Znajdz as given, with no case change.
        /// </summary>
        private static bool SzukajGrupyAsortymentu(string nazwa, out GrupaAsortymentu ga)
        {
            ga = null;
            if (string.IsNullOrWhiteSpace(nazwa)) return false;
            ga = sfera.GrupyAsortymentu().Znajdz(nazwa)?.Dane;
            return ga != null;
        }

        /// <summary>
        /// Login matching ignores case. A blank login skips straight to the name fallback.
        /// </summary>
        private static bool SzukajUzytkownika(string exxlogin, string imie, string nazwisko, out Uzytkownik uzytkownik)
        {
            uzytkownik = null;
            if (!string.IsNullOrWhiteSpace(exxlogin))
                uzytkownik = sfera.Uzytkownicy().Dane.Wszystkie().Where(u => u.Login.ToUpper() == exxlogin.ToUpper()).FirstOrDefault();
            // The name fallback runs only when the login did not match and a name was given:
            // with neither part given, imie + " " + nazwisko is blank and no name lookup is made.
            // A null imie or nazwisko beside a given one joins as an empty part.
            if (uzytkownik == null && !string.IsNullOrWhiteSpace(imie + " " + nazwisko))
                uzytkownik = sfera.Uzytkownicy().Dane.Wszystkie().Where(u => u.Nazwa.ToUpper() == (imie + " " + nazwisko).ToUpper()).FirstOrDefault();
            return uzytkownik != null;
        }

        /// <summary>
        /// Compares the full signature exactly, so case and spacing must match the stored number;
        /// the first match wins.
        /// </summary>
        private static bool SzukajDokumentu(string numer, out Dokument dokument)
        {
            dokument = null;
            if (string.IsNullOrWhiteSpace(numer)) return false;
            dokument = sfera.Dokumenty().Dane.Wszystkie().Where(d => d.NumerWewnetrzny.PelnaSygnatura == numer).FirstOrDefault();
            return dokument != null;
        }

        /// <summary>
        /// Template names are compared exactly. PrzetworzFakture ignores the boolean and uses the
        /// null out value when nothing matches.
        /// </summary>
        private static bool SzukajWzorcaWydruku(string nazwa, out WzorzecWydruku wzorzecWydruku)
        {
            wzorzecWydruku = null;
            if (string.IsNullOrWhiteSpace(nazwa)) return false;
            wzorzecWydruku = sfera.WzorceWydruku().Dane.Wszystkie().Where(w => w.Nazwa == nazwa).FirstOrDefault();
            return wzorzecWydruku != null;
        }

        // ---------------------

        private static bool ReadArgs()
        {
            // Reads the APPPATH switch from the command line, with an empty default. The error
            // message shows the expected -NAME=... form.
            apppath = Utils.WartoscPrzelacznika(Consts.CmdLineArgs.APPPATH, "");
            if (string.IsNullOrWhiteSpace(apppath))
            {
                Console.Error.WriteLine("Nie określono wymaganych parametrów (-" + Consts.CmdLineArgs.APPPATH + "=...)!");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Requires redirected standard input, reads all of it as UTF-8 and deserializes it into
        /// EWData. It rejects empty input, a failed or null deserialization, input with neither
        /// Ekspkonf nor Konfimport, and input with none of the four data sections. Each of these
        /// cases writes a message and returns false, after which the static constructor exits.
        /// </summary>
        private static bool ReadInput()
        {
            input = null;
            // Without redirection, reading would wait on the console; this check returns false
            // instead.
            if (!Console.IsInputRedirected)
            {
                Console.Error.WriteLine("Nie przekierowano danych wejściowych!");
                return false;
            }
            try
            {
                using (TextReader reader = new StreamReader(Console.OpenStandardInput(), Encoding.UTF8))
                {
                    var finput = reader.ReadToEnd();
                    if (finput == null || finput.Trim() == "")
                    {
                        Console.Error.WriteLine("Przekazany plik jest pusty!");
                        return false;
                    }
                    input = Utils.Xml.Deserialize<EWData>(finput);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("W czasie deserializacji danych wystąpił błąd \"" + e.Message + "\"!");
                return false;
            }
            if (input == null)
            {
                Console.Error.WriteLine("Przekierowane dane mają nieprawidłowy format. Deserializacja się nie powiodła!");
                return false;
            }
            // Only the case where both configuration sections are missing is rejected here.
            if (input.Ekspkonf == null && input.Konfimport == null)
            {
                Console.Error.WriteLine("Dane wejsciowe nie zawierają konfiguracji eksportu/importu!");
                return false;
            }
            if (input.Towar == null && input.Kontrahent == null && input.Zamhead == null && input.Fakhead == null)
            {
                Console.Error.WriteLine("Dane wejściowe nie zawierają danych do eksportu!");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Prints each validation message of a business object together with the names of its
        /// fields, as "text =&gt; field1, field2".
        /// </summary>
        private static void WypiszKomunikatyBledow(IObiektBiznesowy obiektBiznesowy)
        {
            foreach (var k in obiektBiznesowy.PobierzKomunikatyBledow())
                Console.Error.WriteLine(k.Tresc + " => " + string.Join(", ", k.NazwyPol));
        }

        /// <summary>
        /// Overload for the plain messages collected by the export methods.
        /// </summary>
        private static void WypiszKomunikatyBledow(IEnumerable<string> komunikatyBledow)
        {
            foreach (var komunikat in komunikatyBledow)
                Console.Error.WriteLine(komunikat);
        }

        /// <summary>
        /// Environment.Exit ends the process with the given code from any caller, including
        /// Resolver and the static constructor.
        /// </summary>
        private static void Exit(int exitCode)
        {
            Environment.Exit(exitCode);
        }
    }
}
