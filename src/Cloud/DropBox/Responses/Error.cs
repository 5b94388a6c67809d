namespace MidaDor.Cloud.DropBox.Responses
{
    /// <summary>
    /// Error response helper type
    /// </summary>
    public class Error
    {
        /// <summary>
        /// Error flags and messages from a Dropbox error response.
        /// </summary>
        public bool api_error { get; set; }
        public string user_error { get; set; }
        public string error { get; set; }
    }
}
