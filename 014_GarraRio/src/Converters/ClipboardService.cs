/*
 * Writes text or BGRA images to the Windows clipboard on the main thread, retrying while the
 * clipboard cannot be opened. If every attempt fails, it tells the user through the message
 * service. After a successful write it flushes the clipboard through the same retry path.
 */
namespace Converters;

sealed class ClipboardService:Velbebex.Common.Interfaces.IClipboard {
    const int ClipboardCannotOpen=unchecked((int)0x800401D0); //CLIPBRD_E_CANT_OPEN
    static readonly Velbebex.MVVM.Interfaces.ISynchronizer synchronizer=Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Velbebex.MVVM.Interfaces.ISynchronizer>();
    static readonly Velbebex.Interfaces.UI.UIMessages.IMessageService dialogService=Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Velbebex.Interfaces.UI.UIMessages.IMessageService>();
    /// <summary>
    /// Makes up to 15 attempts, each run synchronously on the main thread. It returns true on the
    /// first success, retries after a 15 ms pause only on the can't-open code, and gives up at once
    /// on any other COM error code.
    /// </summary>
    static bool SendToClipboard(System.Action a){
        for(int iw=0;iw<15;++iw){
            // Turns a COMException into its HRESULT so the loop can choose between retrying and
            // giving up; other exception types are not caught here.
            static uint Execute(System.Action a) {
                try {
                    a();
                    return default; //S_OK
                }
                catch(System.Runtime.InteropServices.COMException cfe) {
                    return unchecked((uint)cfe.ErrorCode);
                }
            }
            // Blocks the calling thread until the main thread has run the action.
            uint r=synchronizer.InvokeOnMainThreadAsync(()=> Execute(a)).Result;
            if(r==0) return true;
            else if(unchecked((int)r)==ClipboardCannotOpen) {
                System.Threading.Thread.Sleep(15); //Leaving the clipboard open, interacting with the process,
                //or 'stress-testing' by opening lots of windows, causes failure with this error code.
                //So before we say the request didn't work, give some time for this to be resolved.
                continue;
            }
            break;
        }
        return false;
    }

    public static void SetClipboardWithRetry(System.Action a){
        if(!SendToClipboard(a)) dialogService.ShowMessage(Velbebex.Common.Types.Messaging.MessageType.Information, Velbebex.Resources.ResourceProvider.GetResourceString("ClipboardCouldNotBeOpenedMessage"));
        else {
            System.Threading.Thread.Sleep(15);
            // Flush keeps the data on the clipboard after this process exits; its outcome is not
            // reported to the user.
            SendToClipboard(System.Windows.Clipboard.Flush);
        }
    }

    public void SetText(string toWrite)=>
        SetClipboardWithRetry(()=> System.Windows.Clipboard.SetDataObject(toWrite));

    public void SetImage(Velbebex.Common.Types.Drawing.Interfaces.IImage toWrite) {
        var pf=System.Windows.Media.PixelFormats.Bgra32;
        // Row stride is Width*4, so a 100-pixel-wide image gives 400 bytes per row; GetPixelData
        // must return rows packed at exactly that stride.
        var bpp=pf.BitsPerPixel/8; //infer from BGRA32; i.e. 4 bytes per pixel

        SetClipboardWithRetry(()=> {
            var image=System.Windows.Media.Imaging.BitmapSource.Create(
                    toWrite.Width,
                    toWrite.Height,
                    default,
                    default,
                    pf,
                    null,
                    toWrite.GetPixelData(),
                    toWrite.Width*bpp
                );

            var dataObject=new System.Windows.DataObject();
            dataObject.SetImage(image);
            System.Windows.Clipboard.SetDataObject(dataObject);
        });
    }
}
