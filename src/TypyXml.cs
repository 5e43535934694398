/*
 * Plain data classes nested inside TypyXml describe an XML payload. EWData is the root and holds
 * one Ekspkonf and one Konfimport settings record beside Towar, Kontrahent, Zamhead and Fakhead
 * records, which nest the small shared shapes Slownik, Waluta, Operator, Impeksp and Zamdetail.
 * Every class has only public settable properties and an implicit parameterless constructor, which
 * XmlSerializer needs to fill them by element name, as Utils.Xml.Deserialize does. The two
 * settings classes also carry GetParam, which on its first call parses one packed key=value string
 * into a private dictionary through Utils.StringList and answers later calls from that cache.
 */
using System;
using System.Collections.Generic;

namespace CyleVan
{
    public class TypyXml
    {
        #region konfigurator

        /// <summary>
        /// With XmlSerializer defaults the root element must be named EWData, and each property
        /// binds to a child element of the same name. A child element that is absent leaves its
        /// property null, so callers must check before dereferencing it.
        /// </summary>
        public class EWData
        {
            public Ekspkonf Ekspkonf { get; set; }
            public Konfimport Konfimport { get; set; }
            public Towar Towar { get; set; }
            public Kontrahent Kontrahent { get; set; }
            public Zamhead Zamhead { get; set; }
            public Fakhead Fakhead { get; set; }
        }

        public class Ekspkonf
        {
            /// <summary>
            /// Cache of the parsed Dodatkowe text. XmlSerializer does not touch private fields, so
            /// this stays null until GetParam first runs.
            /// </summary>
            Dictionary<string, string> dodatkowe;
            public int Id { get; set; }
            public string Nazwa { get; set; }
            public int Idtabeli { get; set; }
            public int Rodzaj { get; set; }
            public string Opis { get; set; }
            public int Opcje { get; set; }
            public int Loglevel { get; set; }
            public int Iduprawnienia { get; set; }
            public string Event1 { get; set; }
            public string Event2 { get; set; }
            public int Idsystemout { get; set; }
            public int Idtabeliout { get; set; }
            public int Wersjazrodla { get; set; }
            public string Appname { get; set; }
            public string Appparams { get; set; }
            public string Serwer { get; set; }
            public string Sciezka { get; set; }
            public string Login { get; set; }
            public string Haslo { get; set; }
            /// <summary>
            /// GetParam parses this with ToDictionaryNL, so pairs are separated by line breaks (CR,
            /// LF or CRLF), not commas; for example A=1, a line break, then B=x gives A→1 and B→x.
            /// </summary>
            public string Dodatkowe { get; set; }
            public double Waznosc { get; set; }

            /// <summary>
            /// Returns the value stored under key in Dodatkowe, or def. The dictionary is built
            /// once on the first call and never rebuilt, so assigning Dodatkowe afterwards does not
            /// change later lookups.
            /// </summary>
            public string GetParam(string key, string def = "")
            {
                /*
                 * Właściwosci zadeklarowane w konfiguratorze NEXO -> w XML są umieszczane BEZPOŚREDNIO z Id -> Waznosc
                 * Dodatkowe -> 1 string w którym pary klucz=wartość są rozdzielone przecinkami,
                 *              wymaga tworzenia słownika z przechowaniem w porpietach
                 * string Wyrznik = GetParam("WYROZNIK"); - pobranie
                 */
                if (dodatkowe == null)
                {
                    // The cache is built even when key is blank. An empty or blank Dodatkowe
                    // yields an empty dictionary rather than null, so the lookup below always has
                    // an object to search.
                    dodatkowe = Utils.StringList.ToDictionaryNL(Dodatkowe);
                }
                // A null, empty or whitespace key skips the lookup and returns def.
                if (string.IsNullOrWhiteSpace(key))
                    return def;
                return dodatkowe.Get(key, def);
            }
        }

