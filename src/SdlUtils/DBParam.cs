using System.Data;

namespace SdlUtils.Structs
{
    /// <summary>
    /// A named, typed parameter of a query.
    /// </summary>
    public class DBParam
    {
        public string Name { get; set; }
        public DbType DBType { get; set; }
        public object Value { get; set; }
    }
}
