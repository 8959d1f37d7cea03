namespace Velbebex.VehicleCommunications.Iso22900;

using QuavoRix;
using Velbebex.VehicleCommunications.Iso22900.Types;
using System;
using System.Runtime.InteropServices;

public sealed partial class ComLogicalLink
{
    /// <summary>Writes a ComParam of the link (PDUSetComParam); it takes effect with the next ComPrimitive or <see cref="UpdateComParameters"/>.</summary>
    internal void SetComParameter(PduParameter comParam)
    {
        // The marshalled data and its pointer are both freed in finally, on success and on error.
        ComLogicalLinkDestroyedException.ThrowIfDestroyed(this.IsDestroyed);
        var item = comParam.ToData();
        var itemPtr = item.ToPtr();
        try
        {
            PduApiException.ThrowIfError(this.pduApi!.GetFunctionLibrary().GetDelegate<Iso22900Api.SetComParam>(true).Invoke(this.moduleId, this.GetLinkId(), itemPtr));
        }
        finally
        {
            // Frees the buffers the data holds, then the block ToPtr allocated.
            item.Dispose();
            Marshal.FreeHGlobal(itemPtr);
        }
    }
}
