/*
 * Requests that the middleware turn off the NGSA feature for one controller. The controller handle
 * goes through the shared MwAction flow, which validates it before invoking the action.
 */
using System;
using System.Collections.Generic;
using StorageCommon;
using Utils;
using Utils.Exceptions;

namespace MWClient.Actions
{
    public class DisableOptaneAction : MwAction
    {
        public uint ControllerId { get; set; }

        protected override void VerifyParameters()
        {
            // Zero is treated as an unset handle, so Perform fails here before anything reaches
            // the middleware.
            if (ControllerId == 0)
            {
                throw new UIException(ErrorCodes.UIErrorCode.InvalidControllerId, "ControllerID cannot be an invalid handle");
            }
        }
        protected override Dictionary<string, object> CreateParametersDictionary()
        {
            return new Dictionary<string, object>
            {
                {"name", Enum.GetName(ActionName.GetType(), ActionName)},
                {"NgsaControllerHandle", ControllerId},
            };
        }

        protected override UpdateReasonDomain ActionName
        {
            get { return UpdateReasonDomain.UpdateReasonDisableNgsaFromController; }
        }
    }
}
