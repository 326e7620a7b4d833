 
/*
 * Result codes for mail operations, grouped by tens into success, not implemented, failures and
 * cancellation.
 */
namespace Rendario.Mail {
        public enum OperationResult {
            Success = 0,
            InProgress = 1,
            NotImplemented = 10,
            GeneralFailure = 20,
            SenderConfigurationError = 21,
            SenderIsBusy = 22,
            Canceled = 30
        }
}
