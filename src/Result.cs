/*
 * Plain settable record of an Id number, a Kod string and Log text.
 */
namespace CyleVan
{
    public class Result
    {
        public int Id { get; set; }
        public string Kod { get; set; }
        public string Log { get; set; }
    }
}
