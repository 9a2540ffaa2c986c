// Stand-in for the maker's framework COSystemLib (namespace COSystemLib.Tools):
// sends mail with System.Net.Mail as the program's settings say (MailServer, MailPort, MailFrom, MailPickupDirectory).
using System;
using System.IO;
using System.Net.Mail;
using System.Text;
using System.Web;
using COSystemLib.Base;

namespace COSystemLib.Tools
{
    public class Mail
    {
        public ReturnCode SendMail(string to, string subject, string body)
        {
            ReturnCode re = new ReturnCode();
            try
            {
                // Mono's SmtpClient reads its config section, which fails while a page's HttpContext is set outside a web host.
                HttpContext page = HttpContext.Current;
                HttpContext.Current = null;
                SmtpClient smtp;
                try { smtp = new SmtpClient(); }
                finally { HttpContext.Current = page; }
                using (var message = new MailMessage(Settings.Get("MailFrom") ?? "noreply@localhost", to, subject, body))
                using (var client = smtp)
                {
                    message.IsBodyHtml = true;
                    message.BodyEncoding = Encoding.UTF8;
                    message.SubjectEncoding = Encoding.UTF8;
                    if (!string.IsNullOrEmpty(Settings.Get("MailPickupDirectory")))
                    {
                        client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                        client.PickupDirectoryLocation = Directory.CreateDirectory(Settings.Get("MailPickupDirectory")).FullName;
                    }
                    else
                    {
                        client.Host = Settings.Get("MailServer") ?? "localhost";
                        client.Port = PublicFuction.CNullToInt(Settings.Get("MailPort")) > 0 ? PublicFuction.CNullToInt(Settings.Get("MailPort")) : 25;
                    }
                    client.Send(message);
                }
                re.Code = 100;
            }
            catch (Exception ex)
            {
                re.Code = -1;
                re.Message = ex.Message;
            }
            return re;
        }
    }
}