        /// <summary>
        /// Settings record whose extra values live in the packed Infoblob string; the IdCennika
        /// methods read fixed keys from it.
        /// </summary>
        public class Konfimport
        {
            /// <summary>
            /// Cache of the parsed Infoblob, filled on the first GetParam call and kept for the
            /// object's lifetime; XmlSerializer ignores this private field.
            /// </summary>
            Dictionary<string, string> infoblob;
            public int Id { get; set; }
            public int Typprogramu { get; set; }
            public string Serwer { get; set; }
            public string Sciezka { get; set; }
            public string Nazwapliku { get; set; }
            public string Login { get; set; }
            public string Haslo { get; set; }
            public int Opcje { get; set; }
            public int Opcjeimportu { get; set; }
            public int Opcjeaktualizacji { get; set; }
            public int Okresanalizy { get; set; }
            public string Nazwaskrotkon { get; set; }
            public string Katalog1 { get; set; }
            public string Katalog2 { get; set; }
            public int Wersjazrodla { get; set; }
            public string Magazyndef { get; set; }
            public string Firma { get; set; }
            public string Wyroznik { get; set; }
            public int Idgrupy { get; set; }
            public string Magazynwzorzec { get; set; }
            /// <summary>
            /// GetParam reads this with ToDictionaryCM as comma-separated key=value fields. A field
            /// wrapped in double quotes may contain commas, so A=1,"B=x,y" gives A→1 and B→x,y.
            /// </summary>
            public string Infoblob { get; set; }

            //inne dodatkowe informacje
            public string GetParam(string key, string def = "")
            {
                /*
                 * Właściwosci zadeklarowane w konfiguratorze NEXO -> w XML są umieszczane BEZPOŚREDNIO z Id -> Waznosc
                 * Infoblob -> 1 string w którym pary klucz=wartość są rozdzielone przecinkami,
                 *              wymaga tworzenia słownika z przechowaniem w porpietach
                 * string Wyrznik = GetParam("WYROZNIK"); - pobranie
                 */
                if (infoblob == null)
                {
                    // This parses by commas, while Ekspkonf.GetParam parses by lines, so the two
                    // settings strings use different separators.
                    infoblob = Utils.StringList.ToDictionaryCM(Infoblob);
                }
                return infoblob.Get(key, def);
            }

            /// <summary>
            /// Each IdCennika method reads one fixed INFOBLOB key and converts it with ToIntDef. A
            /// missing key yields GetParam's default of "", which parses to 0, as does a
            /// non-integer or signed value; for example C_CENY_IMPORT_A=3 gives 3, and
            /// C_CENY_IMPORT_A=-3 gives 0.
            /// </summary>
            public int IdCennikaDetal() { return Utils.ToIntDef(GetParam(Consts.KONFIMPORT.INFOBLOB.CENA_DETAL)); }
            public int IdCennikaA() { return Utils.ToIntDef(GetParam(Consts.KONFIMPORT.INFOBLOB.CENA_A)); }
            public int IdCennikaB() { return Utils.ToIntDef(GetParam(Consts.KONFIMPORT.INFOBLOB.CENA_B)); }
            public int IdCennikaC() { return Utils.ToIntDef(GetParam(Consts.KONFIMPORT.INFOBLOB.CENA_C)); }
            public int IdCennikaD() { return Utils.ToIntDef(GetParam(Consts.KONFIMPORT.INFOBLOB.CENA_D)); }
            public int IdCennikaZakup() { return Utils.ToIntDef(GetParam(Consts.KONFIMPORT.INFOBLOB.CENA_ZAKUP)); }
        }

        #endregion

        #region common

        /// <summary>
        /// Nested Slownik and Operator properties are separate child elements and stay null when
        /// absent. Value-type properties such as Grupacenowa keep 0 when their element is missing.
        /// </summary>
        public class Kontrahent
        {
            public int Id { get; set; }
            public string Skrotnazwy { get; set; }
            public string Pelnanazwa { get; set; }
            public int Firma { get; set; }
            public string Nip { get; set; }
            public string Regon { get; set; }
            public string Krs { get; set; }
            public string Uwagi { get; set; }
            public Operator Manager { get; set; }
            public Slownik Status { get; set; }
            public string Telefon1 { get; set; }
            public string Telefon2 { get; set; }
            public string Telefonkomorkowy { get; set; }
            public string Email { get; set; }
            public string Fax { get; set; }
            public string Www { get; set; }
            public string Adres { get; set; }
            public string Adresdom { get; set; }
            public string Adresmieszkanie { get; set; }
            public string Kodpocztowy { get; set; }
            public Slownik Miasto { get; set; }
            public Slownik Wojewodztwo { get; set; }
            public Slownik Kraj { get; set; }
            public Slownik Typkontrahenta { get; set; }
            public Slownik Podgrupa { get; set; }
            /// <summary>
            /// Arrays use XmlSerializer's default layout: an Impeksp wrapper element holding one
            /// Impeksp element per item. Without the wrapper the property stays null.
            /// </summary>
            public Impeksp[] Impeksp { get; set; }
            public int Grupacenowa { get; set; }
            public int Idformyplatnosci { get; set; }
            /// <summary>
            /// Decimal elements must use the XML schema number form with a dot separator whatever
            /// the machine culture, e.g. 1500.50; a comma form such as 1500,50 makes
            /// deserialization throw.
            /// </summary>
            public decimal Limitwartosc { get; set; }
            public int Terminplatnosci { get; set; }
            public decimal Rabatproc { get; set; }
        }

