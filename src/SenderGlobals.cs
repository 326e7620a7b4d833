/*
 * Builds the paths the mail sender uses for its data: a RENDARIO\MailSender folder under the
 * machine-wide application data folder, holding the service log and the log of sent mails. Each
 * property recomputes its path on every read, and the private constructor prevents instances.
 */
using System;
using System.IO;

namespace Rendario.Mail {
    public class SenderGlobals : SenderGlobalsCommon {
        public const string ComponentName = "MailSender";

        public static string ServiceDataFolder {
            get {
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                folder = Path.Combine(folder, Path.Combine("RENDARIO", ComponentName));

                return folder;
            }
        }

        public static string LogFileName {
            get { 
                return Path.Combine(ServiceDataFolder, "MailSender.log"); 
            }
        }

        public static string MailLogFileName {
            get {
                return Path.Combine(ServiceDataFolder, "SentMails.log");
            }
        }

        private SenderGlobals() { 
        }
    }
}
