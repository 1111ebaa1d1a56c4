/*
 * Sends a notification e-mail through an SMTP server on port 587 with SSL, using fixed sender
 * credentials, fixed addresses and a fixed subject. The caller's text becomes an HTML body. The
 * synchronous and asynchronous methods build an identical client and message, and both dispose
 * them through using declarations when the method ends.
 */
using System.Threading.Tasks;
using System.Net;
using System.Net.Mail;

namespace CaltaNia.Helpers
{
    public static class MailHelper
    {
        public static void SendMessage(string message)
        {
            using SmtpClient smtp = new SmtpClient("smtp.gmail.com", 587);
            // Default credentials are switched off so that the explicit NetworkCredential assigned
            // next is what the server receives.
            smtp.EnableSsl = true; smtp.UseDefaultCredentials = false;
            NetworkCredential credentials = new NetworkCredential("sender@mail.example", "<SMTP_PASSWORD>");
            smtp.Credentials = credentials;
            MailAddress from = new MailAddress("sender@mail.example", "Xamarin");
            MailAddress to = new MailAddress("recipient@mail.example", "VELDARIO");
            using MailMessage m = new MailMessage(from, to);
            m.Subject = "Уведомление"; m.Body = message;
            // Because the body is HTML, markup in message is rendered, and plain newlines collapse
            // unless they are written as tags.
            m.IsBodyHtml = true;
            smtp.Send(m);
        }

        public static async Task<bool> SendMessageAsync(string message)
        {
            using SmtpClient smtp = new SmtpClient("smtp.gmail.com", 587);
            smtp.EnableSsl = true; smtp.UseDefaultCredentials = false;
            NetworkCredential credentials = new NetworkCredential("sender@mail.example", "<SMTP_PASSWORD>");
            smtp.Credentials = credentials;
            MailAddress from = new MailAddress("sender@mail.example", "Xamarin");
            MailAddress to = new MailAddress("recipient@mail.example", "VELDARIO");
            using MailMessage m = new MailMessage(from, to);
            m.Subject = "Уведомление"; m.Body = message;
            m.IsBodyHtml = true;
            // An SMTP failure surfaces as an exception from this await rather than as a false
            // result; the method returns true only after a successful send.
            await smtp.SendMailAsync(m);
            return true;
        }
    }
}
