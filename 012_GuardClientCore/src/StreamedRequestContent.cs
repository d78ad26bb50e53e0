using System.Net;
using System.Threading.Channels;

namespace Guard.Client.Core;

/// <summary>
/// HTTP request content the client fills in as chunks arrive.
///
/// It is handed to <c>HttpClient</c> the moment the frame head arrives — not when the body is
/// complete — so the local application can start reading while the rest of the upload is still
/// in flight. <c>SerializeToStreamAsync</c> suspends on <see cref="ChannelReader{T}.ReadAllAsync"/>
/// until the next chunk shows up, and completes once the writer marks the channel finished.
/// </summary>
/// <remarks>
/// <see cref="TryComputeLength"/> reports no length, so <c>HttpClient</c> frames the body with
/// chunked Transfer-Encoding — there is no Content-Length to declare up front, and the local
/// application reads until the body ends either way.
///
/// A single-use content: a request has exactly one body, and an <c>HttpContent</c> cannot be
/// serialized twice.
/// </remarks>
internal sealed class StreamedRequestContent(ChannelReader<byte[]> chunks) : HttpContent
{
    protected override Task SerializeToStreamAsync(Stream stream, TransportContext? context)
        => SerializeToStreamAsync(stream, context, CancellationToken.None);

    protected override async Task SerializeToStreamAsync(
        Stream stream,
        TransportContext? context,
        CancellationToken cancellationToken)
    {
        // ReadAllAsync ends only when the writer completes the channel; if it is completed with an
        // exception, that exception surfaces here and fails the upload to the local application.
        await foreach (var chunk in chunks.ReadAllAsync(cancellationToken))
            await stream.WriteAsync(chunk, cancellationToken);
    }

    /// <summary>
    /// Returning false means no Content-Length is sent, so the body goes out chunked.
    /// </summary>
    protected override bool TryComputeLength(out long length)
    {
        length = 0;
        return false;
    }
}
