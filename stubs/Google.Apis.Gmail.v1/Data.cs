// Stand-in for the Google.Apis.Gmail.v1 package's data classes (not served here): only the
// properties that Pogo LT reads, named as in the Gmail API's JSON.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Google.Apis.Gmail.v1.Data
{
    /// <summary>
    /// Unlike the library class, this stub has no resultSizeEstimate property, so Newtonsoft drops
    /// that field of a list response when deserializing.
    /// </summary>
    public class ListMessagesResponse
    {
        [JsonProperty("messages")]
        public virtual IList<Message> Messages { get; set; }

        [JsonProperty("nextPageToken")]
        public virtual string NextPageToken { get; set; }
    }

    /// <summary>
    /// The library's Message also carries threadId, labelIds, snippet, internalDate and raw; this
    /// stub has none of them.
    /// </summary>
    public class Message
    {
        [JsonProperty("id")]
        public virtual string Id { get; set; }

        [JsonProperty("payload")]
        public virtual MessagePart Payload { get; set; }
    }

    /// <summary>
    /// Unlike the library's MessagePart, there is no partId or mimeType here.
    /// </summary>
    public class MessagePart
    {
        [JsonProperty("filename")]
        public virtual string Filename { get; set; }

        [JsonProperty("headers")]
        public virtual IList<MessagePartHeader> Headers { get; set; }

        [JsonProperty("body")]
        public virtual MessagePartBody Body { get; set; }

        [JsonProperty("parts")]
        public virtual IList<MessagePart> Parts { get; set; }
    }

    public class MessagePartHeader
    {
        [JsonProperty("name")]
        public virtual string Name { get; set; }

        [JsonProperty("value")]
        public virtual string Value { get; set; }
    }

    /// <summary>
    /// The library's MessagePartBody also has a size field, absent here.
    /// </summary>
    public class MessagePartBody
    {
        [JsonProperty("attachmentId")]
        public virtual string AttachmentId { get; set; }

        [JsonProperty("data")]
        public virtual string Data { get; set; }
    }
}
