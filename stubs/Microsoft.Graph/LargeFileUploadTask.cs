// Stand-in for Microsoft.Graph (Graph SDK v4): LargeFileUploadTask, which PUTs the stream in slices to the
// pre-authenticated upload url of an upload session.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Microsoft.Graph
{
    public class UploadResult<T>
    {
        public bool UploadSucceeded => ItemResponse != null;

        public T ItemResponse { get; internal set; }
    }

    public class LargeFileUploadTask<T>
    {
        private readonly UploadSession uploadSession;
        private readonly Stream uploadStream;
        private readonly int maxSliceSize;

        public LargeFileUploadTask(UploadSession uploadSession, Stream uploadStream, int maxSliceSize)
        {
            this.uploadSession = uploadSession;
            this.uploadStream = uploadStream;
            this.maxSliceSize = maxSliceSize;
        }

        /// <summary>
        /// Sends each slice, trying it up to maxTries times; the last slice's reply is the uploaded item. The awaits
        /// resume off the caller's context, so progress reports posted to it run before the caller's continuation.
        /// </summary>
        public async Task<UploadResult<T>> UploadAsync(IProgress<long> progress, int maxTries)
        {
            var result = new UploadResult<T>();
            long total = uploadStream.Length;
            var slice = new byte[maxSliceSize];
            for (long position = 0; position < total;)
            {
                uploadStream.Position = position;
                int length = 0;
                for (int read; length < slice.Length && (read = await uploadStream.ReadAsync(slice, length, slice.Length - length).ConfigureAwait(false)) > 0;)
                {
                    length += read;
                }

                for (int tries = 1; ; tries++)
                {
                    try
                    {
                        var content = new ByteArrayContent(slice, 0, length);
                        content.Headers.ContentRange = new ContentRangeHeaderValue(position, position + length - 1, total);
                        var response = await GraphServiceClient.HttpClient.PutAsync(uploadSession.UploadUrl, content).ConfigureAwait(false);
                        if (response.StatusCode == HttpStatusCode.Accepted)
                        {
                            response.Dispose();
                        }
                        else
                        {
                            result.ItemResponse = await Json.ReadAsync<T>(response).ConfigureAwait(false);
                        }
                        break;
                    }
                    catch (ServiceException) when (tries < maxTries)
                    {
                    }
                }

                position += length;
                progress?.Report(position);
            }
            return result;
        }
    }
}