        /// <summary>
        /// Producent holds a full Kontrahent, so a Kontrahent subtree can appear inside each Towar
        /// as well as at the EWData root.
        /// </summary>
        public class Towar
        {
            public int Id { get; set; }
            public string Skrotnazwy { get; set; }
            public string Nazwa { get; set; }
            public string Nazwaoryginalna { get; set; }
            public string Kod { get; set; }
            public string Kodtowaru { get; set; }
            public string Sww { get; set; }
            public string Modyfikator { get; set; }
            public int Idrodzaj { get; set; }
            public decimal Masa { get; set; }
            public Slownik Grupa { get; set; }
            public Slownik Podgrupa { get; set; }
            public Slownik Jednostka { get; set; }
            public Slownik VAT { get; set; }
            public Waluta Waluta4 { get; set; }
            public Kontrahent Producent { get; set; }
            public Impeksp[] Impeksp { get; set; }
            public decimal Cena0 { get; set; }
            public decimal Cena1 { get; set; }
            public decimal Cena2 { get; set; }
            public decimal Cena3 { get; set; }
            public decimal Cena4 { get; set; }
            public decimal Cenazakupu { get; set; }
            public string Www { get; set; }
        }

        /// <summary>
        /// Pozycje holds the Zamdetail rows; Kontrahent and Odbiorca are two independent Kontrahent
        /// subtrees.
        /// </summary>
        public class Zamhead
        {
            public int Id { get; set; }
            public int Idtypu { get; set; }
            public int Idkategorii { get; set; }
            public int Numer { get; set; }
            public string Numerstr { get; set; }
            public string Numerexx { get; set; }
            public string Numerobcy { get; set; }
            public int Status { get; set; }
            public int Stan { get; set; }
            public decimal Netto { get; set; }
            public decimal Vat { get; set; }
            public decimal Rabat { get; set; }
            public decimal Nettowal { get; set; }
            public decimal Vatwal { get; set; }
            /// <summary>
            /// Element names bind case-sensitively and verbatim, so this element must be spelled
            /// RabatWal with a capital W, unlike Nettowal and Vatwal.
            /// </summary>
            public decimal RabatWal { get; set; }
            public decimal Zakupnetto { get; set; }
            public string Uwagi { get; set; }
            public string Opis { get; set; }
            /// <summary>
            /// DateTime elements must be in xsd:dateTime form. An empty element makes XmlSerializer
            /// throw, while a missing element leaves DateTime.MinValue.
            /// </summary>
            public DateTime Dataprzyjecia { get; set; }
            public DateTime Datawaznosci { get; set; }
            public DateTime Terminrealizacji { get; set; }
            public decimal Zaliczka { get; set; }
            public int Idformyplatnosci { get; set; }
            public int Terminplatnosci { get; set; }
            public Slownik Magazyn { get; set; }
            public Slownik Kategoria { get; set; }
            public Waluta Waluta { get; set; }
            public decimal Kursl { get; set; }
            public decimal Kursm { get; set; }
            public DateTime Kursdata { get; set; }
            public Kontrahent Kontrahent { get; set; }
            /// <summary>
            /// Deserialized from a Pozycje wrapper with one Zamdetail child per row, in document
            /// order.
            /// </summary>
            public Zamdetail[] Pozycje { get; set; }
            public Operator Operator { get; set; }
            public Kontrahent Odbiorca { get; set; }
        }

