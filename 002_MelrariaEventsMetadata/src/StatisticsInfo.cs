namespace Melraria.Events.Metadata
{
    /// <summary>
    /// The JSON shape of the Options file Statistics.txt.
    /// </summary>
    class StatisticsInfo
    {
        public string InstallId { get; set; }
    }
}
