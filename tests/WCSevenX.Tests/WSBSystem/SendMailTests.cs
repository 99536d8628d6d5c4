using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiriVio;
using WSBSystem;
using Xunit;

namespace WCSevenX.Tests.WSBSystem
{
    /// <summary>
    /// Mail to cards as WSSystem.SendMail sends it, without its windows: each card's address
    /// (GetMails), then the message with the cards' zip through the system's simple mail interface,
    /// whose stand-in writes each message into the folder that MAPI_MAIL_FOLDER names.
    /// </summary>
    [Collection("MiriVio")]
    public class SendMailTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "sendmail-" + Guid.NewGuid().ToString("N"));
        private readonly string savedMailFolder = Environment.GetEnvironmentVariable("MAPI_MAIL_FOLDER");

        public SendMailTests()
        {
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("MAPI_MAIL_FOLDER", Path.Combine(folder, "Mail"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("MAPI_MAIL_FOLDER", savedMailFolder);
            Directory.Delete(folder, true);
        }

        private static WSCard Card(string name, params KeyValuePair<WCFieldID, string>[] mails)
        {
            WSCard card = new WSCard(CARD_USE_FOR.CUF_INSTER_TO_DB);
            card.SetFieldString(WCFieldID.First_Name1, name);
            foreach (KeyValuePair<WCFieldID, string> mail in mails)
                card.SetFieldString(mail.Key, mail.Value);
            return card;
        }

        // The one message the mail program received: its folder.
        private string SentMessage()
        {
            return Directory.GetDirectories(Path.Combine(folder, "Mail")).Single();
        }

        [Fact]
        public void AMailToTwoCardsReachesTheMailProgramWithTheCardsZipAttached()
        {
            WSCard office = Card("Ann", new KeyValuePair<WCFieldID, string>(WCFieldID.Office_Email1, "ann@example.com"));
            WSCard home = Card("Bob", new KeyValuePair<WCFieldID, string>(WCFieldID.Home_Email1, "bob@example.org"));
            string zip = Path.Combine(folder, "Cards.zip");
            File.WriteAllBytes(zip, new byte[] { 0x50, 0x4B, 0x05, 0x06 });

            List<MailRecipient> recipients = WSSystem.GetMails(new List<WSCard> { office, home, Card("Cy") }, MailRecipient.MailRecipientType.RECIPIENT_TO);
            Assert.Equal(SimpleMapi.SUCCESS_SUCCESS, SimpleMapi.SendMail(IntPtr.Zero, "", "", recipients, new List<string> { zip }));

            string sent = SentMessage();
            string message = File.ReadAllText(Path.Combine(sent, "message.txt"));
            Assert.Contains("To: Ann <ann@example.com>\n", message);
            Assert.Contains("To: Bob <bob@example.org>\n", message);
            Assert.DoesNotContain("Cy", message);
            Assert.Contains("Attachment: Cards.zip (" + zip + ")\n", message);
            Assert.Equal(File.ReadAllBytes(zip), File.ReadAllBytes(Path.Combine(sent, "Cards.zip")));
        }

        [Fact]
        public void ACardIsAddressedAtTheEMailChosenForItInItsRecipientClass()
        {
            WSCard card = Card("Dee", new KeyValuePair<WCFieldID, string>(WCFieldID.Office_Email1, "dee@example.com"),
                new KeyValuePair<WCFieldID, string>(WCFieldID.Other_Email1, "dee@other.example"));
            card.SetCurrMailSentIdx(1);

            List<MailRecipient> recipients = WSSystem.GetMails(new List<WSCard> { card }, MailRecipient.MailRecipientType.RECIPIENT_BCC);
            Assert.Equal(SimpleMapi.SUCCESS_SUCCESS, SimpleMapi.SendMail(IntPtr.Zero, "Cards", "Hello", recipients, new List<string>()));

            Assert.Equal("Subject: Cards\nBcc: Dee <dee@other.example>\n\nHello", File.ReadAllText(Path.Combine(SentMessage(), "message.txt")));
        }
    }
}
