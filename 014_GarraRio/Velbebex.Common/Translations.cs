using Velbebex.Common.Types.Messaging;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace Velbebex.Common.Translations
{
    /// <summary>Texts of the application looked up in the strings table, by resource name.</summary>
    public static class Translate
    {
        public static string PartnerModules_PowerDelivered_Text => Get(nameof(PartnerModules_PowerDelivered_Text));

        public static string PartnerModules_PowerInsufficient_Text => Get(nameof(PartnerModules_PowerInsufficient_Text));

        private static string Get(string key) => VelbebexIoC.Default.Resolve<Localizer>(nameof(Translate))?.GetString(key) ?? key;
    }
}

namespace Velbebex.Helpers.Messaging
{
    /// <summary>The icons and texts of the modal message dialogs.</summary>
    public static class ModalMessageLocalisations
    {
        /// <summary>The image resource id of the icon of a message of <paramref name="messageType" />.</summary>
        public static string ToImageResourceString(MessageType messageType) => "MessageIcon_" + messageType;
    }
}
