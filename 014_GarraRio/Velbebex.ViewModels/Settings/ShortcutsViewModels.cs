using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;

namespace Velbebex.ViewModels.Settings.Shortcuts
{
    /// <summary>One keyboard shortcut: what it does and the keys that run it.</summary>
    public sealed class ShortcutsItemViewModel : ViewModelBase
    {
        public ShortcutsItemViewModel(string description, string keys)
        {
            Description = description;
            Keys = keys;
        }

        public string Description { get; }

        public string Keys { get; }
    }

    /// <summary>The shortcuts of one category (file, view, capture, …).</summary>
    public sealed class ShortcutsCategoryViewModel : ViewModelBase
    {
        public ShortcutsCategoryViewModel(string name, IEnumerable<ShortcutsItemViewModel> items)
        {
            Name = name;
            Items = new ObservableCollection<ShortcutsItemViewModel>(items);
        }

        public string Name { get; }

        public ObservableCollection<ShortcutsItemViewModel> Items { get; }
    }
}
