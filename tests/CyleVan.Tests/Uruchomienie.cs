/*
 * Runs the built CyleVan.exe under Mono as a child process against a private copy of the demo
 * database, then reads the results back. Each instance owns one temporary server folder. The
 * constructor fills it with Demo.xml and Wiadomosc points the message's Serwer at it. Uruchom
 * feeds the message on stdin and gathers the exit code, stdout and stderr into a Wynik. Baza,
 * Pole, Kwota and Ile query the file afterwards, and Dispose deletes the folder.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;

namespace CyleVan.Tests
{
    /// <summary>
    /// Starts the built CyleVan.exe under Mono the way the calling system does: the message on
    /// stdin, -apppath and MONO_PATH at stubs/nexo, and a temporary copy of the demo database as
    /// the server folder.
    /// </summary>
    public sealed class Uruchomienie : IDisposable
    {
        /// <summary>
        /// Found once per test run by climbing from the test binaries' folder to the first ancestor
        /// that holds CyleVan.sln.
        /// </summary>
        public static readonly string Repo = Szukaj(AppDomain.CurrentDomain.BaseDirectory);
        public static readonly string Nexo = Path.Combine(Repo, "stubs", "nexo");
        public const string Infoblob = "C_CENY_IMPORT_DETAL=1,C_CENY_IMPORT_A=2,C_CENY_IMPORT_B=3,C_CENY_IMPORT_C=4,C_CENY_IMPORT_D=5,C_CENY_IMPORT_ZAKUP=6";

        /// <summary>
        /// Unique per instance (the Guid as 32 hex digits), so tests running side by side never
        /// share a database file.
        /// </summary>
        public readonly string Serwer = Path.Combine(Path.GetTempPath(), "cylevan-" + Guid.NewGuid().ToString("N"));

        public Uruchomienie()
        {
            Directory.CreateDirectory(Serwer);
            File.Copy(Path.Combine(Nexo, "Bazy", "Demo.xml"), Path.Combine(Serwer, "Demo.xml"));
        }

        private static string Szukaj(string katalog)
        {
            while (!File.Exists(Path.Combine(katalog, "CyleVan.sln")))
                katalog = Path.GetDirectoryName(katalog.TrimEnd(Path.DirectorySeparatorChar));
            return katalog;
        }

        /// <summary>
        /// A message with the configuration and the records; dodatkowe are Ekspkonf's extra
        /// options, one KEY=value a line.
        /// </summary>
        public string Wiadomosc(string rekordy, string dodatkowe = "", string haslo = "robocze", string baza = "Demo")
        {
            // Arguments are concatenated unescaped, so they must already be valid XML text;
            // Sciezka names the database, and the default Demo matches the copied Demo.xml.
            return "<EWData><Ekspkonf><Idsystemout>7</Idsystemout><Wersjazrodla>1</Wersjazrodla><Login>szef</Login><Haslo>" + haslo
                + "</Haslo><Dodatkowe>" + dodatkowe + "</Dodatkowe></Ekspkonf><Konfimport><Serwer>" + Serwer + "</Serwer><Sciezka>" + baza
                + "</Sciezka><Infoblob>" + Infoblob + "</Infoblob></Konfimport>" + rekordy + "</EWData>";
        }

        public Wynik Uruchom(string wiadomosc, string apppath = null)
        {
            // Null means the stubs folder; an empty string drops the -apppath argument, while
            // MONO_PATH still falls back to the stubs' Binaries.
            apppath = apppath ?? Nexo;
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(Repo, "src", "bin", "Debug", "net48", "CyleVan.exe") + "\""
                + (apppath == "" ? "" : " \"-apppath=" + apppath + "\""))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
                StandardErrorEncoding = Encoding.UTF8
            };
            info.EnvironmentVariables["LANG"] = "C.UTF-8";
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["MONO_PATH"] = Path.Combine(apppath == "" ? Nexo : apppath, "Binaries");
            using (var proces = Process.Start(info))
            {
                // Both output streams are drained asynchronously before stdin is written, so a
                // child that fills its stdout or stderr pipe cannot stall while this side is still
                // writing.
                var wyjscie = proces.StandardOutput.ReadToEndAsync();
                var bledy = proces.StandardError.ReadToEndAsync();
                // Sent as raw bytes with no byte order mark, bypassing the input writer's own
                // encoding; closing the stream tells the child its input has ended.
                var dane = new UTF8Encoding(false).GetBytes(wiadomosc);
                try
                {
                    proces.StandardInput.BaseStream.Write(dane, 0, dane.Length);
                    proces.StandardInput.Close();
                }
                catch (IOException)
                {
                    // The process ended before it read its input.
                }
                proces.WaitForExit();
                return new Wynik { Kod = proces.ExitCode, Wyjscie = wyjscie.Result, Bledy = bledy.Result };
            }
        }

        public XDocument Baza()
        {
            // Reloaded from disk on every call, so each query sees what the latest run wrote.
            return XDocument.Load(Path.Combine(Serwer, "Demo.xml"));
        }

        /// <summary>
        /// The text of the first element that the XPath finds in the database file.
        /// </summary>
        public string Pole(string xpath)
        {
            return Baza().XPathSelectElement(xpath)?.Value;
        }

        public decimal Kwota(string xpath)
        {
            // Parsed with the invariant culture, so amounts use a dot, as in "129.06"; when the
            // XPath finds nothing, Pole gives null and decimal.Parse throws.
            return decimal.Parse(Pole(xpath), CultureInfo.InvariantCulture);
        }

        public int Ile(string xpath)
        {
            return Baza().XPathSelectElements(xpath).Count();
        }

        public void Dispose()
        {
            Directory.Delete(Serwer, true);
        }
    }

    public class Wynik
    {
        public int Kod { get; set; }
        public string Wyjscie { get; set; }
        public string Bledy { get; set; }

        public XElement Result()
        {
            // The child's stdout must be one XML document; its root holds the Kod, Id and Log
            // elements that the tests read.
            return XDocument.Parse(Wyjscie).Root;
        }
    }
}
