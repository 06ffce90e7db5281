// Stand-in for the Google.Apis.Gmail.v1 package (not served here): only the members that
// GmailApiClient calls, built on the real Google.Apis core, which sends the real REST requests
// (users.messages.list, users.messages.get, users.messages.attachments.get) to Google's address.
using System.Collections.Generic;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;
using Google.Apis.Discovery;
using Google.Apis.Gmail.v1.Data;

namespace Google.Apis.Gmail.v1
{
    public class GmailService : BaseClientService
    {
        public GmailService(Initializer initializer) : base(initializer)
        {
            Users = new UsersResource(this);
        }

        public override string Name => "gmail";
        public override string BaseUri => "https://gmail.googleapis.com/";
        public override string BasePath => "";
        public override IList<string> Features => new string[0];

        public virtual UsersResource Users { get; }

        /// <summary>
        /// Holds only the read-only scope, unlike the package's Scope class, which also lists the
        /// other Gmail scopes.
        /// </summary>
        public class Scope
        {
            public static string GmailReadonly = "https://www.googleapis.com/auth/gmail.readonly";
        }
    }

    public abstract class GmailBaseServiceRequest<TResponse> : ClientServiceRequest<TResponse>
    {
        protected GmailBaseServiceRequest(IClientService service) : base(service)
        {
        }

        public override string HttpMethod => "GET";

        /// <summary>
        /// Registers only the parameters each request adds, unlike the package's base request,
        /// which also registers standard query parameters such as alt, fields, key and quotaUser.
        /// </summary>
        protected void AddParameter(string name, string type)
        {
            RequestParameters.Add(name, new Parameter { Name = name, IsRequired = type == "path", ParameterType = type });
        }
    }

    /// <summary>
    /// Exposes only the messages resource; the package's UsersResource also has drafts, labels,
    /// threads, history and settings resources and profile methods.
    /// </summary>
    public class UsersResource
    {
        public UsersResource(IClientService service)
        {
            Messages = new MessagesResource(service);
        }

        public virtual MessagesResource Messages { get; }

        public class MessagesResource
        {
            private readonly IClientService service;

            public MessagesResource(IClientService service)
            {
                this.service = service;
                Attachments = new AttachmentsResource(service);
            }

            public virtual AttachmentsResource Attachments { get; }

            public virtual ListRequest List(string userId) => new ListRequest(service, userId);

            public virtual GetRequest Get(string userId, string id) => new GetRequest(service, userId, id);

            /// <summary>
            /// Lacks the includeSpamTrash parameter of the package's list request.
            /// </summary>
            public class ListRequest : GmailBaseServiceRequest<ListMessagesResponse>
            {
                public ListRequest(IClientService service, string userId) : base(service)
                {
                    UserId = userId;
                    InitParameters();
                }

                [RequestParameter("userId", RequestParameterType.Path)]
                public virtual string UserId { get; private set; }

                [RequestParameter("q", RequestParameterType.Query)]
                public virtual string Q { get; set; }

                [RequestParameter("maxResults", RequestParameterType.Query)]
                public virtual long? MaxResults { get; set; }

                [RequestParameter("labelIds", RequestParameterType.Query)]
                public virtual Repeatable<string> LabelIds { get; set; }

                [RequestParameter("pageToken", RequestParameterType.Query)]
                public virtual string PageToken { get; set; }

                public override string MethodName => "list";
                public override string RestPath => "gmail/v1/users/{userId}/messages";

                protected override void InitParameters()
                {
                    base.InitParameters();
                    AddParameter("userId", "path");
                    AddParameter("q", "query");
                    AddParameter("maxResults", "query");
                    AddParameter("labelIds", "query");
                    AddParameter("pageToken", "query");
                }
            }

            /// <summary>
            /// Lacks the metadataHeaders parameter of the package's get request.
            /// </summary>
            public class GetRequest : GmailBaseServiceRequest<Message>
            {
                public GetRequest(IClientService service, string userId, string id) : base(service)
                {
                    UserId = userId;
                    Id = id;
                    InitParameters();
                }

                [RequestParameter("userId", RequestParameterType.Path)]
                public virtual string UserId { get; private set; }

                [RequestParameter("id", RequestParameterType.Path)]
                public virtual string Id { get; private set; }

                [RequestParameter("format", RequestParameterType.Query)]
                public virtual FormatEnum? Format { get; set; }

                public enum FormatEnum
                {
                    [StringValue("full")]
                    Full,
                    [StringValue("metadata")]
                    Metadata,
                    [StringValue("minimal")]
                    Minimal,
                    [StringValue("raw")]
                    Raw
                }

                public override string MethodName => "get";
                public override string RestPath => "gmail/v1/users/{userId}/messages/{id}";

                protected override void InitParameters()
                {
                    base.InitParameters();
                    AddParameter("userId", "path");
                    AddParameter("id", "path");
                    AddParameter("format", "query");
                }
            }

            public class AttachmentsResource
            {
                private readonly IClientService service;

                public AttachmentsResource(IClientService service)
                {
                    this.service = service;
                }

                public virtual GetRequest Get(string userId, string messageId, string id) => new GetRequest(service, userId, messageId, id);

                public class GetRequest : GmailBaseServiceRequest<MessagePartBody>
                {
                    public GetRequest(IClientService service, string userId, string messageId, string id) : base(service)
                    {
                        UserId = userId;
                        MessageId = messageId;
                        Id = id;
                        InitParameters();
                    }

                    [RequestParameter("userId", RequestParameterType.Path)]
                    public virtual string UserId { get; private set; }

                    [RequestParameter("messageId", RequestParameterType.Path)]
                    public virtual string MessageId { get; private set; }

                    [RequestParameter("id", RequestParameterType.Path)]
                    public virtual string Id { get; private set; }

                    public override string MethodName => "get";
                    public override string RestPath => "gmail/v1/users/{userId}/messages/{messageId}/attachments/{id}";

                    protected override void InitParameters()
                    {
                        base.InitParameters();
                        AddParameter("userId", "path");
                        AddParameter("messageId", "path");
                        AddParameter("id", "path");
                    }
                }
            }
        }
    }
}
