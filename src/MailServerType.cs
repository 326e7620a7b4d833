/*
 * Chooses how mail is sent; with Exchange, a From address is not required.
 */
namespace Rendario.Mail {
    public enum MailServerType {
        Smtp,
        Exchange
    }
}
