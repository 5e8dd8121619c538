/*
 * Base for middleware actions. Each subclass supplies validation, a parameter dictionary and an
 * action name, and Perform runs those in that order on a background task, turning any returned
 * middleware errors into one exception.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using StorageCommon;
using Utils.Errors;
using Utils.Exceptions;
using MwError = PSI.MwError;
using PsiClient = PSI.PsiSystemDataModel;

namespace MWClient.Actions
{
    public abstract class MwAction
    {
        public Task Perform()
        {
            // Errors from validation or the middleware are not thrown to the caller directly; they
            // fault the returned task and surface when it is awaited.
            return Task.Factory.StartNew(() =>
            {
                VerifyParameters();
                List<MwError> errors;
                var parameters = CreateParametersDictionary();
                PsiClient.InvokeAction(ActionName, parameters, out errors);
                if (errors.Count > 0)
                {
                    throw new MiddlewareException(errors.Select(e => ErrorFactory.Create(e.HResult, ErrorCategory.Optane)));
                }
            });
        }

        protected abstract void VerifyParameters();

        protected abstract Dictionary<string, object> CreateParametersDictionary();

        protected abstract UpdateReasonDomain ActionName { get; }
    }
}
