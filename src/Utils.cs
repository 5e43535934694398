/*
 * Shared helpers cover integer parsing with a fallback, command-line switch lookup, XML
 * (de)serialization, path and filename tidying, and parsing of packed key=value lists split by
 * line breaks or commas. Consts groups fixed key strings and numeric codes. The StringList
 * dictionary builders feed the settings classes' GetParam methods, and ToIntDef turns the values
 * they return into numbers. The switch helpers re-read the process command line on every call and
 * skip its first entry.
 */
using Microsoft.VisualBasic.FileIO;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace CyleVan
{
    #region Utils

    public static class Utils
    {
        /// <summary>
        /// Extension parse with invariant culture that permits only surrounding whitespace. " 42 "
        /// gives 42, while "-5", "+5", "1,000", null, out-of-range numbers and text all give def.
        /// </summary>
        public static int ToIntDef(this string str, int def = 0)
        {
            int i;
            return int.TryParse(str,
                NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite,
                CultureInfo.InvariantCulture, out i) ? i : def;
        }

        /// <summary>
        /// Reports whether a switch is present, either bare or with a value. Index 0 is skipped
        /// because GetCommandLineArgs puts the program name there. Matching ignores case, so
        /// -DbHost and -dbhost=srv both count for dbhost, but -dbhostx does not.
        /// </summary>
        public static bool JestPrzelacznik(string name)
        {
            var args = Environment.GetCommandLineArgs();
            if (args?.Length > 0)
                for (int i = 1; i < args.Length; i++)
                    if (args[i].ToLower().Equals("-" + name.ToLower())
                        || args[i].ToLower().StartsWith("-" + name.ToLower() + "="))
                        return true;
            return false;
        }

        /// <summary>
        /// Returns the text after the first = of the first argument starting with -name=, ignoring
        /// case; later repeats are ignored. A bare -name gives def, -dbpath=C:\a=b gives C:\a=b,
        /// and -dbpath= gives an empty string rather than def.
        /// </summary>
        public static string WartoscPrzelacznika(string name, string def = "")
        {
            var args = Environment.GetCommandLineArgs();
            if (args?.Length > 0)
                for (int i = 1; i < args.Length; i++)
                    if (args[i].ToLower().StartsWith("-" + name.ToLower() + "="))
                        return args[i].Substring(args[i].IndexOf("=") + 1);
            return def;
        }

        #region Xml

        public static class Xml
        {
            /// <summary>
            /// CheckCharacters is off, so characters that XML forbids do not abort the read. The
            /// root element must match T's serializer root name, and malformed input throws
            /// InvalidOperationException. A new XmlSerializer is built on every call.
            /// </summary>
            public static T Deserialize<T>(string xml) where T : new()
            {
                var settings = new XmlReaderSettings { CheckCharacters = false };
                XmlReader xmlReader = XmlReader.Create(new StringReader(xml), settings);
                var serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(xmlReader);
            }

            /// <summary>
            /// Delegates to a Serialize extension on object; that method decides the output format.
            /// </summary>
            public static string Serialize(object o)
            {
                return o.Serialize();
            }
        }

        #endregion

        public static class IO
        {
            /// <summary>
            /// Strips every trailing backslash and appends exactly one, so C:\dir, C:\dir\ and
            /// C:\dir\\ all become C:\dir\. Forward slashes are left as they are, and null becomes
            /// a lone backslash.
            /// </summary>
            public static string IncludeTrailingBackslash(string path)
            {
                return path?.TrimEnd('\\') + "\\";
            }

            /// <summary>
            /// Replaces each character in the list below with rep, one pass per character; for
            /// example a/b:c?.txt becomes a_b_c_.txt. Null or empty input is returned unchanged.
            /// </summary>
            public static string ReplaceInvalidCharsInFilename(string filename, char rep = '_')
            {
                if (string.IsNullOrEmpty(filename))
                    return filename;
                char[] delimiter = new char[] { '/', '\\', ':', '*', '?', '"', '<', '>', '|', '\t' };
                string res = filename;
                foreach (var ch in delimiter)
                    res = res.Replace(ch, rep);
                return res;
            }
        }

        #region StringList

        public static class StringList
        {
            /// <summary>
            /// Finds the first occurrence of key= anywhere in list and returns what follows, up to
            /// the next CR or the end. For the list A=1, CR LF, B=2, key B gives 2, key A gives 1,
            /// and an absent key gives def.
            /// </summary>
            public static string ValueNL(string list, string key, string def = "")
            {
                if (string.IsNullOrEmpty(list) || string.IsNullOrEmpty(key))
                    return def;
                int i = list.IndexOf(key + "=");
                if (i == -1)
                    return def;
                string res = list.Substring(i + key.Length + 1);
                i = res.IndexOf('\r');
                if (i == -1)
                    return res;
                return res.Substring(0, i);
            }

            /// <summary>
            /// Uses the same search as ValueNL, but the value ends at the next comma, so A=1,B=2
            /// with key A gives 1. Quotes are not interpreted here, unlike in ToDictionaryCM.
            /// </summary>
            public static string ValueCM(string list, string key, string def = "")
            {
                if (string.IsNullOrEmpty(list) || string.IsNullOrEmpty(key))
                    return def;
                int i = list.IndexOf(key + "=");
                if (i == -1)
                    return def;
                string res = list.Substring(i + key.Length + 1);
                i = res.IndexOf(",");
                if (i == -1)
                    return res;
                return res.Substring(0, i);
            }

            /// <summary>
            /// Turns a comma list into single-quoted literals joined by commas, trimming each item
            /// and doubling embedded apostrophes, so "a, x'y" gives 'a','x''y'. Empty items are
            /// kept, so a,,b gives 'a','','b', and blank input gives an empty string.
            /// </summary>
            public static string InList(string commaText)
            {
                if (string.IsNullOrWhiteSpace(commaText))
                    return "";
                return string.Join(",", Array.ConvertAll(commaText.Split(','), x => $"'{x.Trim().Replace("'", "''")}'"));
            }

            /// <summary>
            /// Splits on CRLF, CR or LF and cuts each line at its first =, so A=b=c gives key A
            /// with value b=c. Whitespace-only lines are skipped. A repeated key keeps its last
            /// value, and keys are neither trimmed nor compared ignoring case.
            /// </summary>
            public static Dictionary<string, string> ToDictionaryNL(string list)
            {
                Dictionary<string, string> res = new Dictionary<string, string>();
                if (string.IsNullOrWhiteSpace(list))
                    return res;
                // CRLF is listed first so a Windows line ending counts as one separator.
                var props = list.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string v in props)
                {
                    if (string.IsNullOrWhiteSpace(v))
                        continue;
                    int indx = v.IndexOf("=");
                    // The test is indx > 0 rather than >= 0, so an entry that begins with = or has
                    // no = at all is stored whole with an empty value; for example =x becomes key
                    // =x.
                    if (indx > 0)
                        res[v.Substring(0, indx)] = v.Substring(indx + 1);
                    else
                        res[v] = "";
                }
                return res;
            }

            /// <summary>
            /// Applies the same pair rules as ToDictionaryNL, but TextFieldParser supplies the
            /// fields with comma delimiters and quote handling. ReadFields reads a single record,
            /// so only the first record of list is parsed.
            /// </summary>
            public static Dictionary<string, string> ToDictionaryCM(string list)
            {
                Dictionary<string, string> res = new Dictionary<string, string>();
                if (string.IsNullOrWhiteSpace(list))
                    return res;
                string[] props;
                using (TextFieldParser parser = new TextFieldParser(new StringReader(list)))
                {
                    parser.SetDelimiters(",");
                    parser.HasFieldsEnclosedInQuotes = true;
                    // An unclosed quote makes ReadFields throw MalformedLineException, which
                    // reaches GetParam's caller.
                    props = parser.ReadFields();
                }
                foreach (var v in props)
                {
                    if (string.IsNullOrWhiteSpace(v))
                        continue;
                    int indx = v.IndexOf("=");
                    if (indx > 0)
                        res[v.Substring(0, indx)] = v.Substring(indx + 1);
                    else
                        res[v] = "";
                }
                return res;
            }
        }

        #endregion
    }

    #endregion

    public static class Consts
    {
        /// <summary>
        /// Switch names are stored in lower case without the leading dash. JestPrzelacznik and
        /// WartoscPrzelacznika add the dash and compare ignoring case, so -DBHOST=x matches DBHOST.
        /// </summary>
        public static class CmdLineArgs
        {
            // jesli wszystkie wymagane dodatkowe parametry sa podane w linii komand
            // to nie jest konieczne sczytywanie dodatkowych warunkow z Eksplatorera EXE
            public static string DBHOST = "dbhost";
            public static string DBPATH = "dbpath";
            public static string DBFILE = "dbfile";
            public static string DBUSER = "dbuser"; // na przyszlosc dla MSSQL z laczeniem zewnetrznym a nie do IntegratedSecurity
            public static string DBPASS = "dbpass";
            public static string APPNAME = "appname";
            public static string APPUSER = "appuser";
            public static string APPPASS = "apppass";
            public static string APPPATH = "apppath";
            public static string TYPE = "type";
            public static string LOGLEVEL = "loglevel";
            public static string TEST = "test";  // sprawdza połączenie z bazami
        }

        //############################################
        //NEXO REKORDY --->>>

        /// <summary>
        /// FORMA PLATNOSCI ID
        /// </summary>
        public static class IDFORMYPLATNOSCI
        {
            public const int NONE = 0;
            public const int GOTOWKA = 1;
            public const int CZEK = 2;
            public const int PRZELEW = 3;
            public const int KREDYT = 4;
            public const int INNE = 5;
            public const int KARTA = 6;
            public const int KOMPENSATA = 7;
            public const int PRZEDPLATA = 8;
            public const int POBRANIE = 9;

            public const int DEFAULT = GOTOWKA;

            /// <summary>
            /// Position k holds the text for constant value k, with an empty entry at NONE, so the
            /// array order must follow the numbering above.
            /// </summary>
            private static string[] _NAME = new string[] { "", "Gotówka", "Czek", "Przelew", "Kredyt",
                "Inne", "Karta", "Kompensata", "Przedpłata", "Pobranie"};

            /// <summary>
            /// The 0–9 guard matches the ten entries of _NAME. 3 gives Przelew, and 0, -1 and 10
            /// all give an empty string.
            /// </summary>
            public static string NAME(int aIdFormyPlatnosci)
            {
                if ((aIdFormyPlatnosci < 0) || (aIdFormyPlatnosci > 9))
                    return String.Empty;
                return _NAME[aIdFormyPlatnosci];
            }

            /// <summary>
            /// Maps free text to a payment id in two passes: an exact match ignoring case, then a
            /// containment test in index order. gotówka gives 1, Przelew bankowy gives 3, and text
            /// containing both Karta and Przelew gives 3 because the lower index wins. Blank text
            /// returns NONE even when ifNotFound differs; unmatched text returns ifNotFound.
            /// </summary>
            public static int GET(string forma, int ifNotFound = NONE)
            {
                if (string.IsNullOrWhiteSpace(forma))
                    return NONE;
                int res = ifNotFound;
                // Index 0 is skipped because its empty name would match, or be contained in, any
                // text.
                for (int k = 1; k < _NAME.Length; k++)
                    if (forma.Equals(_NAME[k], StringComparison.OrdinalIgnoreCase))
                        return k;
                if (res == ifNotFound)
                    for (int k = 1; k < _NAME.Length; k++)
                        if (forma.ToUpper().Contains(_NAME[k].ToUpper()))
                            return k;
                        else
                        {
                            if (k == POBRANIE && forma.ToUpper().Contains("za pobraniem".ToUpper()))
                                return k;
                        }
                return res;
            }
        }

        public static class KONFIMPORT
        {
            /// <summary>
            /// Keys read from Konfimport.Infoblob by the IdCennika methods. ToDictionaryCM builds a
            /// case-sensitive dictionary, so the stored text must use this exact spelling.
            /// </summary>
            public static class INFOBLOB
            {
                // ceny w cenniku - wybieranie kolumn w ramach konfugiracji ekspplatora
                public const string CENA_DETAL = "C_CENY_IMPORT_DETAL";
                public const string CENA_A = "C_CENY_IMPORT_A";
                public const string CENA_B = "C_CENY_IMPORT_B";
                public const string CENA_C = "C_CENY_IMPORT_C";
                public const string CENA_D = "C_CENY_IMPORT_D";
                public const string CENA_ZAKUP = "C_CENY_IMPORT_ZAKUP";
            }
        }

        /// <summary>
        /// Consecutive values run from DETAL 0 to ZAKUP 5, listed in the same order as the INFOBLOB
        /// CENA keys. NONE is -1, outside that range.
        /// </summary>
        public static class GRUPACENOWA
        {
            public const int NONE = -1;
            public const int DETAL = 0;
            public const int A = 1;
            public const int B = 2;
            public const int C = 3;
            public const int D = 4;
            public const int ZAKUP = 5;

            public const int DEFAULT = DETAL;
        }

        //############################################
        //NEXO REKORDY <<<---
        //############################################

        // nowe kody http://www.tldp.org/LDP/abs/html/exitcodes.html
        /// <summary>
        /// Process exit codes. Values other than 0 and 1 distinguish termination, warning and
        /// timeout.
        /// </summary>
        public static class ExitCodes
        {
            public const int ExitCodeSuccess = 0;
            public const int ExitCodeError = 1;
            public const int ExitCodeTerminated = 2;
            public const int ExitCodeWarning = 3;
            public const int ExitCodeTerminatedTimeout = 4;
        }

        public static class EKSPKONF
        {
            /// <summary>
            /// Each value equals its constant's own name. ToDictionaryNL and ToDictionaryCM build
            /// case-sensitive dictionaries, so a stored key must match this upper-case spelling
            /// exactly to be found.
            /// </summary>
            public static class DODATKOWE
            {
                // przyjęcie ZD na towar o nieznanym Symbolu #001
                // true = dostaniemy błąd na konsoli
                // false = zastapimy go nazwą towaru - ciąg do wyszukania (w srodku NAZWAnullSYMBOLnull)
                // *uwaga na ilosc znaków w nazwie towaru i symbolu (parametr algorytmu wyszuania nazwanullsymbolnull)
                // *w ogólnym policzeniu substringow mozemy przekroczyc maksymalny dopuszczalny ciąg w sql - błąd w eksplatorze bez komunikatu w konsoli
                public const string TOWARY_JM_SZUKAJ_WG_SYNONIMU = "TOWARY_JM_SZUKAJ_WG_SYNONIMU";//true|false

                // ignoruj stan towaru w gonecie - jesli brak 2359 - nie zrealizuje calosci dokumentu
                // true: nie wystapi blad braku towaru magazynowego WZ
                // false: wystapi blad braku towaru magazynowego WZ
                // *nie towrzy braków magazynowych
                public const string ZAMHEAD_IGNORUJ_STAN_GONET = "ZAMHEAD_IGNORUJ_STAN_GONET";//true|false

                // Dodaj kontrahenta jak jego nie bylo, ale był EXX
                // jesli kontrahenta nie będzie w konfiguracji EXX -> wystąpi bład opisany pod WZ_KONTRAH ...
                public const string ZAMHEAD_DODAJ_KONTRAHENTA = "ZAMHEAD_DODAJ_KONTRAHENTA";

                // Dodaj towar jak jego nie bylo, ale był EXX
                // jesli towaru nie będzie w konfiguracji EXX -> wystąpi bład Nie można dodać do bazy Subiekta informacji o towarze o kodzie ...
                public const string ZAMHEAD_DODAJ_TOWAR = "ZAMHEAD_DODAJ_TOWAR";

                //wyznaczenie magazynu na podstawie pierwszego elementu z IDCATEGORII - odpowiednik kategorii EKSPLTORER EXE
                public const string ZAMHEAD_ZD_IDKATEGORII = "ZAMHEAD_ZD_IDKATEGORII";
                public const string ZAMHEAD_REZERWUJ_STAN = "ZAMHEAD_REZERWUJ_STAN";
                //REZERWACJA_WS
                public const string ZAMHEAD_REZERWACJA_DOSTAWY = "ZAMHEAD_REZERWACJA_DOSTAWY";
                //A=Wartość
                public const string ZAMHEAD_NUMERZEWNETRZNY_ZK = "ZAMHEAD_NUMERZEWNETRZNY_ZK";
                //PREFIX
                public const string ZAMHEAD_NUMERZEWNETRZNY_ZK_PREFIX = "ZAMHEAD_NUMERZEWNETRZNY_ZK_PREFIX";
                //SUFIX
                public const string ZAMHEAD_NUMERZEWNETRZNY_ZK_SUFIX = "ZAMHEAD_NUMERZEWNETRZNY_ZK_SUFIX";
                //A=Wartość
                public const string ZAMHEAD_NUMERZEWNETRZNY_ZD = "ZAMHEAD_NUMERZEWNETRZNY_ZD";
                //PREFIX
                public const string ZAMHEAD_NUMERZEWNETRZNY_ZD_PREFIX = "ZAMHEAD_NUMERZEWNETRZNY_ZD_PREFIX";
                //SUFIX
                public const string ZAMHEAD_NUMERZEWNETRZNY_ZD_SUFIX = "ZAMHEAD_NUMERZEWNETRZNY_ZD_SUFIX";
                //LOGIN|NUMERSTR|NUMEROBCY|NUMEREXX|UWAGI|OPIS
                public const string ZAMHEAD_PODTYTUL_ZK = "ZAMHEAD_PODTYTUL_ZK";
                //PREFIX
                public const string ZAMHEAD_PODTYTUL_ZK_PREFIX = "ZAMHEAD_PODTYTUL_ZK_PREFIX";
                //SUFIX
                public const string ZAMHEAD_PODTYTUL_ZK_SUFIX = "ZAMHEAD_PODTYTUL_ZK_SUFIX";
                //NUMER|NUMERSTR|NUMEROBCY|NUMEREXX|UWAGI|OPIS
                public const string ZAMHEAD_PODTYTUL_ZD = "ZAMHEAD_PODTYTUL_ZD";
                //PREFIX
                public const string ZAMHEAD_PODTYTUL_ZD_PREFIX = "ZAMHEAD_PODTYTUL_ZD_PREFIX";
                //SUFIX
                public const string ZAMHEAD_PODTYTUL_ZD_SUFIX = "ZAMHEAD_PODTYTUL_ZD_SUFIX";
                //TU ZD - Realizuje jako ZK - zrealizuj i wystawi ZK
                public const string ZAMHEAD_REALIZUJJAKO_ZK = "ZAMHEAD_REALIZUJJAKO_ZK";
                //t=MAG,nr4=FLAGAWLASNA_ZK,n1 = ICON,L = SMSAUTOBDZ,⌂ = INKS00350
                public const string ZAMHEAD_FLAGAWLASNA_ZK = "ZAMHEAD_FLAGAWLASNA_ZK";
                //t=MAG,nr0=FLAGAWLASNA_ZD,n1 = ICON,L = SMSAUTOBDZ,⌂ = INKS00350
                public const string ZAMHEAD_FLAGAWLASNA_ZD = "ZAMHEAD_FLAGAWLASNA_ZD";
                public const string ZAMHEAD_UWAGI_NUMERSTR = "ZAMHEAD_UWAGI_NUMERSTR";
                public const string ZAMHEAD_UWAGI_NUMERSTR_PREFIX = "ZAMHEAD_UWAGI_NUMERSTR_PREFIX";
                public const string ZAMHEAD_UWAGI_NUMEROBCY = "ZAMHEAD_UWAGI_NUMEROBCY";
                public const string ZAMHEAD_UWAGI_NUMEROBCY_PREFIX = "ZAMHEAD_UWAGI_NUMEROBCY_PREFIX";
                public const string ZAMHEAD_UWAGI_UWAGI = "ZAMHEAD_UWAGI_UWAGI";
                public const string ZAMHEAD_UWAGI_UWAGI_PREFIX = "ZAMHEAD_UWAGI_UWAGI_PREFIX";
                public const string ZAMHEAD_UWAGI_OPIS = "ZAMHEAD_UWAGI_OPIS";
                public const string ZAMHEAD_UWAGI_OPIS_PREFIX = "ZAMHEAD_UWAGI_OPIS_PREFIX";
                public const string ZAMHEAD_POZYCJA_OPIS = "ZAMHEAD_POZYCJA_OPIS";

                public const string FAKHEAD_DO_ZK = "FAKHEAD_DO_ZK"; //ID ZK

                //KATALOG
                public const string EKSPORT_KATALOG = "EKSPORT_KATALOG"; //C:\TEST

                //IDWYDRUK - pierwszy, potem wycina z nazwy i szuka w PLIK_WYDRUKU
                public const string EKSPORT_IDWYDRUK = "EKSPORT_IDWYDRUK"; //CZYTAJ Z PLIK_WYDRUKU!

            }
        }

    }

}
