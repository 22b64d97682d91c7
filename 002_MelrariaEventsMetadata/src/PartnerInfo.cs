namespace Melraria.Events.Metadata
{
    /// <summary>
    /// The JSON shape of the Options file Partner.txt.
    /// </summary>
    class PartnerInfo
    {
        public string Partner { get; set; }
    }
}
