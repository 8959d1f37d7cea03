namespace BatteryTest.AzureProxy
{
    /// <summary>
    /// Blob exists check response.
    /// </summary>
    public class BlobExistsResponse
    {
        /// <summary>
        /// Gets or sets a value indicating whether [blob exists].
        /// </summary>
        /// <value><c>true</c> if [blob exists]; otherwise, <c>false</c>.</value>
        public bool BlobExists { get; set; }
    }
}
