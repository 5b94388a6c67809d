/*
 * Holds one name and one value, both plain strings that can be set after construction.
 */
using System;

namespace MidaDor.Cloud.DropBox.Web
{
    public class HttpParameter
    {
        public HttpParameter()
        {
        }

        public String Name { get; set; }
        public String Value { get; set; }
    }
}
