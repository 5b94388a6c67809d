namespace MidaDor.Cloud.DropBox.Responses
{
    /// <summary>
    /// This class represents a response about a user's account information.
    /// For details about what the fields mean or how Metadata is constructed, see 
    /// http://www.dropbox.com/developers/reference/api#account-info
    /// </summary>
    public class AccountInfo
    {
        /// <summary>
        /// The underscored names match the JSON keys of the account info response, so a
        /// deserializer can fill them by name.
        /// </summary>
        public string Referral_Link { get; set; }
        public string Country { get; set; }
        public string Display_Name { get; set; }
        /// <summary>
        /// Quota_Info is left null when the response has no quota object.
        /// </summary>
        public QuotaInfo Quota_Info { get; set; }
        public string Uid { get; set; }

        /// <summary>
        /// A public parameterless constructor lets a deserializer create the object before setting
        /// its properties.
        /// </summary>
        public AccountInfo() { }
    }

    /// <summary>
    /// This class represents a response about a user's account quota information.
    /// For details about what the fields mean or how Metadata is constructed, see 
    /// http://www.dropbox.com/developers/reference/api#account-info
    /// </summary>
    public class QuotaInfo
    {
        /// <summary>
        /// Quota figures are long because storage byte counts can be larger than an int holds.
        /// </summary>
        public long Shared { get; set; }
        public long Quota { get; set; }
        public long Normal { get; set; }

        public QuotaInfo() { }
    }
}
