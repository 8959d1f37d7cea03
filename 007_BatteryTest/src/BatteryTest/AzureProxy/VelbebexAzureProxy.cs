namespace BatteryTest.AzureProxy
{
    using System;
    using System.IO;
    using System.Net.Http;
    using System.Text.Json;
    using System.Text.Json.Serialization;

    /// <summary>
    /// Velbebex azure proxy class.
    /// </summary>
    public class VelbebexAzureProxy
    {
        /// <summary>
        /// Serializer options.
        /// </summary>
        private static readonly JsonSerializerOptions serializerOptions = new JsonSerializerOptions { WriteIndented = true };

        /// <summary>
        /// The base URL.
        /// </summary>
        private readonly string baseUrl;

        /// <summary>
        /// Initializes a new instance of the <see cref="VelbebexAzureProxy" /> class.
        /// </summary>
        /// <param name="baseUrl">The base URL.</param>
        public VelbebexAzureProxy(string baseUrl)
        {
            // Keeps the address used by both calls; a null or empty value makes each method throw
            // before any request is built.
            this.baseUrl = baseUrl;
            serializerOptions.Converters.Add(new JsonStringEnumConverter());
        }

        /// <summary>
        /// Uploads the byte array as block blob.
        /// </summary>
        /// <param name="blobData">The blob data.</param>
        /// <param name="blobName">Name of the blob.</param>
        /// <exception cref="BatteryTest.AzureProxy.VelbebexAzureProxyAccessException">
        /// Null or empty BaseUrl.
        /// or
        /// Blob exists failed.
        /// </exception>
        public void UploadByteArrayAsBlockBlob(byte[] blobData, string blobName)
        {
            // If baseUrl is null or empty, do not try to get blob
            if (string.IsNullOrEmpty(this.baseUrl))
            {
                Velbebex.Common.Tracer.WriteInfo(
                    "Null or empty BaseUrl: Authorization cannot be obtained",
                    string.Empty,
                    true,
                    false);
                // The message is traced before the throw, so it is logged even if the caller
                // catches the exception.
                throw new VelbebexAzureProxyAccessException("Null or empty BaseUrl: Authorization cannot be obtained");
            }

            // Each call creates and disposes its own client, so no connection state is shared
            // between calls.
            using var client = new HttpClient();

            // Throws UriFormatException rather than the proxy exception when baseUrl is not a
            // valid absolute URI.
            client.BaseAddress = new Uri(this.baseUrl);
            // An absolute URI is passed to PostAsync, so the request goes to baseUrl followed by
            // "/api/blobs/" and blobName.
            var requestUri = this.baseUrl + "/api/blobs/" + blobName;

            using var form = new MultipartFormDataContent();
            using var fileStream = new MemoryStream(blobData);
            // The using declarations dispose form, stream and content in reverse order when the
            // method returns, after the response has been read.
            using var fileContent = new StreamContent(fileStream, 4096);

            fileContent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/octet-stream");
            // The blob name serves as both the form field name and the file name of the single
            // part.
            form.Add(fileContent, blobName, blobName);

            // Blocking on Result means network failures surface as AggregateException, not as the
            // proxy exception.
            var httpResponseMessage = client.PostAsync(requestUri, form).Result;
            if (!httpResponseMessage.IsSuccessStatusCode)
            {
                throw new VelbebexAzureProxyAccessException("Blob exists failed");
            }
        }

        /// <summary>
        /// Gets if the blob with given name exists.
        /// </summary>
        /// <param name="blobName">Name of the blob.</param>
        /// <returns>True if exists, false otherwise.</returns>
        /// <exception cref="BatteryTest.AzureProxy.VelbebexAzureProxyAccessException">
        /// Null or empty BaseUrl.
        /// or
        /// Blob exists failed.
        /// </exception>
        public bool GetBlobExists(string blobName)
        {
            // If baseUrl is null or empty, do not try to get blob
            if (string.IsNullOrEmpty(this.baseUrl))
            {
                throw new VelbebexAzureProxyAccessException("Null or empty BaseUrl.");
            }

            using var client = new HttpClient();
            client.BaseAddress = new Uri(this.baseUrl);
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(
                new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            HttpResponseMessage response = client.GetAsync(this.baseUrl + "/api/blobs/" + blobName).Result;
            if (response.IsSuccessStatusCode)
            {
                // Null options apply the serializer defaults; the shared serializerOptions and its
                // enum converter are not used here.
                var blobExistsResponse = JsonSerializer.Deserialize<BlobExistsResponse>(
                    response.Content.ReadAsStringAsync().Result,
                    (JsonSerializerOptions)null);

                return blobExistsResponse.BlobExists;
            }

            // Only a non-success status code reaches this throw; transport errors escape earlier
            // from Result.
            throw new VelbebexAzureProxyAccessException("Blob exists failed");
        }
    }

    /// <summary>
    /// Exception raised when the azure proxy cannot be accessed.
    /// </summary>
    [Serializable]
    public class VelbebexAzureProxyAccessException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VelbebexAzureProxyAccessException" /> class.
        /// </summary>
        public VelbebexAzureProxyAccessException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VelbebexAzureProxyAccessException" /> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public VelbebexAzureProxyAccessException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VelbebexAzureProxyAccessException" /> class.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception, or a null reference (<see langword="Nothing" /> in
        /// Visual Basic) if no inner exception is specified.
        /// </param>
        public VelbebexAzureProxyAccessException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
