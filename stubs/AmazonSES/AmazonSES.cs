// Stand-in for the AWS SDK's Amazon SES client (AWSSDK.SimpleEmail: Amazon, Amazon.SimpleEmail, Amazon.SimpleEmail.Model): each message becomes an .eml file in SmtpClient's pickup folder.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net.Configuration;
using System.Net.Mail;
using System.Net.Mime;
using System.Text;
using Amazon.SimpleEmail.Model;

namespace Amazon
{
    /// <summary>
    /// Only USEast1 is defined here, while the SDK's RegionEndpoint lists every region and has
    /// GetBySystemName.
    /// </summary>
    public sealed class RegionEndpoint
    {
        private RegionEndpoint(string systemName)
        {
            SystemName = systemName;
        }

        public string SystemName { get; }

        public static readonly RegionEndpoint USEast1 = new RegionEndpoint("us-east-1");

        public override string ToString() => SystemName;
    }
}

namespace Amazon.SimpleEmail
{
    /// <summary>
    /// Sends nothing over the network: each message is written as an .eml file into the pickup folder of
    /// system.net/mailSettings/smtp/specifiedPickupDirectory (relative paths from the site root).
    /// </summary>
    public class AmazonSimpleEmailServiceClient : IDisposable
    {
        /// <summary>
        /// Unlike the SDK client, which loads AWS credentials from its default chain, this one
        /// reads none and keeps only the region.
        /// </summary>
        public AmazonSimpleEmailServiceClient(RegionEndpoint region)
        {
            Region = region;
        }

        public RegionEndpoint Region { get; }

        public SendEmailResponse SendEmail(SendEmailRequest request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));
            // The ID is built here from a GUID and the region name, where SES returns one assigned
            // by the service.
            string messageId = Guid.NewGuid().ToString("N") + "@" + (Region?.SystemName ?? "local") + ".ses.localhost";

            MailMessage mail;
            try
            {
                mail = ToMailMessage(request, messageId);
            }
            catch (FormatException e)
            {
                throw new MessageRejectedException("Email address is not valid: " + e.Message);
            }
            using (mail)
            using (var smtp = new SmtpClient())
            {
                smtp.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                smtp.PickupDirectoryLocation = PickupDirectory();
                smtp.Send(mail);
            }
            return new SendEmailResponse { MessageId = messageId };
        }

        /// <summary>
        /// Empty here; the SDK client releases its HTTP resources on Dispose.
        /// </summary>
        public void Dispose()
        {
        }

        private static MailMessage ToMailMessage(SendEmailRequest request, string messageId)
        {
            if (string.IsNullOrWhiteSpace(request.Source))
                throw new MessageRejectedException("Missing final '@domain': the Source address is empty.");
            var to = request.Destination?.ToAddresses ?? new List<string>();
            if (to.Count == 0)
                throw new MessageRejectedException("The message has no recipient.");

            var mail = new MailMessage
            {
                From = new MailAddress(request.Source),
                Subject = request.Message?.Subject?.Data ?? string.Empty,
                SubjectEncoding = Encoding.UTF8,
                BodyEncoding = Encoding.UTF8
            };
            foreach (var address in to) mail.To.Add(address);
            mail.Headers.Add("Message-ID", "<" + messageId + ">");

            string text = request.Message?.Body?.Text?.Data;
            string html = request.Message?.Body?.Html?.Data;
            if (html != null && text != null)
            {
                mail.Body = text;
                mail.AlternateViews.Add(AlternateView.CreateAlternateViewFromString(html, Encoding.UTF8, MediaTypeNames.Text.Html));
            }
            else if (html != null)
            {
                mail.Body = html;
                mail.IsBodyHtml = true;
            }
            else
            {
                mail.Body = text ?? string.Empty;
            }
            return mail;
        }

        /// <summary>The pickup folder SmtpClient is configured with; created when missing.</summary>
        private static string PickupDirectory()
        {
            var smtp = ConfigurationManager.GetSection("system.net/mailSettings/smtp") as SmtpSection;
            string dir = smtp?.SpecifiedPickupDirectory?.PickupDirectoryLocation;
            if (string.IsNullOrWhiteSpace(dir))
                throw new InvalidOperationException("No pickup folder: set system.net/mailSettings/smtp/specifiedPickupDirectory/@pickupDirectoryLocation in the configuration.");
            if (!Path.IsPathRooted(dir))
                dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dir);
            dir = Path.GetFullPath(dir);
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}

namespace Amazon.SimpleEmail.Model
{
    public class Content
    {
        public Content(string data)
        {
            Data = data;
        }

        public string Data { get; set; }
    }

    public class Body
    {
        public Content Text { get; set; }
        public Content Html { get; set; }
    }

    public class Message
    {
        public Content Subject { get; set; }
        public Body Body { get; set; }
    }

    public class Destination
    {
        public List<string> ToAddresses { get; set; } = new List<string>();
    }

    public class SendEmailRequest
    {
        public string Source { get; set; }
        public Destination Destination { get; set; }
        public Message Message { get; set; }
    }

    public class SendEmailResponse
    {
        public string MessageId { get; set; }
    }

    /// <summary>
    /// This client has no SendRawEmail, so raw messages cannot be sent.
    /// </summary>
    public class RawMessage
    {
        public MemoryStream Data { get; set; }
    }

    public class SendRawEmailRequest
    {
        public RawMessage RawMessage { get; set; }
    }

    public class MessageRejectedException : Exception
    {
        public MessageRejectedException(string message) : base(message)
        {
        }
    }
}
