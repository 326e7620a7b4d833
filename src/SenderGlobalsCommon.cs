/*
 * Declares a public class with no members in the mail namespace.
 */
namespace Rendario.Mail {
    public class SenderGlobalsCommon {
    }
}
