/*
 * Runs one purchase validation as a coroutine command. execute calls requestValidation, which
 * subclasses override to start the request. It then yields once per frame until status leaves
 * Validating or Interrupt is called, and finally runs cleanup.
 */
using solnerex.core.commands;
using System.Collections;

namespace solnerex.iap.store
{
    public class ValidateIAPCommand : Command
    {
        /// <summary>
        /// Starts as Validating, the enum's zero value, so the wait loop keeps going until a
        /// subclass sets another value or the command is interrupted.
        /// </summary>
        protected IAPValidationStatus status;
        public IAPValidationStatus Status { get { return status; } }

        private bool interrupted = false;
        public bool Interrupted { get { return interrupted; } }

        protected IAPProduct product;
        protected IAPStoreModel model;

        public ValidateIAPCommand(IAPProduct product, IAPStoreModel model)
        {
            this.product = product;
            this.model = model;            
        }

        protected override IEnumerator execute()
        {
            requestValidation();
            while (status == IAPValidationStatus.Validating && !Interrupted)
            {
                yield return null;
            }

            cleanup();
        }

        protected virtual void requestValidation() {}

        protected virtual void cleanup() {}

        public void Interrupt()
        {
            interrupted = true;
        }
    }
}
