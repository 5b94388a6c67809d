namespace MidaDor.Responses
{
    /// <summary>
    /// The update server's reply, e.g. {"update": {"major": "1", "minor": "3", "build": "0",
    /// "notes": "...", "link": "..."}}, or {"errors": ["..."]} when it cannot answer. Whichever is
    /// missing stays null.
    /// </summary>
    public class GetUpdates
    {
        public string[] Errors { get; set; }
        public Update Update { get; set; }
    }

    /// <summary>
    /// The latest version on offer. The version parts are strings, as the server sends them.
    /// </summary>
    public class Update
    {
        public string Major { get; set; }
        public string Minor { get; set; }
        public string Build { get; set; }
        public string Notes { get; set; }
        public string Link { get; set; }
    }
}
