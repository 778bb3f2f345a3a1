/*
 * A named metadata entry: an id with a string name and value.
 */
namespace Valmebex.MicroPhocus.MicroPhocusDatabase
{
    public class Metadata
    {
        public long id { get; set; }
        public string entry_name { get; set; }
        public string value { get; set; }
    }
}
