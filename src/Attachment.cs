/*
 * Holds one named binary attachment as a data contract; its name and bytes are set only through
 * the constructor.
 */
using System.Runtime.Serialization;
 
namespace Rendario.Mail {
    [DataContract]
    public class Attachment {

        [DataMember]
        public string Name { get; private set; }
        [DataMember]
        public byte[] Data { get; private set; }

        public Attachment(string name, byte[] data) {
            Name = name;
            Data = data;
        }
    }
}
