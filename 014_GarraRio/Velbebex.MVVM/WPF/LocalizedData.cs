using System;
using System.ComponentModel;
using System.Dynamic;
using System.Resources;

using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace Velbebex.MVVM.WPF.Extensions
{
    /// <summary>
    ///     A binding source of localized texts that follows the localizer's culture. Bound to a resource
    ///     manager, each property is the resource of that name. Bound to a key, a property <c>P</c> is the
    ///     text of "key_P" when the table holds one, else the text of the key itself.
    /// </summary>
    public sealed class LocalizedData : DynamicObject, INotifyPropertyChanged, IDisposable
    {
        private readonly string key;
        private readonly ResourceManager resourceManager;
        private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>(nameof(LocalizedData));
        private readonly IDisposable cultureSubscription;

        public LocalizedData(string key)
            : this()
        {
            this.key = key ?? string.Empty;
        }

        public LocalizedData(ResourceManager resourceManager)
            : this()
        {
            this.resourceManager = resourceManager;
        }

        private LocalizedData()
        {
            cultureSubscription = localizer?.CultureChanged.Subscribe(_ => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty)));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = Get(binder.Name);
            return true;
        }

        public string Get(string name)
        {
            if (resourceManager != null)
                return resourceManager.GetString(name, localizer?.Culture) ?? name;

            if (localizer == null)
                return key;

            var specific = key + "_" + name;
            var text = localizer.GetString(specific);
            return text != specific ? text : localizer.GetString(key);
        }

        public void Dispose()
        {
            cultureSubscription?.Dispose();
        }
    }
}
