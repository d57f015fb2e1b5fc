// Stand-in for the Plugin.Messaging package (not served here): the phone dialer and the e-mail
// client are devices, so these write on standard output what they would dial or mail.
using System;

namespace Plugin.Messaging
{
    public static class MessagingPlugin
    {
        public static PhoneCallTask PhoneDialer { get; } = new PhoneCallTask();
        public static EmailTask EmailMessenger { get; } = new EmailTask();
    }

    public class PhoneCallTask
    {
        public bool CanMakePhoneCall => true;

        public void MakePhoneCall(string number)
        {
            Console.WriteLine("Dial " + number);
        }
    }

    public class EmailTask
    {
        public bool CanSendEmail => true;

        public void SendEmail(string to, string subject, string message)
        {
            Console.WriteLine("Mail to " + to + ": " + subject + ": " + message);
        }
    }
}
