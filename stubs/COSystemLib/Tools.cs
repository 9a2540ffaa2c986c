// Stand-in for the maker's framework COSystemLib (namespace COSystemLib.Tools):
// sends mail with System.Net.Mail as the program's settings say (MailServer, MailPort, MailFrom, MailPickupDirectory).
using System;
using System.Configuration;
using System.IO;
using System.Net.Mail;
using System.Text;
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
                var settings = ConfigurationManager.AppSettings;
                using (var message = new MailMessage(settings["MailFrom"] ?? "noreply@localhost", to, subject, body))
                using (var client = new SmtpClient())
                {
                    message.IsBodyHtml = true;
                    message.BodyEncoding = Encoding.UTF8;
                    message.SubjectEncoding = Encoding.UTF8;
                    if (!string.IsNullOrEmpty(settings["MailPickupDirectory"]))
                    {
                        client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                        client.PickupDirectoryLocation = Directory.CreateDirectory(settings["MailPickupDirectory"]).FullName;
                    }
                    else
                    {
                        client.Host = settings["MailServer"] ?? "localhost";
                        client.Port = PublicFuction.CNullToInt(settings["MailPort"]) > 0 ? PublicFuction.CNullToInt(settings["MailPort"]) : 25;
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
