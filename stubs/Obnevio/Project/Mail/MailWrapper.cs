// Stands in for the maker's designer library: Obnevio.Project.Mail.MailWrapper, an e-mail with attachments sent
// through System.Net.Mail with the app config's system.net/mailSettings (sender and SMTP host).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;

namespace Obnevio.Project.Mail
{
    public class MailWrapper : IDisposable
    {
        private readonly MailMessage message = new MailMessage();
        private readonly List<string> filesToDelete = new List<string>();

        public MailWrapper(string from, string to, string cc, string bcc, string subject, string body, TokenResolver resolver)
        {
            if (!string.IsNullOrEmpty(from))
            {
                message.From = new MailAddress(from);
            }
            AddAddresses(message.To, to);
            AddAddresses(message.CC, cc);
            AddAddresses(message.Bcc, bcc);
            message.Subject = resolver == null ? subject : resolver.ResolveTokens(subject);
            message.Body = resolver == null ? body : resolver.ResolveTokens(body);
        }

        public void AddFileToAttachments(string path, bool deleteAfterSend)
        {
            message.Attachments.Add(new Attachment(path));
            if (deleteAfterSend)
            {
                filesToDelete.Add(path);
            }
        }

        public void Send()
        {
            using (SmtpClient client = new SmtpClient())
            {
                client.Send(message);
            }
        }

        public void Dispose()
        {
            message.Dispose();
            foreach (string path in filesToDelete)
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        private static void AddAddresses(MailAddressCollection collection, string list)
        {
            foreach (string address in (list ?? string.Empty).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                collection.Add(address.Trim());
            }
        }
    }
}
