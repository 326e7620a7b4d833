/*
 * Builds sender settings from three command-line arguments, prints them, and runs them through
 * each way they can be stored or passed on. The settings go through XmlSerializer and back, and
 * through CopyTo, and EqualTo checks each result against the original. The outcome of the
 * required-parameter check decides whether a success or a configuration-error SendResult is built.
 * That result then makes a DataContractSerializer round trip through ThroughDataContract, as does
 * an attachment holding the XML, and the log file paths are printed last.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using Rendario.Mail;

namespace Rendario.Mail.Example {
    // dotnet run --project example -- <mail server address> <from address> <service port>
    public static class Program {

        public static void Main(string[] args) {
            // Fewer than three arguments throw IndexOutOfRangeException at the first missing
            // index, and a non-numeric third argument makes int.Parse throw FormatException.
            SenderSettings settings = new SenderSettings();
            // The server address is kept only in encoded form, so the raw argument goes through
            // CryptoString.Encode before it is stored.
            settings.MailSettings.EncodedServerAddress = CryptoString.Encode(args[0]);
            settings.MailSettings.From = args[1];
            settings.ServerSettings.Port = int.Parse(args[2]);
            Console.WriteLine(settings.ToString());
            Console.WriteLine("Required parameters set: {0}", settings.AreRequiredParametersSet());

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(SenderSettings));
            StringWriter writer = new StringWriter();
            xmlSerializer.Serialize(writer, settings);
            string xml = writer.ToString();
            Console.WriteLine(xml);
            SenderSettings read = (SenderSettings)xmlSerializer.Deserialize(new StringReader(xml));
            Console.WriteLine("Read back equal: {0}", read.EqualTo(settings));
            SenderSettings copy = new SenderSettings();
            settings.CopyTo(copy);
            Console.WriteLine("Copy equal: {0}", copy.EqualTo(settings));

            SendResult result = settings.AreRequiredParametersSet()
                ? SendResult.Success()
                : new SendResult(OperationResult.SenderConfigurationError, new SenderServerException("The sender settings are incomplete."));
            SendResult received = ThroughDataContract(result);
            Console.WriteLine("Result: {0}. Succeeded: {1}. Error: {2}", received.ResultString, received.Succeeded, received.ErrorMessage);
            if (received.Exception != null) {
                Console.WriteLine("Exception: {0}: {1}", received.Exception.GetType().Name, received.Exception.Message);
            }

            Attachment attachment = ThroughDataContract(new Attachment("settings.xml", Encoding.UTF8.GetBytes(xml)));
            Console.WriteLine("Attachment: {0}, {1} bytes", attachment.Name, attachment.Data.Length);

            Console.WriteLine("Log: {0}", SenderGlobals.LogFileName);
            Console.WriteLine("Mail log: {0}", SenderGlobals.MailLogFileName);
        }

        private static T ThroughDataContract<T>(T value) {
            DataContractSerializer serializer = new DataContractSerializer(typeof(T));
            MemoryStream ms = new MemoryStream();
            serializer.WriteObject(ms, value);
            // WriteObject leaves the stream at its end; without rewinding, ReadObject would start
            // past the written data and find nothing to read.
            ms.Position = 0;
            return (T)serializer.ReadObject(ms);
        }
    }
}
