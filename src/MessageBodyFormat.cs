/*
 * Lists the two formats a message body can take: plain text or HTML.
 */
namespace Rendario.Mail {
    public enum MessageBodyFormat {
        PlainText,
        Html
    }
}
