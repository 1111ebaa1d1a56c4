// Stand-in for Xamarin.Essentials.Sms and SmsMessage: prints the message the phone's SMS app would open with.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Sms
    {
        public static Task ComposeAsync(SmsMessage message)
        {
            Console.WriteLine($"[device] sms to {message.Recipient}: {message.Body}");
            return Task.CompletedTask;
        }
    }

    public class SmsMessage
    {
        public SmsMessage(string body, string recipient)
        {
            Body = body;
            Recipient = recipient;
        }

        internal string Body { get; }

        internal string Recipient { get; }
    }
}
