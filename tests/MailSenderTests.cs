/*
 * Unit tests for the sender settings, the secret encoding, the result and attachment types, and
 * the service file locations. Complete builds a settings object that passes the required-parameter
 * check. Each test changes one value from it to show which field the check or the comparison
 * depends on. ThroughDataContract round-trips a value through DataContractSerializer in memory,
 * and the result and attachment tests use it to show what survives transport.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Rendario.Mail;
using Xunit;

namespace Rendario.Mail.Tests {
    public class MailSenderTests {

        /// <summary>
        /// Leaves MailSettings.ServerPort and ServerType at their defaults; the first assertion of
        /// RequiredParameters relies on those defaults passing the check.
        /// </summary>
        private static SenderSettings Complete() {
            SenderSettings settings = new SenderSettings();
            settings.MailSettings.From = "sender@example.org";
            settings.MailSettings.EncodedServerAddress = CryptoString.Encode("smtp.example.org");
            settings.MailSettings.EncodedPassword = CryptoString.Encode("secret");
            settings.ServerSettings.Port = 8123;
            return settings;
        }

        private static T ThroughDataContract<T>(T value) {
            DataContractSerializer serializer = new DataContractSerializer(typeof(T));
            MemoryStream ms = new MemoryStream();
            serializer.WriteObject(ms, value);
            // Rewinds after writing, since ReadObject reads from the stream's current position.
            ms.Position = 0;
            return (T)serializer.ReadObject(ms);
        }

        [Fact]
        public void SecretIsEncodedAndDecodedBack() {
            string encoded = CryptoString.Encode("p@ss word");
            Assert.NotEqual("p@ss word", encoded);
            Assert.Equal("p@ss word", CryptoString.Decode(encoded));
        }

        [Fact]
        public void RequiredParameters() {
            Assert.True(Complete().AreRequiredParametersSet());

            // An empty sender address fails the check, but switching the server type to Exchange
            // makes it pass again, so From is only required for other server types.
            SenderSettings noFrom = Complete();
            noFrom.MailSettings.From = "";
            Assert.False(noFrom.AreRequiredParametersSet());
            noFrom.MailSettings.ServerType = MailServerType.Exchange;
            Assert.True(noFrom.AreRequiredParametersSet());

            SenderSettings badAddress = Complete();
            // An encoded address that cannot be decoded fails the check even though it is not
            // empty.
            badAddress.MailSettings.EncodedServerAddress = "not base64!";
            Assert.False(badAddress.AreRequiredParametersSet());

            // Both the mail server port and the service port must be non-zero; each is zeroed
            // alone on an otherwise complete object.
            SenderSettings noMailPort = Complete();
            noMailPort.MailSettings.ServerPort = 0;
            Assert.False(noMailPort.AreRequiredParametersSet());

            SenderSettings noServicePort = Complete();
            noServicePort.ServerSettings.Port = 0;
            Assert.False(noServicePort.AreRequiredParametersSet());
        }

        [Fact]
        public void CopyAndCompareThroughSettings() {
            // Typed as the abstract Settings so that CopyTo and EqualTo are called through the
            // base contract rather than the concrete type.
            Settings original = Complete();
            Settings copy = new SenderSettings();
            original.CopyTo(copy);
            Assert.True(copy.EqualTo(original));

            ((SenderSettings)copy).MailSettings.TimeoutSeconds = 5;
            Assert.False(copy.EqualTo(original));

            // Copying again resets the changed timeout, so the next inequality comes from the port
            // alone.
            original.CopyTo(copy);
            ((SenderSettings)copy).ServerSettings.Port = 9000;
            Assert.False(copy.EqualTo(original));

            // Comparing with null returns false rather than throwing.
            Assert.False(original.EqualTo(null));
        }

        [Fact]
        public void DescriptionShowsDecodedAddressAndServicePort() {
            SenderSettings settings = Complete();
            settings.MailSettings.ServerType = MailServerType.Exchange;
            string text = settings.ToString();
            Assert.Contains("Mail server: \"smtp.example.org\"", text);
            Assert.Contains("sender@example.org (not used with Exchange)", text);
            // The description's lines are joined with CRLF, the address is shown decoded, and the
            // service port line comes last.
            Assert.EndsWith("\r\nService port: 8123.", text);
        }

        [Fact]
        public void XmlKeepsSecretsEncodedAndReadsBack() {
            SenderSettings settings = Complete();
            XmlSerializer serializer = new XmlSerializer(typeof(SenderSettings));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, settings);
            string xml = writer.ToString();

            Assert.Contains("Version=\"3.1.0\"", xml);
            Assert.Contains("<ServerAddress>" + settings.MailSettings.EncodedServerAddress + "</ServerAddress>", xml);
            Assert.Contains("<Password>" + settings.MailSettings.EncodedPassword + "</Password>", xml);
            // Only the encoded forms of the address and password are written; neither plain value
            // appears anywhere in the XML.
            Assert.DoesNotContain("smtp.example.org", xml);
            Assert.DoesNotContain("secret", xml);

            SenderSettings read = (SenderSettings)serializer.Deserialize(new StringReader(xml));
            Assert.True(read.EqualTo(settings));
        }

        [Fact]
        public void SendResultCarriesTheException() {
            SenderServerException e = new SenderServerException("settings incomplete", new InvalidOperationException("inner"));
            // The exception travels through serialization along with the result code, including
            // its inner exception's message.
            SendResult back = ThroughDataContract(new SendResult(OperationResult.SenderConfigurationError, e));

            Assert.Equal(OperationResult.SenderConfigurationError, back.Result);
            Assert.Equal("settings incomplete", back.ErrorMessage);
            SenderServerException restored = Assert.IsType<SenderServerException>(back.Exception);
            Assert.Equal("settings incomplete", restored.Message);
            Assert.Equal("inner", restored.InnerException.Message);
        }

        [Fact]
        public void SendResultStates() {
            // InProgress counts as succeeded, while a canceled result does not.
            SendResult inProgress = new SendResult(OperationResult.InProgress);
            Assert.True(inProgress.Succeeded);
            Assert.Equal("in progress", inProgress.ResultString);
            Assert.False(SendResult.Canceled().Succeeded);
        }

#pragma warning disable SYSLIB0011
        [Fact]
        public void SendResultRefusesWhatIsNotAnException() {
            DataContractSerializer serializer = new DataContractSerializer(typeof(SendResult));
            MemoryStream ms = new MemoryStream();
            serializer.WriteObject(ms, new SendResult(OperationResult.GeneralFailure, new SenderServerException("x")));
            MemoryStream version = new MemoryStream();
            new BinaryFormatter().Serialize(version, new Version(1, 2));
            // Replaces the serialized exception element's content with that payload in Base64,
            // leaving the rest of the written XML as it was.
            string xml = Regex.Replace(Encoding.UTF8.GetString(ms.ToArray()),
                "<serializedException>[^<]*</serializedException>",
                "<serializedException>" + Convert.ToBase64String(version.ToArray()) + "</serializedException>");

            SendResult back = (SendResult)serializer.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
            // Reading back does not throw; instead the result's Exception holds a
            // SerializationException whose message begins with Type not allowed.
            Assert.StartsWith("Type not allowed", Assert.IsType<SerializationException>(back.Exception).Message);
        }
#pragma warning restore SYSLIB0011

        [Fact]
        public void AttachmentTravels() {
            Attachment back = ThroughDataContract(new Attachment("settings.xml", new byte[] { 1, 2, 3 }));
            Assert.Equal("settings.xml", back.Name);
            Assert.Equal(new byte[] { 1, 2, 3 }, back.Data);
        }

        [Fact]
        public void LogFilesLieInTheServiceDataFolder() {
            string folder = SenderGlobals.ServiceDataFolder;
            // The service data folder lies under the machine-wide application data folder and ends
            // with the component name, and both log files sit directly in it.
            Assert.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), folder);
            Assert.EndsWith(SenderGlobals.ComponentName, folder);
            Assert.Equal(folder, Path.GetDirectoryName(SenderGlobals.LogFileName));
            Assert.Equal(folder, Path.GetDirectoryName(SenderGlobals.MailLogFileName));
        }
    }
}
