/*
 * Maps a bound MessageType to the image resource path of its icon, for one-way XAML bindings;
 * converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Common.Types.Messaging;
using Velbebex.Helpers.Messaging;

namespace GarraRio.Wpf.Dialogs;

internal sealed class MessageTypeToImageResourceStringConverter : IValueConverter
{
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Any value that is not a MessageType, including null, falls back to the info icon.
        return value is MessageType messageType ? ModalMessageLocalisations.ToImageResourceString(messageType) : "Media/Icon_Info.png";
    }

    public object ConvertBack(object value, Type targetType, object parameter,
                              CultureInfo    culture) =>
        throw new NotSupportedException();

    #endregion
}
