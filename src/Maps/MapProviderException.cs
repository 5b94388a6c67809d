using System;

namespace MidaDor.Maps
{
    /// <summary>
    /// A map could not be fetched or read. Only the message of the original failure is kept.
    /// </summary>
    public class MapProviderException : Exception
    {
        public MapProviderException(string message) : base(message)
        {
        }
    }
}
