using System.Security;

namespace MidaDor.Cloud.DropBox.Web
{
    /// <summary>
    /// Http Header property
    /// </summary>
    public class HttpHeader
    {
        /// <summary>
        /// One HTTP header name and value pair.
        /// </summary>
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
