/*
 * Holds the mail sender's configuration as XML-serializable objects: mail server details, the
 * service port and logging options, combined in SenderSettings. Each class copies its fields into
 * an existing instance, compares by value, gives a readable summary and checks that mandatory
 * values are present. The server address and password are stored encoded, and only the address is
 * decoded here, through CryptoString, for display and validation.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rendario.Mail {
    public class SenderMailSettings {

        /// <summary>
        /// 600 seconds, that is ten minutes, used until TimeoutSeconds is set otherwise.
        /// </summary>
        public const int DefaultTimeoutSeconds = 600;

        public string From { get; set; }
        public string DefaultRecipients { get; set; }
        public MailServerType ServerType { get; set; }
        /// <summary>
        /// Serialized under the element name ServerAddress but kept in CryptoString-encoded form,
        /// so the XML holds Base64 text.
        /// </summary>
        [XmlElement("ServerAddress")]
        public string EncodedServerAddress { get; set; }
        public int ServerPort { get; set; }
        public bool EnableSsl { get; set; }
        public bool AuthenticationRequired { get; set; }
        public string Username { get; set; }
        [XmlElement("Password")]
        public string EncodedPassword { get; set; }
        public string Domain { get; set; }
        public int TimeoutSeconds { get; set; }

        /// <summary>
        /// The defaults are an SMTP server on port 25 with the 600-second timeout. From and the
        /// address stay null, so AreRequiredParametersSet returns false until they are filled.
        /// </summary>
        public SenderMailSettings() {
            ServerType = MailServerType.Smtp;
            ServerPort = 25;
            TimeoutSeconds = DefaultTimeoutSeconds;
        }

        /// <summary>
        /// Encoded values are copied as they are, with no decoding or re-encoding.
        /// </summary>
        public void CopyTo(SenderMailSettings other) {
            other.From = From;
            other.DefaultRecipients = DefaultRecipients;
            other.ServerType = ServerType;
            other.EncodedServerAddress = EncodedServerAddress;
            other.ServerPort = ServerPort;
            other.EnableSsl = EnableSsl;
            other.AuthenticationRequired = AuthenticationRequired;
            other.Username = Username;
            other.EncodedPassword = EncodedPassword;
            other.Domain = Domain;
            other.TimeoutSeconds = TimeoutSeconds;
        }

        /// <summary>
        /// Encoded strings are compared directly; because encoding is deterministic, equal plain
        /// values give equal encoded text.
        /// </summary>
        public bool EqualTo(SenderMailSettings other) {
            return other != null
                && other.From == From
                && other.DefaultRecipients == DefaultRecipients
                && other.ServerType == ServerType
                && other.EncodedServerAddress == EncodedServerAddress
                && other.ServerPort == ServerPort
                && other.EnableSsl == EnableSsl
                && other.AuthenticationRequired == AuthenticationRequired
                && other.Username == Username
                && other.EncodedPassword == EncodedPassword
                && other.Domain == Domain
                && other.TimeoutSeconds == TimeoutSeconds;
        }

        public override string ToString() {
            return string.Format(
                    "From: \"{0}\".\r\nDefault recipients: \"{1}\".\r\nMail server: \"{2}\". Server type: \"{3}\".\r\nPort: {4}. SSL: {5}. Authentication: {6}. Timeout: {7} sec.",
                    this.From + (this.ServerType == MailServerType.Exchange ? " (not used with Exchange)" : ""),
                    this.DefaultRecipients,
                    CryptoString.Decode(this.EncodedServerAddress),
                    this.ServerType,
                    this.ServerPort,
                    this.EnableSsl ? "yes" : "no",
                    this.AuthenticationRequired ? "yes" : "no",
                    this.TimeoutSeconds);
        }

        /// <summary>
        /// Exchange with an empty From, a valid encoded address and port 25 passes. SMTP with the
        /// same values fails because From is empty. Port 0 fails with either server type.
        /// </summary>
        public bool AreRequiredParametersSet() {
            return ((ServerType == MailServerType.Exchange || !string.IsNullOrEmpty(From))
                    && (IsValidServerAddress()) && ServerPort != 0);
        }

        private bool IsValidServerAddress() {
            if (string.IsNullOrEmpty(EncodedServerAddress)) {
                return false;
            }

            // Any decode failure, such as text that is not Base64 or does not decrypt, counts as
            // an invalid address instead of raising an exception.
            try {
                return !string.IsNullOrEmpty(CryptoString.Decode(EncodedServerAddress));
            } catch {
                return false;
            }
        }
    }

    public class SenderServerSettings {

        public int Port { get; set; }

        public void CopyTo(SenderServerSettings other) {
            other.Port = Port;
        }

        public bool EqualTo(SenderServerSettings other) {
            return other != null
                && other.Port == Port;
        }

        public override string ToString() {
            return string.Format("Service port: {0}.", this.Port);
        }

        /// <summary>
        /// Port 0, the int default that the constructor leaves in place, means the service port was
        /// never set.
        /// </summary>
        public bool AreRequiredParametersSet() {
            return Port != 0;
        }
    }

    public class SenderSettings : Settings {

        /// <summary>
        /// Written as an XML attribute. CopyTo leaves the target's Version unchanged, while EqualTo
        /// includes Version in the comparison.
        /// </summary>
        [XmlAttribute]
        public string Version { get; set; }
        public SenderMailSettings MailSettings { get; set; }
        public SenderServerSettings ServerSettings { get; set; }
        public bool LogMails { get; set; }
        public int LogLevel { get; set; }

        public SenderSettings() {
            Version = "3.1.0";
            MailSettings = new SenderMailSettings();
            ServerSettings = new SenderServerSettings();
            LogMails = true;
            LogLevel = -4;
        }

        public override void CopyTo(Settings otherSettings) {
            // The cast throws for any other Settings subclass. The target's nested objects must
            // already exist, because they are filled in, not replaced.
            SenderSettings other = (SenderSettings)otherSettings;
            MailSettings.CopyTo(other.MailSettings);
            ServerSettings.CopyTo(other.ServerSettings);
            other.LogMails = this.LogMails;
            other.LogLevel = this.LogLevel;
        }

        public override bool EqualTo(Settings otherSettings) {
            if (otherSettings == null) {
                return false;
            }
            // The cast throws for another Settings subclass. A null MailSettings or ServerSettings
            // on the other instance throws, while a null one on this instance makes the comparison
            // return false.
            SenderSettings other = (SenderSettings)otherSettings;
            return (other.Version == this.Version)
                && other.MailSettings.EqualTo(this.MailSettings)
                && other.ServerSettings.EqualTo(this.ServerSettings)
                && other.LogMails == this.LogMails
                && other.LogLevel == this.LogLevel;
        }

        public override string ToString() {
            // Joins the two summaries with a CRLF; Version and the logging options are left out.
            return MailSettings.ToString() + "\r\n" + ServerSettings.ToString();
        }

        public override bool AreRequiredParametersSet() {
            // Mail settings are checked first, and the service port is checked only if they pass.
            if (!MailSettings.AreRequiredParametersSet()) {
                return false;
            }

            return ServerSettings.AreRequiredParametersSet();
        }
    }
}
