namespace IApplication.LuckyNumber
{
    public class PagingParams
    {
        public int Start { get; set; }
        public int Limit { get; set; }
        public string Sort { get; set; }
        public string Dir { get; set; }
    }
}
