/*
 * Asks the middleware to enable NGSA from a fast and a slow volume, passing both disk handles to
 * MwAction's validate-then-invoke flow.
 */
using System;
using System.Collections.Generic;
using StorageCommon;
using Utils;
using Utils.Exceptions;

namespace MWClient.Actions
{
    public class EnableOptaneAction : MwAction
    {
        public uint FastDiskId { get; set; }

        public uint SlowDiskId { get; set; }

        protected override UpdateReasonDomain ActionName
        {
            get { return UpdateReasonDomain.UpdateReasonEnableNgsaFromVolumes; }
        }

        /// <summary>
        /// This always reports true, so every enable request sends isseparationsafe as true.
        /// </summary>
        public object IsSeparationSafe
        {
            get { return true; }
        }

        protected override void VerifyParameters()
        {
            // Each handle is checked separately so the error code names the missing disk; if both
            // are zero, the fast handle is reported first.
            if (FastDiskId == 0)
            {
                throw new UIException(ErrorCodes.UIErrorCode.InvalidFastDiskId, "FastDiskId cannot be an invalid handle");
            }
            if (SlowDiskId == 0)
            {
                throw new UIException(ErrorCodes.UIErrorCode.InvalidSlowDiskId, "SlowDiskId cannot be an invalid handle");
            }
        }
        protected override Dictionary<string, object> CreateParametersDictionary()
        {
            return new Dictionary<string, object>
            {
                {"name", Enum.GetName(ActionName.GetType(), ActionName)},
                {"isseparationsafe", IsSeparationSafe},
                {"fastdiskID", FastDiskId},
                {"slowdiskID", SlowDiskId}
            };
        }
    }
}
