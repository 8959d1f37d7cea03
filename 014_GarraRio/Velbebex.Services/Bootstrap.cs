/*
 * Adds the service layer's message, image-factory and fullscreen services to the default
 * container; each is built on its first Resolve, and calling this again swaps in fresh, unbuilt
 * registrations.
 */
using Velbebex.Interfaces.UI.UIMessages;
using Velbebex.MVVM.IoC;

namespace Velbebex.Services
{
    /// <summary>Registers the services of the service layer.</summary>
    public static class Bootstrap
    {
        public static void RegisterTypes()
        {
            VelbebexIoC.Default.Register<IMessageService, MessageService>();
            VelbebexIoC.Default.Register<Velbebex.Common.Types.Drawing.Interfaces.IImageFactory, Velbebex.Services.Themes.ImageFactory>();
            VelbebexIoC.Default.Register<Velbebex.Services.Viewports.IFullscreenModeService, Velbebex.Services.Viewports.FullscreenModeService>();
        }
    }
}