        /// <summary>
        /// Unlike Zamhead, the contractor, recipient and operator data here are plain Id numbers
        /// and strings, not nested objects.
        /// </summary>
        public class Fakhead
        {
            public int Id { get; set; }
            public int Numer { get; set; }
            /// <summary>
            /// The element name is taken verbatim, so it is Numer_str with the underscore, while
            /// Zamhead uses Numerstr.
            /// </summary>
            public string Numer_str { get; set; }
            public string Sufix { get; set; }
            public int Idtypu { get; set; }
            public int Idrodzaj { get; set; }
            public string Dokument { get; set; }
            public DateTime Datawpisu { get; set; }
            public DateTime Datadokumentu { get; set; }
            public DateTime Datasprzedazy { get; set; }
            public DateTime Terminzaplaty { get; set; }
            public int Idplatnosci { get; set; }
            public string Platnosc { get; set; }
            public decimal Netto { get; set; }
            public decimal Vat { get; set; }
            public decimal Wplata { get; set; }
            public decimal Zaokragl { get; set; }
            public decimal Rabatnetto { get; set; }
            public decimal Rabatvat { get; set; }
            public decimal Wartopakwyd { get; set; }
            public decimal Wartopakzwr { get; set; }
            public int Idetapu { get; set; }
            public int Idkontrahenta { get; set; }
            public string Nazwa { get; set; }
            public string Nip { get; set; }
            public string Kod { get; set; }
            public string Adres { get; set; }
            public string Miasto { get; set; }
            public string Panstwo { get; set; }
            public int Idodbiorcy { get; set; }
            public string Odbiorcanazwa { get; set; }
            public string Odbiorcaadres { get; set; }
            public string Odbiorcakod { get; set; }
            public int Odbiorcaidmiasto { get; set; }
            public int Idoperatora { get; set; }
            public string Operator { get; set; }
            public int Idmanagera { get; set; }
            public string Odbiorca { get; set; }
            public int Anulowany { get; set; }
            public string Rabatopis { get; set; }
            public string Fakturaopis { get; set; }
            public int Idmagazynu { get; set; }
            public int Idkonfimport { get; set; }
            public int Rozliczono { get; set; }
            public int Idkorygowanej { get; set; }
            public Impeksp[] Impeksp { get; set; }
        }

        /// <summary>
        /// One row of Zamhead.Pozycje. It nests a full Towar and carries its own Waluta and Kurs
        /// fields, so this class does not take currency data from its header.
        /// </summary>
        public class Zamdetail
        {
            public int Id { get; set; }
            public Towar Towar { get; set; }
            public decimal Ilosc { get; set; }
            public Slownik Jednostka { get; set; }
            public Slownik VAT { get; set; }
            public Waluta Waluta { get; set; }
            public decimal Kursl { get; set; }
            public decimal Kursm { get; set; }
            public DateTime Kursdata { get; set; }
            public Slownik Wariant { get; set; }
            public string Nazwa { get; set; }
            public string Modyfikator { get; set; }
            public decimal Rabatproc { get; set; }
            public decimal Zakupnetto { get; set; }
            public decimal Cenanetto { get; set; }
            public decimal Cenawal { get; set; }
            public decimal Cenawaldok { get; set; }
        }

        public class Operator
        {
            public int Id { get; set; }
            public string Imie { get; set; }
            public string Nazwisko { get; set; }
            public Slownik Stanowisko { get; set; }
            public string Exxlogin { get; set; }
        }

        /// <summary>
        /// Generic entry reused by many properties (Grupa, Jednostka, VAT, Miasto, Magazyn and
        /// others), with two extra Info slots.
        /// </summary>
        public class Slownik
        {
            public int Id { get; set; }
            public string Nazwa { get; set; }
            public int Infointeger { get; set; }
            public string Infostring { get; set; }
        }

        public class Waluta
        {
            public int Id { get; set; }
            public string Kod { get; set; }
            public string Symbol { get; set; }
            public string Nazwa { get; set; }
        }

        /// <summary>
        /// Entries of the Impeksp arrays on Kontrahent, Towar and Fakhead. Idout is a string while
        /// the other identifiers are int, so only Idout can hold a non-numeric value.
        /// </summary>
        public class Impeksp
        {
            public int Id { get; set; }
            public int Idtabeli { get; set; }
            public int Idlicz { get; set; }
            public int Idsystemout { get; set; }
            public string Idout { get; set; }
            public int Idtabeliout { get; set; }
            public string Numerdok { get; set; }
            public int Wersjazrodla { get; set; }
            public int Arc { get; set; }
        }

        #endregion
    }
}
