/*
 * Abstract base that settings types implement to copy, compare and check their required values.
 */
namespace Rendario.Mail {
    public abstract class Settings {
        public abstract void CopyTo(Settings otherSettings);
        public abstract bool EqualTo(Settings otherSettings);
        public abstract bool AreRequiredParametersSet();
    }
}
